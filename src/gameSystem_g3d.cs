/*
 * Sets up a per-layer Unity camera for 3D drawing inside a 2D request pipeline. It queues quads,
 * triangles, lines and clipped font glyphs into shared request arrays (req_vert, req_col, req_uv,
 * req_vcnt, req_flg, req_tno), and it tints, places and orders 3D objects. draw3d_start flushes
 * pending requests and points gcam and gobj2d at cam_layer's camera, so the camera and object
 * calls that follow act on that camera. draw3d_end flushes again and returns to 2D setup. Objects
 * passed to g3d_req move onto cam_layer and get rising render queues. Character tints multiply the
 * requested RGBA by an ambient colour row chosen by keep_btl_field.
 */
using System;
using UnityEngine;


public partial class gameSystem
{
    /*** [3D] ***/



    private float[] [] btl_chr_amb_light_col_tbl = { new float[]{ 1.0f, 1.0f, 1.0f, 1.0f } };

    /*-------------------------------------------------------------------------*/


    private void dynamic_font_pos_recalc()
    {
        CharacterInfo ch;
        float sub_sy;
        float sub_lx, sub_rx, sub_uy, sub_by;
        Rect uvRect;
        // When font_render_flg is 0, every pending string is first requested into its dynamic font
        // texture, so the GetCharacterInfo lookups below can find the glyphs in the atlas.
        if (font_render_flg == 0)
        {
            foreach (FontStrReqPos font_str_req in font_str_req_dict.Values)
            {
                tex_font_res[font_str_req.font_idx].RequestCharactersInTexture(font_str_req.str);
            }
        }

        // Each request writes into the request slot named by its dictionary key, not at req_cnt.
        // Only the first character of str is looked up, so each request yields one glyph quad. If
        // the lookup fails, that slot is left as it was.
        foreach (int font_str_req_idx in font_str_req_dict.Keys)
        {
            FontStrReqPos font_str_req = font_str_req_dict[font_str_req_idx];
            if (tex_font_res[font_str_req.font_idx].GetCharacterInfo(font_str_req.str[0], out ch))
            {
                uvRect = ch.uv;
                // sub_sy adds half a pixel to the quad's bottom edge and, after scaling, half a
                // texel to the matching UV edge. The four sub_* values record how many pixels the
                // clip rectangle (cx, cy, cw, ch) cuts from each side.
                sub_sy = 0.5f;
                sub_lx = sub_rx = sub_uy = sub_by = 0.0f;
                // Clipping example: x = 5 and cx = 10 gives sub_lx = 5 and moves x to 10. With a
                // non-flipped 256-pixel-wide texture, the left UV edge then moves in by 5/256.
                if (font_str_req.x < font_str_req.cx)
                {
                    sub_lx = font_str_req.cx - font_str_req.x;
                    font_str_req.x = font_str_req.cx;
                }
                if (font_str_req.y < font_str_req.cy)
                {
                    sub_uy = font_str_req.cy - font_str_req.y;
                    font_str_req.y = font_str_req.cy;
                }
                if (font_str_req.r > font_str_req.cx + font_str_req.cw)
                {
                    sub_rx = font_str_req.r - (font_str_req.cx + font_str_req.cw);
                    font_str_req.r = font_str_req.cx + font_str_req.cw;
                }
                if (font_str_req.b > font_str_req.cy + font_str_req.ch)
                {
                    sub_by = font_str_req.b - (font_str_req.cy + font_str_req.ch);
                    font_str_req.b = font_str_req.cy + font_str_req.ch;
                }
                // Font textures sit in tex_tbl at 199 plus the font index; the same index goes
                // into req_tno so the glyph quad samples that texture.
                Int32 tex_idx = 199 + font_str_req.font_idx;
                req_tno[font_str_req_idx] = tex_idx;
                set_vert(req_vert[font_str_req_idx],
                         font_str_req.x, font_str_req.y,
                         font_str_req.r, font_str_req.y,
                         font_str_req.r, font_str_req.b + sub_sy,
                         font_str_req.x, font_str_req.b + sub_sy);

                // A flipped glyph is stored rotated in the atlas, so horizontal cuts are divided
                // by the texture height and vertical cuts by its width. The UV corners are also
                // permuted to match.
                if (ch.flipped)
                {
                    sub_sy /= tex_tbl[tex_idx].width;
                    if (sub_lx != 0)
                    {
                        sub_lx /= tex_tbl[tex_idx].height;
                    }
                    if (sub_rx != 0)
                    {
                        sub_rx /= tex_tbl[tex_idx].height;
                    }
                    if (sub_uy != 0)
                    {
                        sub_uy /= tex_tbl[tex_idx].width;
                    }
                    if (sub_by != 0)
                    {
                        sub_by /= tex_tbl[tex_idx].width;
                    }
                    req_uv[font_str_req_idx][0] = new Vector2(uvRect.x + uvRect.width - sub_uy, uvRect.y - sub_lx);
                    req_uv[font_str_req_idx][1] = new Vector2(uvRect.x + uvRect.width - sub_uy, uvRect.y + uvRect.height + sub_rx);
                    req_uv[font_str_req_idx][2] = new Vector2(uvRect.x - sub_sy + sub_by, uvRect.y + uvRect.height + sub_rx);
                    req_uv[font_str_req_idx][3] = new Vector2(uvRect.x - sub_sy + sub_by, uvRect.y - sub_lx);
                }
                else
                {
                    sub_sy /= tex_tbl[tex_idx].height;

                    if (sub_lx != 0)
                    {
                        sub_lx /= tex_tbl[tex_idx].width;
                    }
                    if (sub_rx != 0)
                    {
                        sub_rx /= tex_tbl[tex_idx].width;
                    }
                    if (sub_uy != 0)
                    {
                        sub_uy /= tex_tbl[tex_idx].height;
                    }
                    if (sub_by != 0)
                    {
                        sub_by /= tex_tbl[tex_idx].height;
                    }
                    req_uv[font_str_req_idx][0] = new Vector2(uvRect.x + sub_lx, uvRect.y + uvRect.height + sub_uy);
                    req_uv[font_str_req_idx][1] = new Vector2(uvRect.x + uvRect.width - sub_rx, uvRect.y + uvRect.height + sub_uy);
                    req_uv[font_str_req_idx][2] = new Vector2(uvRect.x + uvRect.width - sub_rx, uvRect.y + sub_sy - sub_by);
                    req_uv[font_str_req_idx][3] = new Vector2(uvRect.x + sub_lx, uvRect.y + sub_sy - sub_by);
                }
                for (var i = 0; i < 4; i++)
                {
                    req_col[font_str_req_idx][i] = font_str_req.col;
                }
                req_vcnt[font_str_req_idx] = QUAD_VERT_NUM;
                // Bit 0 is set on font quads, while fillRect and fillTriangle pass their flags
                // through unchanged.
                req_flg[font_str_req_idx] = (font_str_req.flg | 1);
            }

        }
        // Clearing the dictionary means each request is turned into a quad once; callers must
        // queue it again for the next pass.
        font_str_req_dict.Clear();
    }

