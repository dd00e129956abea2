/*
 * Runs timed battle effects on characters and on the camera, and places enemies by area and size.
 * Each effect kind (colour, alpha, position, rotation and two kinds of scale) keeps up to 30
 * requests in tables on GameLib. A _set method fills the first slot whose column 0 is -1. On each
 * call, the matching _chk method first counts that slot's wait down by ply_speed. After the wait
 * it advances an elapsed counter by ply_speed, up to the duration, interpolates from a start value
 * to the target, applies the result, and returns the slot to -1 once elapsed has reached the
 * duration. In the position and rotation tables, index 22 moves the camera (_cam, _rot,
 * field_of_view) instead of a model, and the end-of-battle moves place enemies through
 * emy_pos_get.
 */
using UnityEngine;
public partial class gameSystem
{
    /// <summary>
    /// Per-image x, y, z offset, indexed by the enemy's btl_chr_img_no and added by emy_pos_get_sub
    /// only for pos 0..2. It has two rows, all zero as written, so it shifts nothing.
    /// </summary>
    float[][] monster_pos_hosei = { new float[]{ 0.0f, 0.0f, 0.0f }, new float[]{ 0.0f, 0.0f, 0.0f } };	// 敵画像番号ごとの位置補正
    /// <summary>
    /// Six groups of nine rows, 54 in all. emy_pos_get_sub reads rows 0..8 for sizes it does not
    /// list, and adds 9, 18, 27, 36 or 45 for sizes 1, 4, 3, 2 and 8 when the area is below 9.
    /// Areas 9 and up read their own row whatever the size. Example: size 1, area 0 gives row 9, so
    /// x -4, z -1.5 and y rotation 90.
    /// </summary>
    float[,] btl_mon_pos_dat = {	// エリア(0..14)+サイズ別オフセットごとの敵位置 (x,y,z,回転x,y,z)
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { -3.0f, 0.0f, -1.5f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 0.0f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 1.5f, 0.0f, 90.0f, 0.0f },
        { -4.0f, 0.0f, -1.5f, 0.0f, 90.0f, 0.0f },
        { -4.0f, 0.0f, 0.0f, 0.0f, 90.0f, 0.0f },
        { -4.0f, 0.0f, 1.5f, 0.0f, 90.0f, 0.0f },
        { -5.0f, 0.0f, -1.5f, 0.0f, 90.0f, 0.0f },
        { -5.0f, 0.0f, 0.0f, 0.0f, 90.0f, 0.0f },
        { -5.0f, 0.0f, 1.5f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, -1.5f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 0.0f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 1.5f, 0.0f, 90.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { -3.0f, 0.0f, -1.5f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 0.0f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 1.5f, 0.0f, 90.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { -3.0f, 0.0f, -1.5f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 0.0f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 1.5f, 0.0f, 90.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { -3.0f, 0.0f, -1.5f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 0.0f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 1.5f, 0.0f, 90.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { 0.0f, 0.0f, 0.0f, 0.0f, 0.0f, 0.0f },
        { -3.0f, 0.0f, -1.5f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 0.0f, 0.0f, 90.0f, 0.0f },
        { -3.0f, 0.0f, 1.5f, 0.0f, 90.0f, 0.0f }
    };
    
    /// <summary>
    /// Looks for a place among areas 6 + i where area_chr_chk(app, area, 1) returns 0 for every
    /// area the size needs.
    /// </summary>
    int area_free_chk (gameSystem.GameLib app, int size, int cnt, int mon_idx)
    {
        int fn = 0;
        int i;
        int max = 9;
        // Sizes 4 and 2 scan only i 0..5, so areas 12 and 13 are never candidates for them.
        if ((size == 4) || (size == 2)) { max = 6; }
        
        for (i = 0; i < max; i++)
        {
            // i % 3 == 2, meaning areas 8, 11 and 14, is never a candidate for any size.
            if ((i % 3) != 2) {
                if (size == 4) {
                    // Size 4 needs two free areas three apart, from the first row only: 6 with 9,
                    // or 7 with 10.
                    if ((i/3 == 0) && (area_chr_chk (app, 6+i, 1) == 0) && (area_chr_chk (app, 6+i+3, 1) == 0)) { break; }
                }
                else if (size == 3) {
                    // Size 3 has exactly one candidate, i = 4, and areas 10 and 9 must both be
                    // free.
                    if (((i % 3) != 0) && (i/3 == 1) && (area_chr_chk (app, 6+i, 1) == 0) && (area_chr_chk (app, 6+i-1, 1) == 0)) { break; }
                }
                else if (size == 1) {
                    // Size 1 tests only the middle column: areas 7, 10 and 13.
                    if (((i % 3) != 0) && (area_chr_chk (app, 6+i, 1) == 0)) { break; }
                }
                else {
                    // Size 2, and any size not listed above, takes any single free area the scan
                    // reaches: 6, 7, 9 and 10, plus 12 and 13 when size is not 2.
                    if (area_chr_chk (app, 6+i, 1) == 0) { break; }
                }
            }
        }
        // The loop breaks on the first fit, so i ends below max only when a place was found; the
        // result is 1 then and 0 otherwise.
        if (i != max) {
            fn = 1;
        }
        return (fn);
    }
    
    /// <summary>
    /// Sets to -1 each of the nine area_emy_idx_tbl entries that holds idx; with the default idx of
    /// -1, all nine are cleared.
    /// </summary>
    void area_data_del (gameSystem.GameLib app, int idx = -1)
    {
        for (var i = 0; i < 9; i++)
        {
            if ((app.area_emy_idx_tbl[i] == idx) || (idx == -1)) {
                app.area_emy_idx_tbl[i] = -1;
            }
        }
    }
    
    // キャラ色変化
    void btl_chr_color_req_set(gameSystem.GameLib app, int idx, int r, int g, int b, int time, int wait)
    {
        // Queues a colour fade. It takes the first free slot of 30. If every slot is busy,
        // the request is dropped without notice. Values are stored as short.
        for (var i = 0; i < 30; i++)
        {
            // Columns: 0 character index, 1..3 target red, green and blue on a 0..255 scale, 4
            // duration, 5 wait, 6 elapsed (starting at 0).
            if (app.btl_chr_color_req[i, 0] == -1) {
                app.btl_chr_color_req[i, 0] = (short)idx;
                app.btl_chr_color_req[i, 1] = (short)r;
                app.btl_chr_color_req[i, 2] = (short)g;
                app.btl_chr_color_req[i, 3] = (short)b;
                app.btl_chr_color_req[i, 4] = (short)time;
                app.btl_chr_color_req[i, 5] = (short)wait;
                app.btl_chr_color_req[i, 6] = 0;
                break;
            }
        }
    }
    
    // キャラ色変化処理
    void btl_chr_color_req_chk(gameSystem.GameLib app)
    {
        int idx;
        float acl, rate;
        Color cur;
        Color tar;
        
        // A slot still waiting only has column 5 reduced by ply_speed, so the fade starts on the
        // first call after the wait reaches 0 or below.
        for (var i = 0; i < 30; i++)
        {
            if (app.btl_chr_color_req[i, 0] != -1) {
                if (app.btl_chr_color_req[i, 5] <= 0) {
                    idx = (app.btl_chr_color_req[i, 0]);
                    // rate = elapsed / duration; for example duration 20 and elapsed 5 give 0.25,
                    // and Color.Lerp clamps it to 0..1.
                    acl = 1.0f / app.btl_chr_color_req[i, 4];
                    rate = acl * app.btl_chr_color_req[i, 6];
                    // The start is btl_chr_col, which changes only when a request finishes, so the
                    // fade runs linearly from the colour held when it began. Alpha comes from
                    // btl_chr_alpha as a percentage and is not faded here.
                    cur = new Color (app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], app.btl_chr_alpha[idx] / 100f);
                    tar = new Color (app.btl_chr_color_req[i, 1] / 255f, app.btl_chr_color_req[i, 2] / 255f, app.btl_chr_color_req[i, 3] / 255f, app.btl_chr_alpha[idx] / 100f);
                    cur = Color.Lerp (cur, tar, rate);
                    // This is checked before elapsed advances, so the slot ends one call after
                    // elapsed reaches the duration, and that call draws the exact target.
                    if (app.btl_chr_color_req[i, 6] >= app.btl_chr_color_req[i, 4]) {
                        
                        // The final colour is stored only for idx below btl_chr_max; for higher
                        // indices the target is drawn, but btl_chr_col keeps its old value.
                        if (idx < app.btl_chr_max) {
                            app.btl_chr_col[idx, 0] = tar.r;
                            app.btl_chr_col[idx, 1] = tar.g;
                            app.btl_chr_col[idx, 2] = tar.b;
                        }
                        
                        app.btl_chr_color_req[i, 0] = -1;
                        app.btl_chr_color_req[i, 1] = -1;
                        app.btl_chr_color_req[i, 2] = -1;
                        app.btl_chr_color_req[i, 3] = -1;
                        app.btl_chr_color_req[i, 4] = -1;
                        app.btl_chr_color_req[i, 5] = -1;
                        app.btl_chr_color_req[i, 6] = 0;
                    }
                    else {
                        // Elapsed is clamped to the duration, so a ply_speed that would step past
                        // it still lands on rate 1.
                        app.btl_chr_color_req[i, 6] += (short)(1 * ply_speed);
                        if (app.btl_chr_color_req[i, 6] >= app.btl_chr_color_req[i, 4]) {
                            app.btl_chr_color_req[i, 6] = app.btl_chr_color_req[i, 4];
                        }
                    }
                    // Drawn on every active call, addressed by the character's area in
                    // btl_chr_area rather than by idx.
                    g3d_col_set_chr (app, app.btl_chr_area[idx], cur.r, cur.g, cur.b, app.btl_chr_alpha[idx] / 100f);
                }
                else {
                    app.btl_chr_color_req[i, 5] -= (short)(1 * ply_speed);
                }
            }
        }
    }
    
    // キャラあるふぁ変化
    void btl_chr_alpha_req_set(gameSystem.GameLib app, int idx, int alpha, int time, int wait)
    {
        for (var i = 0; i < 30; i++)
        {
            // Columns: 0 index, 1 target alpha as a percentage (drawn as value / 100), 2 duration,
            // 3 wait, 4 elapsed.
            if (app.btl_chr_alpha_req[i, 0] == -1) {
                app.btl_chr_alpha_req[i, 0] = (short)idx;
                app.btl_chr_alpha_req[i, 1] = (short)alpha;
                app.btl_chr_alpha_req[i, 2] = (short)time;
                app.btl_chr_alpha_req[i, 3] = (short)wait;
                app.btl_chr_alpha_req[i, 4] = 0;
                break;
            }
        }
    }
    
    // キャラあるふぁ変化処理
    void btl_chr_alpha_req_chk(gameSystem.GameLib app)
    {
        int idx;
        int ret;
        float rate;
        
        for (var i = 0; i < 30; i++)
        {
            if (app.btl_chr_alpha_req[i, 0] != -1) {
                if (app.btl_chr_alpha_req[i, 3] <= 0) {
                    idx = (app.btl_chr_alpha_req[i, 0]);
                    
                    // Integer maths: (target - current) * elapsed / duration, truncated, is added
                    // to the stored alpha. Example: current 100, target 0, duration 10 and elapsed
                    // 3 give -30, drawn as 0.7.
                    if (idx < app.btl_chr_max) {
                        ret = (app.btl_chr_alpha_req[i, 1] - app.btl_chr_alpha[idx]) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
                        rate = (app.btl_chr_alpha[idx] + ret) / 100f;
                    }
                    else {
                        // Indices at or beyond btl_chr_max are treated as starting from 100.
                        ret = (app.btl_chr_alpha_req[i, 1] - 100) * app.btl_chr_alpha_req[i, 4] / app.btl_chr_alpha_req[i, 2];
                        rate = (100 + ret) / 100f;
                    }
                    
                    // Once elapsed has reached the duration, the exact target is drawn, and stored
                    // for idx below btl_chr_max, before the slot is freed.
                    if (app.btl_chr_alpha_req[i, 4] >= app.btl_chr_alpha_req[i, 2]) {
                        rate = app.btl_chr_alpha_req[i, 1] / 100f;
                        
                        if (idx < app.btl_chr_max) {
                            app.btl_chr_alpha[idx] = app.btl_chr_alpha_req[i, 1];
                        }
                        
                        app.btl_chr_alpha_req[i, 0] = -1;
                        app.btl_chr_alpha_req[i, 1] = -1;
                        app.btl_chr_alpha_req[i, 2] = -1;
                        app.btl_chr_alpha_req[i, 3] = -1;
                        app.btl_chr_alpha_req[i, 4] = 0;
                    }
                    else {
                        app.btl_chr_alpha_req[i, 4] += (short)(1 * ply_speed);
                        if (app.btl_chr_alpha_req[i, 4] >= app.btl_chr_alpha_req[i, 2]) {
                            app.btl_chr_alpha_req[i, 4] = app.btl_chr_alpha_req[i, 2];
                        }
                    }
                    // Colour is taken from btl_chr_col, so each call here draws the stored colour
                    // even while a colour fade on the same character is running.
                    g3d_col_set_chr (app, app.btl_chr_area[idx], app.btl_chr_col[idx, 0], app.btl_chr_col[idx, 1], app.btl_chr_col[idx, 2], rate);
                }
                else {
                    app.btl_chr_alpha_req[i, 3] -= (short)(1 * ply_speed);
                }
            }
        }
    }
    
    // キャラ位置移動
    void btl_chr_trans_req_set(gameSystem.GameLib app, int idx, Vector3 vec, float fov, int time, int wait)
    {
        for (var i = 0; i < 30; i++)
        {
            // Int columns: 0 index (22 is the camera), 1 duration, 2 wait, 3 elapsed, 4 target
            // field of view times 100 truncated to a short (45.5 becomes 4550), 5 per-call view
            // change, filled in btl_chr_trans_req_chk. btl_chr_trans_reqf[i, 0] is the target and
            // [i, 1] the start, zero until captured.
            if (app.btl_chr_trans_req[i, 0] == -1) {
                app.btl_chr_trans_req[i, 0] = (short)idx;
                app.btl_chr_trans_req[i, 1] = (short)time;
                app.btl_chr_trans_req[i, 2] = (short)wait;
                app.btl_chr_trans_req[i, 4] = (short)(fov * 100f);
                app.btl_chr_trans_req[i, 3] = 0;
                app.btl_chr_trans_reqf[i, 0] = vec;
                app.btl_chr_trans_reqf[i, 1].x = 0f;
                app.btl_chr_trans_reqf[i, 1].y = 0f;
                app.btl_chr_trans_reqf[i, 1].z = 0f;
                // Raised when a request is queued; the _chk methods raise it again on every call
                // while a slot of theirs is active.
                app.chr_move_flg = true;
                break;
            }
        }
    }
    
    // キャラ位置移動処理
    void btl_chr_trans_req_chk(gameSystem.GameLib app)
    {
        int i;
        int j, idx;
        int chr_idx = 0;
        float acl, rate;
        Vector3 lerp_vec = new Vector3 (0f,0f,0f);
        
        for (i = 0; i < 30; i++)
        {
            if (app.btl_chr_trans_req[i, 0] != -1) {
                app.chr_move_flg = true;
                if (app.btl_chr_trans_req[i, 2] <= 0) {
                    idx = (app.btl_chr_trans_req[i, 0]);
                    if (idx == 22) { // カメラ
                        // On the first active call the camera starts from kp_cam, and column 5
                        // becomes the view step in hundredths. Example: current 60, target 40,
                        // duration 20 gives (4000 - 6000) / 20 = -100, which is -1.0 per call.
                        if (app.btl_chr_trans_req[i, 3] == 0) {
                            app.btl_chr_trans_reqf[i, 1] = app.kp_cam;
                            app.btl_chr_trans_req[i, 5] = (short)((app.btl_chr_trans_req[i, 4] - (this.field_of_view * 100)) / app.btl_chr_trans_req[i, 1]);
                        }
                    }
                    else {
                        // Player models are found through scr_hensu at 1211 plus their area. Enemy
                        // models start at index 8 of cobj_data_obj, so if btl_ply_max is 4, enemy
                        // idx 5 uses object 9.
                        if (idx < app.btl_ply_max) {
                            chr_idx = app.scr_hensu[1211 + app.btl_chr_area[idx]];
                        }
                        else {
                            chr_idx = 8 + idx - app.btl_ply_max;
                        }
                        
                        // The start is read from the model only at elapsed 0; if the object is
                        // null, the start stays at the zero written by the set call.
                        if (app.btl_chr_trans_req[i, 3] == 0) {
                            if (GSYS.cobj_data_obj[chr_idx] != null) {
                                app.btl_chr_trans_reqf[i, 1] = GSYS.cobj_data_obj[chr_idx].transform.position;
                            }
                        }
                    }
                    
                    // Ease-out: step j adds (1.5 - j / T) / T, so each step is smaller than the
                    // one before, and after n steps rate = 1.5n/T - n(n-1)/(2T²). For T = 10, n =
                    // 5 gives 0.65 and n = 10 gives 1.05, which Vector3.Lerp clamps to 1.
                    acl = 1.0f / app.btl_chr_trans_req[i, 1];
                    
                    rate = 0f;
                    // The sum is rebuilt from zero on each call, so steps of ply_speed larger than
                    // 1 still land on the same curve.
                    for (j = 0; j < app.btl_chr_trans_req[i, 3]; j++) {
                        rate = rate + (acl*1.5f - (acl*j/app.btl_chr_trans_req[i, 1]));
                    }
                    
                    lerp_vec = Vector3.Lerp (app.btl_chr_trans_reqf[i, 1], app.btl_chr_trans_reqf[i, 0], rate);
                    // The field of view moves by column 5 / 100 on every active call, whatever
                    // ply_speed is, and is then set to the exact target when the request ends,
                    // which removes any truncation error.
                    if ((idx == 22) && (app.btl_chr_trans_req[i, 5] != 0)) {
                        rate = (app.btl_chr_trans_req[i, 5] / 100f);
                        this.field_of_view = this.field_of_view + rate;
                    }
                    if (app.btl_chr_trans_req[i, 3] >= app.btl_chr_trans_req[i, 1]) {
                        lerp_vec = app.btl_chr_trans_reqf[i, 0];
                        if (idx == 22) {
                            this.field_of_view = (float)app.btl_chr_trans_req[i, 4] / 100f;
                        }
                        
                        app.btl_chr_trans_req[i, 0] = -1;
                        app.btl_chr_trans_req[i, 1] = -1;
                        app.btl_chr_trans_req[i, 2] = -1;
                        app.btl_chr_trans_req[i, 3] = -1;
                        app.btl_chr_trans_reqf[i, 0].x = 0f;
                        app.btl_chr_trans_reqf[i, 0].y = 0f;
                        app.btl_chr_trans_reqf[i, 0].z = 0f;
                        app.btl_chr_trans_reqf[i, 1].x = 0f;
                        app.btl_chr_trans_reqf[i, 1].y = 0f;
                        app.btl_chr_trans_reqf[i, 1].z = 0f;
                    }
                    else {
                        app.btl_chr_trans_req[i, 3] += (short)(1 * ply_speed);
                        if (app.btl_chr_trans_req[i, 3] >= app.btl_chr_trans_req[i, 1]) {
                            app.btl_chr_trans_req[i, 3] = app.btl_chr_trans_req[i, 1];
                        }
                    }
                    
                    // The camera result goes to _cam. A null model is left untouched, but its slot
                    // still runs to completion.
                    if (idx == 22) { // カメラ
                        this._cam = lerp_vec;
                    }
                    else {
                        if (GSYS.cobj_data_obj[chr_idx] != null) {
                            GSYS.cobj_data_obj[chr_idx].transform.position = lerp_vec;
                        }
                    }
                }
                else {
                    app.btl_chr_trans_req[i, 2] -= (short)(1 * ply_speed);
                }
            }
        }
    }
    
    // キャラ回転移動
    void btl_chr_rotate_req_set(gameSystem.GameLib app, int idx, Vector3 vec, int time, int wait)
    {
        for (var i = 0; i < 30; i++)
        {
            // Same layout as the position table, without the field-of-view columns. The target is
            // Quaternion.Euler of vec in degrees, and the start is identity until the first active
            // call captures it.
            if (app.btl_chr_rotate_req[i, 0] == -1) {
                app.btl_chr_rotate_req[i, 0] = (short)idx;
                app.btl_chr_rotate_req[i, 1] = (short)time;
                app.btl_chr_rotate_req[i, 2] = (short)wait;
                app.btl_chr_rotate_req[i, 3] = 0;
                app.btl_chr_rotate_reqf[i, 0] = Quaternion.Euler (vec);
                app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
                app.chr_move_flg = true;
                break;
            }
        }
    }
    
    // キャラ回転移動2
    void btl_chr_rotate_req_set2(gameSystem.GameLib app, int idx, Quaternion qua, int time, int wait)
    {
        for (var i = 0; i < 30; i++)
        {
            // Same as btl_chr_rotate_req_set except that it takes a ready quaternion instead of
            // Euler angles.
            if (app.btl_chr_rotate_req[i, 0] == -1) {
                app.btl_chr_rotate_req[i, 0] = (short)idx;
                app.btl_chr_rotate_req[i, 1] = (short)time;
                app.btl_chr_rotate_req[i, 2] = (short)wait;
                app.btl_chr_rotate_req[i, 3] = 0;
                app.btl_chr_rotate_reqf[i, 0] = qua;
                app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
                app.chr_move_flg = true;
                break;
            }
        }
    }
    
    // キャラ回転移動処理
    void btl_chr_rotate_req_chk(gameSystem.GameLib app)
    {
        int i;
        int j, idx;
        int chr_idx = 0;
        float acl, rate;
        Quaternion lerp_vec = Quaternion.identity;
        
        for (i = 0; i < 30; i++)
        {
            if (app.btl_chr_rotate_req[i, 0] != -1) {
                app.chr_move_flg = true;
                if (app.btl_chr_rotate_req[i, 2] <= 0) {
                    idx = (app.btl_chr_rotate_req[i, 0]);
                    if (idx == 22) { // カメラ
                        // The camera starts from kp_qua and models from their transform rotation,
                        // each captured only at elapsed 0.
                        if (app.btl_chr_rotate_req[i, 3] == 0) {
                            app.btl_chr_rotate_reqf[i, 1] = app.kp_qua;
                        }
                    }
                    else {
                        if (idx < app.btl_ply_max) {
                            chr_idx = app.scr_hensu[1211 + app.btl_chr_area[idx]];
                        }
                        else {
                            chr_idx = 8 + idx - app.btl_ply_max;
                        }
                        if (app.btl_chr_rotate_req[i, 3] == 0) {
                            if (GSYS.cobj_data_obj[chr_idx] != null) {
                                app.btl_chr_rotate_reqf[i, 1] = GSYS.cobj_data_obj[chr_idx].transform.rotation;
                            }
                        }
                    }
                    // Same ease-out sum as the position tween; Quaternion.Lerp clamps the
                    // overshoot past 1.
                    acl = 1.0f / app.btl_chr_rotate_req[i, 1];
                    
                    rate = 0f;
                    for (j = 0; j < app.btl_chr_rotate_req[i, 3]; j++) {
                        rate = rate + (acl*1.5f - (acl*j/app.btl_chr_rotate_req[i, 1]));
                    }
                    
                    lerp_vec = Quaternion.Lerp (app.btl_chr_rotate_reqf[i, 1], app.btl_chr_rotate_reqf[i, 0], rate);
                    if (app.btl_chr_rotate_req[i, 3] >= app.btl_chr_rotate_req[i, 1]) {
                        lerp_vec = app.btl_chr_rotate_reqf[i, 0];
                        
                        app.btl_chr_rotate_req[i, 0] = -1;
                        app.btl_chr_rotate_req[i, 1] = -1;
                        app.btl_chr_rotate_req[i, 2] = -1;
                        app.btl_chr_rotate_req[i, 3] = -1;
                        app.btl_chr_rotate_reqf[i, 0] = Quaternion.identity;
                        app.btl_chr_rotate_reqf[i, 1] = Quaternion.identity;
                    }
                    else {
                        app.btl_chr_rotate_req[i, 3] += (short)(1 * ply_speed);
                        if (app.btl_chr_rotate_req[i, 3] >= app.btl_chr_rotate_req[i, 1]) {
                            app.btl_chr_rotate_req[i, 3] = app.btl_chr_rotate_req[i, 1];
                        }
                    }
                    if (idx == 22) { // カメラ
                        // The camera result goes to _rot rather than to a model.
                        this._rot = lerp_vec;
                    }
                    else {
                        if (GSYS.cobj_data_obj[chr_idx] != null) {
                            GSYS.cobj_data_obj[chr_idx].transform.rotation = lerp_vec;
                        }
                    }
                }
                else {
                    app.btl_chr_rotate_req[i, 2] -= (short)(1 * ply_speed);
                }
            }
        }
    }

    // キャラスケール変更
    void btl_chr_scale_req_set(gameSystem.GameLib app, int idx, int scale, int time, int wait)
    {
        for (var i = 0; i < 30; i++)
        {
            // Columns: 0 index, 1 duration, 2 wait, 3 elapsed, 4 target x scale in hundredths (150
            // for 1.5), 5 current x scale times 100. Column 5 is captured here, at queue time, and
            // is negative when the stored x is negative.
            if (app.btl_chr_scale_req[i, 0] == -1) {
                app.btl_chr_scale_req[i, 0] = (short)idx;
                app.btl_chr_scale_req[i, 1] = (short)time;
                app.btl_chr_scale_req[i, 2] = (short)wait;
                app.btl_chr_scale_req[i, 3] = 0;
                app.btl_chr_scale_req[i, 4] = (short)scale;
                app.btl_chr_scale_req[i, 5] = (short)(app.btl_chr_scale[idx, 0]*100);
                app.chr_move_flg = true;
                break;
            }
        }
    }
    
    // キャラスケール変更処理
    void btl_chr_scale_req_chk(gameSystem.GameLib app)
    {
        int i;
        int idx;
        int chr_idx = 0;
        float rate;
        float ret;
        
        for (i = 0; i < 30; i++)
        {
            if (app.btl_chr_scale_req[i, 0] != -1) {
                app.chr_move_flg = true;
                if (app.btl_chr_scale_req[i, 2] <= 0) {
                    idx = (app.btl_chr_scale_req[i, 0]);
                    
                    if (idx < app.btl_ply_max) {
                        chr_idx = app.scr_hensu[1211 + app.btl_chr_area[idx]];
                    }
                    else {
                        chr_idx = 8 + idx - app.btl_ply_max;
                    }
                    
                    // Linear step in scale units: (target - start) / duration / 100. Start 100,
                    // target 150 and duration 10 give 0.05, so elapsed 4 draws 0.2 on top of
                    // btl_chr_scale, which is not updated until the end.
                    ret = (float)(app.btl_chr_scale_req[i, 4] - app.btl_chr_scale_req[i, 5]) / (float)app.btl_chr_scale_req[i, 1] / 100f;
                    rate = ret * app.btl_chr_scale_req[i, 3];
                    
                    if (app.btl_chr_scale_req[i, 3] >= app.btl_chr_scale_req[i, 1]) {
                        // At the end, rate becomes exactly what brings the stored x to target /
                        // 100. Y gets the same change, reversed in sign when the start was
                        // negative, so y follows the size of x rather than its sign.
                        rate = (app.btl_chr_scale_req[i, 4] / 100f) - app.btl_chr_scale[idx, 0];
                        app.btl_chr_scale[idx, 0] = app.btl_chr_scale[idx, 0] + rate;
                        if (app.btl_chr_scale_req[i, 5] < 0) {
                            app.btl_chr_scale[idx, 1] = app.btl_chr_scale[idx, 1] + (rate * -1f);
                        }
                        else {
                            app.btl_chr_scale[idx, 1] = app.btl_chr_scale[idx, 1] + (rate);
                        }
                        // Zeroed so that the draw below uses the newly stored values as they are.
                        rate = 0;
                        
                        app.btl_chr_scale_req[i, 0] = -1;
                        app.btl_chr_scale_req[i, 1] = -1;
                        app.btl_chr_scale_req[i, 2] = -1;
                        app.btl_chr_scale_req[i, 3] = -1;
                        app.btl_chr_scale_req[i, 4] = 0;
                        app.btl_chr_scale_req[i, 5] = 0;
                    }
                    else {
                        app.btl_chr_scale_req[i, 3] += (short)(1 * ply_speed);
                        if (app.btl_chr_scale_req[i, 3] >= app.btl_chr_scale_req[i, 1]) {
                            app.btl_chr_scale_req[i, 3] = app.btl_chr_scale_req[i, 1];
                        }
                    }
                    // Drawn on every active call with the same sign rule for y; z stays at the
                    // stored value.
                    if (app.btl_chr_scale_req[i, 5] < 0) {
                        M_postScale (chr_idx, app.btl_chr_scale[idx, 0] + rate, app.btl_chr_scale[idx, 1] + (rate * -1f), app.btl_chr_scale[idx, 2]);
                    }
                    else {
                        M_postScale (chr_idx, app.btl_chr_scale[idx, 0] + rate, app.btl_chr_scale[idx, 1] + (rate), app.btl_chr_scale[idx, 2]);
                    }
                }
                else {
                    app.btl_chr_scale_req[i, 2] -= (short)(1 * ply_speed);
                }
            }
        }
    }

    // キャラスケール変更2
    void btl_chr_scale_req_set2(gameSystem.GameLib app, int idx, float scale_x, float scale_y, float scale_z, int time, int wait)
    {
        for (var i = 0; i < 30; i++)
        {
            if (app.btl_chr_scale_req2[i, 0] == -1) {
                app.btl_chr_scale_req2[i, 0] = (short)idx;
                app.btl_chr_scale_req2[i, 1] = (short)time;
                app.btl_chr_scale_req2[i, 2] = (short)wait;
                app.btl_chr_scale_req2[i, 3] = 0;
                // The target goes in btl_chr_scale_req2f[i, 0]. The start in [i, 1] is the stored
                // scale at queue time, with x negated when btl_vector_flg_chk returns non-zero.
                app.btl_chr_scale_req2f[i, 0] = new Vector3 ( scale_x, scale_y, scale_z );
                
                if (btl_vector_flg_chk (app, idx) == 0) {
                    app.btl_chr_scale_req2f[i, 1] = new Vector3 ( app.btl_chr_scale[idx,0], app.btl_chr_scale[idx,1], app.btl_chr_scale[idx,2] );
                }
                else {
                    app.btl_chr_scale_req2f[i, 1] = new Vector3 ( app.btl_chr_scale[idx,0]*-1, app.btl_chr_scale[idx,1], app.btl_chr_scale[idx,2] );
                }
                
                app.chr_move_flg = true;
                break;
            }
        }
    }
    
    // キャラスケール変更処理2
    void btl_chr_scale_req_chk2(gameSystem.GameLib app)
    {
        int i;
        int j, idx;
        int chr_idx = 0;
        float acl;
        float rate;
        Vector3 lerp_vec2;
        
        for (i = 0; i < 30; i++)
        {
            if (app.btl_chr_scale_req2[i, 0] != -1) {
                app.chr_move_flg = true;
                if (app.btl_chr_scale_req2[i, 2] <= 0) {
                    idx = (app.btl_chr_scale_req2[i, 0]);
                    
                    if (idx < app.btl_ply_max) {
                        chr_idx = app.scr_hensu[1211 + app.btl_chr_area[idx]];
                    }
                    else {
                        chr_idx = 8 + idx - app.btl_ply_max;
                    }
                    
                    // Same ease-out sum as the position tween; Vector3.Lerp clamps the final 1 +
                    // 1/(2T) to 1, so the last call draws the target x and y.
                    acl = 1.0f / app.btl_chr_scale_req2[i, 1];
                    
                    rate = 0f;
                    for (j = 0; j < app.btl_chr_scale_req2[i, 3]; j++) {
                        rate = rate + (acl*1.5f - (acl*j/app.btl_chr_scale_req2[i, 1]));
                    }
                    
                    lerp_vec2 = Vector3.Lerp (app.btl_chr_scale_req2f[i, 1], app.btl_chr_scale_req2f[i, 0], rate);
                    if (app.btl_chr_scale_req2[i, 3] >= app.btl_chr_scale_req2[i, 1]) {
                        // Only x (passed through absf) and y are stored. Drawing uses the stored
                        // z, so the requested z never takes effect.
                        app.btl_chr_scale[idx, 0] = absf(app.btl_chr_scale_req2f[i, 0].x);
                        app.btl_chr_scale[idx, 1] = app.btl_chr_scale_req2f[i, 0].y;
                        rate = 0f;
                        
                        app.btl_chr_scale_req2[i, 0] = -1;
                        app.btl_chr_scale_req2[i, 1] = -1;
                        app.btl_chr_scale_req2[i, 2] = -1;
                        app.btl_chr_scale_req2[i, 3] = -1;
                        app.btl_chr_scale_req2f[i, 0] = Vector3.zero;
                        app.btl_chr_scale_req2f[i, 1] = Vector3.zero;
                    }
                    else {
                        app.btl_chr_scale_req2[i, 3] += (short)(1 * ply_speed);
                        if (app.btl_chr_scale_req2[i, 3] >= app.btl_chr_scale_req2[i, 1]) {
                            app.btl_chr_scale_req2[i, 3] = app.btl_chr_scale_req2[i, 1];
                        }
                    }
                    M_postScale (chr_idx, lerp_vec2.x, lerp_vec2.y, app.btl_chr_scale[idx, 2]);
                }
                else {
                    app.btl_chr_scale_req2[i, 2] -= (short)(1 * ply_speed);
                }
            }
        }
    }

    // エネミー判定ポジション指定値取得
    float emy_pos_get(gameSystem.GameLib app, int emy_idx, int area, int pos)
    {
        // Enemy indices count from btl_ply_max, so the enemy's row in monster_dat_tbl is emy_idx -
        // btl_ply_max, and its column 1 is passed on as the size.
        return (emy_pos_get_sub (app, emy_idx, area, pos, app.monster_dat_tbl[emy_idx- app.btl_ply_max][1]));
    }
    
    // エネミー判定ポジション指定値取得
    float emy_pos_get_sub(gameSystem.GameLib app, int emy_idx, int area, int pos, int size)
    {
        // pos picks a column of btl_mon_pos_dat, 0..2 position and 3..5 rotation, starting from
        // the row for the area itself.
        float ret = btl_mon_pos_dat[area, pos];
        
        if (size == 1) {
            if (area < 9) {
                ret = btl_mon_pos_dat[area+9, pos];
            }
        }
        else if (size == 4) {
            if (area < 9) {
                ret = btl_mon_pos_dat[area+18, pos];
            }
        }
        else if (size == 3) {
            if (area < 9) {
                ret = btl_mon_pos_dat[area+27, pos];
            }
        }
        else if (size == 2) {
            if (area < 9) {
                ret = btl_mon_pos_dat[area+36, pos];
            }
        }
        else if (size == 8) {
            if (area < 9) {
                ret = btl_mon_pos_dat[area+45, pos];
            }
        }
        
        // Only the position columns get the per-image offset.
        if (pos < 3) {
            ret = ret + monster_pos_hosei[(int)(app.btl_chr_img_no[emy_idx])][pos];
        }
        return (ret);
    }
    
    // エネミーダメージ
    void dcount_dat_set(gameSystem.GameLib app, int idx, int num, int wait, int mode = 0)
    {
        // A non-zero mode skips the soubi_kouka_chk_sub test. Otherwise the flag and stat counter
        // are set only when that test returns 0, and wait is used only by the dam_draw_req branch.
        if ((mode != 0) || (soubi_kouka_chk_sub (app, idx, 124, 1) == 0)) {
            btl_chr_flg_set (app, idx, 0x4000000);
            stat_counter_set (app, idx, 16, num, num);
        }
        else {
            dam_draw_req (app, idx, 0, 0, 28, wait);
        }
    }
    
    void btl_chr_material_load()
    {
    }

    /// <summary>
    /// Moves each model 60 below its battle position on y. Players with non-zero alpha go to
    /// btl_chr_pos_dat plus btl_chr_pos * -0.6 on x; enemies go to their table position plus
    /// btl_chr_pos_ofsz on z.
    /// </summary>
    void btl_end_fbx_mov(gameSystem.GameLib app)
    {
        int i = 0;
        // プレイヤー
        for (i = 0; i < app.btl_ply_max; i ++) {
            // Players with alpha 0 are skipped here and in the reset, so they keep whatever
            // position they had.
            if (app.btl_chr_alpha[i] != 0) {
                M_postTranslate2 (app.scr_hensu[1211 + app.btl_chr_area[i]], app.btl_chr_pos_dat[i,0] + (app.btl_chr_pos[i] * -0.6f), app.btl_chr_pos_dat[i,1]-60f, app.btl_chr_pos_dat[i,2]);
            }
        }
        // The reset below moves enemies whatever btl_short_cut_num is.
        if (app.btl_short_cut_num < 16) { // スキップ時はエネミーを移動させない
            // エネミー
            for (i = app.btl_ply_max; i < app.btl_chr_max; i ++) {
                // Area minus 6 turns areas 6..14 into rows 0..8 of a size group in
                // emy_pos_get_sub. Object index 8 + i - btl_ply_max matches the enemy mapping used
                // by the tween methods.
                M_postTranslate2 (8 + i - app.btl_ply_max, emy_pos_get (app, i, app.btl_chr_area[i]-6, 0), emy_pos_get (app, i, app.btl_chr_area[i]-6, 1)-60f, emy_pos_get (app, i, app.btl_chr_area[i]-6, 2) + app.btl_chr_pos_ofsz[i]);
            }
        }
    }
    
    /// <summary>
    /// Puts models back with the same formulas as btl_end_fbx_mov but without the -60 on y, so
    /// calling it after that method undoes the drop.
    /// </summary>
    void btl_end_fbx_mov_reset(gameSystem.GameLib app)
    {
        int i = 0;
        // プレイヤー
        for (i = 0; i < app.btl_ply_max; i ++) {
            if (app.btl_chr_alpha[i] != 0) {
                M_postTranslate2 (app.scr_hensu[1211 + app.btl_chr_area[i]], app.btl_chr_pos_dat[i,0] + (app.btl_chr_pos[i] * -0.6f), app.btl_chr_pos_dat[i,1], app.btl_chr_pos_dat[i,2]);
            }
        }
        // エネミー
        for (i = app.btl_ply_max; i < app.btl_chr_max; i ++) {
            M_postTranslate2 (8 + i - app.btl_ply_max, emy_pos_get (app, i, app.btl_chr_area[i]-6, 0), emy_pos_get (app, i, app.btl_chr_area[i]-6, 1), emy_pos_get (app, i, app.btl_chr_area[i]-6, 2) + app.btl_chr_pos_ofsz[i]);
        }
    }

    void btl_3d_map_read(int field_num, int mode)
    {
    }
}