    /*-------------------------------------------------------------------------*/
    /*-------------------------------------------------------------------------*/
    private void g3d_init()
    {
    }

    /*-------------------------------------------------------------------------*/
    private void g3d_camera_init(float x, float y, float w, float h, float near, float far)
    {
        // The camera's depth and culling mask both come from cam_layer, so it renders only objects
        // on that layer, such as those moved there by g3d_req.
        gcam.GetComponent<Camera>().depth = cam_layer;
        gcam.GetComponent<Camera>().cullingMask = 1 << cam_layer;
        // The pixel rectangle is made normalized by dividing by the main camera's pixel size, as
        // Camera.rect takes fractions of the screen.
        gcam.GetComponent<Camera>().rect = new Rect(x / camera.pixelWidth, y / camera.pixelHeight,
                                      w / camera.pixelWidth, h / camera.pixelHeight);
        gcam.GetComponent<Camera>().orthographic = true;
        gcam.GetComponent<Camera>().orthographicSize = 3;

        gcam.GetComponent<Camera>().near = near;
        gcam.GetComponent<Camera>().far = far;

        gcam.GetComponent<Camera>().transform.position = new Vector3(0f, 0f, 0.0f);
        gcam.GetComponent<Camera>().transform.rotation = new Quaternion(0f, 0f, 0f, 0f);
    }

    /*-------------------------------------------------------------------------*/
    private void g3d_req_init(float x, float y, float w, float h, float near, float far)
    {
        // gcam and gobj2d must be chosen here before any draw3d_camera, drawLine or g3d_req call,
        // since those all read gcam or cam_layer.
        gcam = gcam_tbl[cam_layer];
        gobj2d = gobj2d_tbl[cam_layer];

        // Converts y from a top-left origin to Unity's bottom-left origin. For example,
        // screen_height 480, y 0 and h 100 give 380.
        y = screen_height - (y + h);

        // view_scale and view_x/view_y map the logical screen area onto the real viewport pixels
        // before g3d_camera_init normalizes them.
        g3d_camera_init(view_x + x * view_scale, view_y + y * view_scale,
                        w * view_scale, h * view_scale,
                        near, far);
        gcam.SetActiveRecursively(true);
        gobj2d.SetActiveRecursively(true);
    }

    /*-------------------------------------------------------------------------*/
    private void set_vert(Vector3[] vert,
                          float x0, float y0, float z0,
                          float x1, float y1, float z1,
                          float x2, float y2, float z2,
                          float x3, float y3, float z3)
    {
        vert[0] = new Vector3(x0, y0, z0);
        vert[1] = new Vector3(x1, y1, z1);
        vert[2] = new Vector3(x2, y2, z2);
        vert[3] = new Vector3(x3, y3, z3);
    }
    /*-------------------------------------------------------------------------*/
    private void fillRect(Vector3 ver0, Vector3 ver1, Vector3 ver2, Vector3 ver3,
                          int flg,
                          Color col0, Color col1, Color col2, Color col3)
    {
        // Appends one quad at req_cnt and advances the counter, so calls queue in draw order.
        set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, ver3.x, ver3.y, ver3.z);
        req_col[req_cnt][0] = col0;
        req_col[req_cnt][1] = col1;
        req_col[req_cnt][2] = col2;
        req_col[req_cnt][3] = col3;
        req_vcnt[req_cnt] = QUAD_VERT_NUM;
        req_flg[req_cnt] = (flg | 0);
        req_cnt++;
    }
    /*-------------------------------------------------------------------------*/
    private void fillTriangle(Vector3 ver0, Vector3 ver1, Vector3 ver2,
                              int flg,
                              Color col0, Color col1, Color col2)
    {
        // The unused fourth vertex is zeroed, and TRIANGLE_VERT_NUM tells the consumer to read
        // only three.
        set_vert(req_vert[req_cnt], ver0.x, ver0.y, ver0.z, ver1.x, ver1.y, ver1.z, ver2.x, ver2.y, ver2.z, 0f, 0f, 0f);
        req_col[req_cnt][0] = col0;
        req_col[req_cnt][1] = col1;
        req_col[req_cnt][2] = col2;
        req_vcnt[req_cnt] = TRIANGLE_VERT_NUM;
        req_flg[req_cnt] = (flg | 0);
        req_cnt++;
    }
    /*-------------------------------------------------------------------------*/

    private void drawLine(Vector3 ver0, Vector3 ver1,
                          Color col0, Color col1, float h)
    {
        // The endpoints go through the camera's viewport into pixel space, with y flipped to a
        // top-left origin, so the line can be built as a flat rectangle h pixels thick.
        ver0 = gcam.GetComponent<Camera>().WorldToViewportPoint(ver0);
        ver1 = gcam.GetComponent<Camera>().WorldToViewportPoint(ver1);
        float x0 = ver0.x * screen_width;
        float y0 = (1f - ver0.y) * screen_height;
        float x1 = ver1.x * screen_width;
        float y1 = (1f - ver1.y) * screen_height;

        // The start shifts by half a pixel and half the thickness so the rectangle is centred on
        // the line. The length gets one extra pixel, so even a zero-length line covers a pixel.
        x0 -= 0.5f; x1 -= 0.5f;
        y0 -= h / 2; y1 -= h / 2;
        float l = (float)Math.Sqrt((x1 - x0) * (x1 - x0) + (y1 - y0) * (y1 - y0)) + 1.0f;
        float xe = x0 + l;
        float ye = y0 + h;
        // Angle in degrees, with y negated for the top-down pixel axis. Example: pixel endpoints
        // (10, 20) and (13, 24) with h = 2 give x0 9.5, y0 19, x1 12.5, y1 23, length 6 and angle
        // atan2(-4, 3), about -53.13.
        float angle = (float)(Math.Atan2(y0 - y1, (x1 - x0)) / (Math.PI / 180.0));

        set_vert(req_vert[req_cnt], x0, y0, xe, y0, xe, ye, x0, ye);
        if (angle != 0)
        {
            // The axis-aligned rectangle is turned about the start point's centre (x0 + 0.5, y0 +
            // h/2); a zero angle skips the call.
            roll_vert(req_vert[req_cnt], angle, x0 + 0.5f, y0 + h / 2);
        }
        // Each corner returns to world space through the viewport at its own endpoint's depth:
        // corners 0 and 3 use ver0.z, and corners 1 and 2 use ver1.z.
        req_vert[req_cnt][0] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][0].x / screen_width, 1f - (req_vert[req_cnt][0].y / screen_height), ver0.z));
        req_vert[req_cnt][1] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][1].x / screen_width, 1f - (req_vert[req_cnt][1].y / screen_height), ver1.z));
        req_vert[req_cnt][2] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][2].x / screen_width, 1f - (req_vert[req_cnt][2].y / screen_height), ver1.z));
        req_vert[req_cnt][3] = gcam.GetComponent<Camera>().ViewportToWorldPoint(new Vector3(req_vert[req_cnt][3].x / screen_width, 1f - (req_vert[req_cnt][3].y / screen_height), ver0.z));

        // The start-side corners take col0 and the end-side corners take col1, which gives a
        // gradient along the line.
        req_col[req_cnt][0] = req_col[req_cnt][3] = col0;
        req_col[req_cnt][1] = req_col[req_cnt][2] = col1;
        req_vcnt[req_cnt] = QUAD_VERT_NUM;
        req_flg[req_cnt] = 0;
        req_cnt++;
    }

    /*-------------------------------------------------------------------------*/
    private void g3d_req(GameObject gobj)
    {
        if (gobj != null)
        {
            // The whole hierarchy moves onto cam_layer so the current 3D camera's culling mask
            // includes it.
            gobj.layer = cam_layer;
            int i, j, max;
            Renderer[] ary_ren;

            Transform[] ary_tr = gobj.GetComponentsInChildren<Transform>();
            max = ary_tr.Length;
            for (i = 0; i < max; i++)
            {
                ary_tr[i].gameObject.layer = cam_layer;
            }

            ary_ren = gobj.GetComponentsInChildren<Renderer>();
            max = ary_ren.Length;
            for (i = 0; i < max; ++i)
            {
                for (j = 0; j < ary_ren[i].materials.Length; ++j)
                {
                    // Every material of every child renderer gets the current g3d_req_cnt as its
                    // render queue. Objects requested later get higher values and so draw after
                    // earlier ones.
                    ary_ren[i].materials[j].renderQueue = g3d_req_cnt;
                }
            }
            ++g3d_req_cnt;
        }
    }

    /*-------------------------------------------------------------------------*/
    private void g3d_del_req(GameObject gobj)
    {
        if (gobj != null)
        {
            // Moves the hierarchy to layer 20 and resets its queue to 200. g3d_req_cnt is
            // left as it is.
            gobj.layer = 20;
            int i, j, max;
            Renderer[] ary_ren;

            Transform[] ary_tr = gobj.GetComponentsInChildren<Transform>();
            max = ary_tr.Length;
            for (i = 0; i < max; i++)
            {
                ary_tr[i].gameObject.layer = 20;
            }

            ary_ren = gobj.GetComponentsInChildren<Renderer>();
            max = ary_ren.Length;
            for (i = 0; i < max; ++i)
            {
                for (j = 0; j < ary_ren[i].materials.Length; ++j)
                {
                    ary_ren[i].materials[j].renderQueue = 200;
                }
            }
        }
    }

    /*-------------------------------------------------------------------------*/
    private void g3d_col_set_chr(GameLib app,int chr_idx, float r, float g, float b, float a, int max_ofs = 0)
    {
        g3d_col_set_chr_sub(app, chr_idx, r, g, b, a, max_ofs, -1, string.Empty);
    }
    private void g3d_col_set_chr_sub(GameLib app, int chr_idx, float r, float g, float b, float a, int max_ofs, int hako_idx, string ren_name)
    {
        int btl_cobj_num;
        int btl_cobj_num2;
        float now_alpha = a;

        // area_ofs picks both the enemy object number and the btl_chr_alpha_now slot written at
        // the end.
        int area_ofs = btl_area_chr_get(app, chr_idx);

        // Indices below 6 + max_ofs take their object number from scr_hensu[1211 + chr_idx].
        // Others use 8 + area_ofs - btl_ply_max; for example, area_ofs 5 and btl_ply_max 3 give
        // 10.
        if (chr_idx < 6 + max_ofs)
        {
            btl_cobj_num = app.scr_hensu[(1200 + 11) + chr_idx];
            if (ren_name == string.Empty)
            {
                // The table holds a single row, so keep_btl_field must be 0 here or the lookup
                // throws. With its all-1.0 row the colour equals (r, g, b, a).
                g3d_col_set(btl_cobj_num, new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a));
            }
            else
            {
                // A non-empty ren_name limits the tint to renderers whose object name matches
                // exactly. An empty name, as g3d_col_set_chr passes, tints the whole hierarchy.
                g3d_col_set2(btl_cobj_num, new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a), ren_name);
            }
        }
        else
        {
            btl_cobj_num = 8 + area_ofs - app.btl_ply_max;
            if (ren_name == string.Empty)
            {
                g3d_col_set(btl_cobj_num, new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a));
            }
            else
            {
                g3d_col_set2(btl_cobj_num, new Color(btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][0] * r, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][1] * g, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][2] * b, btl_chr_amb_light_col_tbl[(int)app.keep_btl_field][3] * a), ren_name);

            }
        }
        // The paired object sits 118 object numbers above the character's (126 above the base
        // offset for enemies). When max_ofs is 0 and shadow_use_flg is off, it gets plain white at
        // 70% of the alpha: a = 1 gives 0.7.
        if ((max_ofs == 0) && (!app.shadow_use_flg))
        {
            if (chr_idx < 6 + max_ofs)
            {
                btl_cobj_num2 = (11 + 107) + app.scr_hensu[(1200 + 11) + chr_idx];
            }
            else
            {
                btl_cobj_num2 = (11 + 107 + 8) + 0 + area_ofs - app.btl_ply_max;
            }
            g3d_col_set(btl_cobj_num2, new Color(1f, 1f, 1f, a * 0.7f));
        }

        if (max_ofs == 0)
        {
            // The alpha is stored only when max_ofs is 0, and it is the raw requested value, not
            // one scaled by the ambient row.
            app.btl_chr_alpha_now[area_ofs] = now_alpha;
        }
    }
    /*-------------------------------------------------------------------------*/
    private void g3d_col_set(int gobj_idx, Color col)
    {
        // gobj_idx indexes GSYS.cobj_data_obj directly; an empty slot is passed on as null and
        // ignored.
        g3d_col_set_sub(GSYS.cobj_data_obj[gobj_idx], col);
    }

    /*-------------------------------------------------------------------------*/
    private void g3d_col_set_sub(GameObject obj, Color col)
    {
        // A null object does nothing. Otherwise every material on every renderer in the hierarchy
        // takes col, replacing any earlier tint.
        if (obj != null)
        {
            int i, j, max1, max2;
            Renderer[] ary_ren = obj.GetComponentsInChildren<Renderer>();
            max1 = ary_ren.Length;
            for (i = 0; i < max1; i++)
            {
                max2 = ary_ren[i].materials.Length;
                for (j = 0; j < max2; ++j)
                {
                    ary_ren[i].materials[j].color = col;
                }
            }
        }
    }
    /*-------------------------------------------------------------------------*/
    private void g3d_col_set2(int gobj_idx, Color col, string ren_name)
    {
        g3d_col_set_sub2(GSYS.cobj_data_obj[gobj_idx], col, ren_name);
    }

    /*-------------------------------------------------------------------------*/
    private void g3d_col_set_sub2(GameObject obj, Color col, string ren_name)
    {
        if (obj != null)
        {
            int i, j, max1, max2;
            Renderer[] ary_ren = obj.GetComponentsInChildren<Renderer>();
            max1 = ary_ren.Length;
            for (i = 0; i < max1; i++)
            {
                // The match is on the renderer's GameObject name and is case-sensitive; renderers
                // that don't match keep their colours.
                if (ren_name == ary_ren[i].name)
                {
                    max2 = ary_ren[i].materials.Length;
                    for (j = 0; j < max2; ++j)
                    {
                        ary_ren[i].materials[j].color = col;
                    }
                }
            }
        }
    }


    /*-------------------------------------------------------------------------*/

    private void draw3d_start_sub(int x, int y, int w, int h, float c_near, float c_far)
    {
        // Flushing first draws any queued requests with the camera setup in place before this one.
        req_flush(1);
        g3d_req_init(x, y, w, h, c_near, c_far);
    }

    /*-------------------------------------------------------------------------*/
    private void draw3d_start(int x, int y, int w, int h)
    {
        // Near -50 and far 1000 bracket geometry on both sides of the camera plane for the
        // orthographic setup from g3d_camera_init.
        draw3d_start_sub(x, y, w, h, -50f, 1000f);
    }

    /*-------------------------------------------------------------------------*/
    private void draw3d_end()
    {
        // The flush draws the queued 3D requests with the 3D camera before g2d_req_init switches
        // back to 2D drawing.
        req_flush(1);
        g2d_req_init(1f);
    }

    /*-------------------------------------------------------------------------*/
    private Vector3 draw3d_camera_pos_get()
    {
        // Reads whatever camera g3d_req_init last chose, so it reflects the current cam_layer.
        Transform tr = gcam.GetComponent<Camera>().transform;

        return tr.position;
    }

    /*-------------------------------------------------------------------------*/
    private Quaternion draw3d_camera_rot_get()
    {
        Transform tr = gcam.GetComponent<Camera>().transform;
        return tr.rotation;
    }

    /*-------------------------------------------------------------------------*/
    private Vector3 shake_cam_chk(Vector3 cam_vec)
    {
        if (cam_shake_flg)
        {
            // (cam_shake_time / 2) & 3 steps through 0 to 3, changing every two calls. Times 0 and
            // 1 raise y by 0.1, times 4 and 5 add 0.2 to x and take 0.1 from y, and times 2, 3, 6
            // and 7 add no offset.
            int i = (cam_shake_time / 2) & 3;
            if (i == 0)
            {
                cam_vec.y += 0.1f;
            }
            else if (i == 2)
            {
                cam_vec.x += 0.2f;
                cam_vec.y -= 0.1f;
            }
            cam_shake_time += 1;
        }
        else if (cam_shake_time2 != 0)
        {
            // The second shake runs while cam_shake_time2 is non-zero, counting down once per
            // call. Calls where bit 1 is clear add 0.01 to x and y.
            int i = cam_shake_time2 & 2;
            if (i == 0)
            {
                cam_vec.y += 0.01f;
                cam_vec.x += 0.01f;
            }
            else if (i == 1)
            {
                cam_vec.x -= 0.01f;
                cam_vec.y -= 0.01f;
            }
            // The countdown stops at zero because the branch only runs while the value is
            // non-zero.
            cam_shake_time2 -= 1;
        }
        return cam_vec;
    }

    /*-------------------------------------------------------------------------*/
    private void cam_aspect_chk()
    {
        float scr_aspect = (float)screen_height / (float)screen_width;
        // The rect is reset to full screen before pixelHeight and pixelWidth are read, so the
        // aspect measured is that of the whole display, not of a rect set earlier.
        gcam.GetComponent<Camera>().rect = new Rect(0f, 0f, 1f, 1f);
        float aspect = (float)gcam.GetComponent<Camera>().pixelHeight / (float)gcam.GetComponent<Camera>().pixelWidth;
        float scale;
        // A logical screen taller than the display narrows the viewport into centred pillars.
        // Example: 320/480 ≈ 0.667 against 1080/1920 = 0.5625 gives width 0.84375 and x 0.078.
        if (scr_aspect > aspect)
        {
            scale = aspect / scr_aspect;

            gcam.GetComponent<Camera>().rect = new Rect((1f - scale) * 0.5f, 0f, scale, 1f);
        }
        else
        {
            // Otherwise the height shrinks instead, leaving centred bands top and bottom.
            scale = scr_aspect / aspect;
            gcam.GetComponent<Camera>().rect = new Rect(0f, (1f - scale) * 0.5f, 1f, scale);
        }

    }

    /*-------------------------------------------------------------------------*/
    private void draw3d_camera2(Vector3 cam, Quaternion rot, Vector3 up, float fov)
    {
        Transform tr = gcam.GetComponent<Camera>().transform;
        // The shake offset goes onto the position passed in; cam itself is a copy and is not
        // changed.
        tr.position = shake_cam_chk(cam);
        tr.up = up;
        // Setting rotation after up means rot sets the final orientation, since assigning
        // transform.up also rewrites the rotation.
        tr.rotation = rot;
        gcam.GetComponent<Camera>().fieldOfView = fov;

        // The aspect fit runs last and replaces the viewport rect set by g3d_camera_init.
        cam_aspect_chk();
    }

    /*-------------------------------------------------------------------------*/
    private void draw3d_camera(Vector3 cam, Vector3 look, Vector3 up)
    {
        Transform tr = gcam.GetComponent<Camera>().transform;
        tr.position = cam;
        tr.up = up;
        // LookAt turns the camera toward look after the position is set.
        tr.LookAt(look);
    }

    /*-------------------------------------------------------------------------*/
    private void draw3d_camera(Matrix4x4 mat)
    {
        // Once worldToCameraMatrix is assigned, Unity uses this matrix instead of the camera
        // transform for the view until it is reset.
        gcam.GetComponent<Camera>().worldToCameraMatrix = mat;
    }


    /*-------------------------------------------------------------------------*/
    private void M_postTranslate2(int cobj_num, float x, float y, float z)
    {
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            // Sets an absolute world position; empty slots in cobj_data_obj are skipped.
            GSYS.cobj_data_obj[cobj_num].transform.position = new Vector3(x, y, z);
        }
    }
    /*-------------------------------------------------------------------------*/
    private void M_postRotate2(int cobj_num, float x, float y, float z)
    {
        Vector3 rot = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            // Transform.Rotate adds these Euler degrees to the current orientation, so repeated
            // calls build up. M_postRotate instead replaces it.
            GSYS.cobj_data_obj[cobj_num].transform.Rotate(rot);
        }
    }
    /*-------------------------------------------------------------------------*/
    private void M_postRotate(int cobj_num, float x, float y, float z)
    {
        Vector3 rot = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            // Replaces the orientation with absolute Euler angles in degrees.
            GSYS.cobj_data_obj[cobj_num].transform.rotation = Quaternion.Euler(rot);
        }
    }
    /*-------------------------------------------------------------------------*/
    private void M_postScale(int cobj_num, float x, float y, float z)
    {
        Vector3 scale = new Vector3(x, y, z);
        if (GSYS.cobj_data_obj[cobj_num] != null)
        {
            // Sets local scale, so the result is relative to any parent's scale.
            GSYS.cobj_data_obj[cobj_num].transform.localScale = scale;
        }
    }

    /*-------------------------------------------------------------------------*/
    private void keep_read_tex_name_reset()
    {
        // Clears the first 200 entries of keep_read_tex_name to empty strings.
        for (int i = 0; i < 200; i++)
        {
            keep_read_tex_name[i] = string.Empty;
        }
    }

    /*-------------------------------------------------------------------------*/
    private int hard_shadow_chk(int mode)
    {
        String id;
        int hard_shadow_flg = 0;

        // Only mode 0 checks platform details, using substring matches on SystemInfo's
        // operating-system and graphics-device names.
        if (mode == 0)
        {
            id = SystemInfo.operatingSystem;
            if (id.Contains("OS 2"))
            {
                hard_shadow_flg = 0;
            }
            
            id = SystemInfo.graphicsDeviceName;
            if (id.Contains("Tegra"))
            {
                hard_shadow_flg = 0;
            }
            if (id.Contains("Adreno (TM) 205") || id.Contains("Adreno (TM) 220"))
            {
                hard_shadow_flg = 0;
            }
            if (id.Contains("PowerVR"))
            {
                hard_shadow_flg = 0;
            }
        }
        return hard_shadow_flg;
    }
}
