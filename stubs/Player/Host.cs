// Stand-in for the Unity player and the game's scene: builds the scene objects the code looks up,
// runs Start and one frame at a time, feeds input and reads the last frame back as text.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace Player
{
    public class Host
    {
        public const float FrameTime = 1f / 30f;
        public gameSystem game;
        public int frame;
        public readonly StringBuilder log = new StringBuilder();
        int urlsShown, openedShown, soundShown;
        DownloadServer server;

        // root: the folder holding Resources/ and data/; save: mem_path; serverUrl: the download
        // server to use (null starts the stand-in server on 127.0.0.1).
        public Host(string root, string save, string serverUrl)
        {
            GameObject.ResetScene();
            Resources.root = root;
            Glb.Binding.mem_path = save;
            // Points a test credited to an earlier run are taken off, unused.
            Glb.Binding.user_priritec_point_add_get();
            if (serverUrl == null)
            {
                server = new DownloadServer(Path.Combine(root, "data"));
                serverUrl = server.Url;
            }
            string baseUrl = serverUrl.TrimEnd('/') + "/";
            // The code's own URL stays in the code; a request goes to this server under the URL's
            // file name (its host and path are replaced).
            WWW.urlRewrite = url =>
            {
                Uri u;
                if (!Uri.TryCreate(url, UriKind.Absolute, out u) || u.Scheme == "file") return url;
                return baseUrl + Path.GetFileName(u.AbsolutePath);
            };

            GameObject cam = new GameObject("Main Camera");
            cam.tag = "MainCamera";
            cam.AddComponent<Camera>();
            game = cam.AddComponent<gameSystem>();
            GameObject cam1 = new GameObject("camera 1");
            cam1.AddComponent<Camera>();
            cam1.AddComponent<UnityStandardAssets.ImageEffects.Twirl>();
            cam1.AddComponent<UnityStandardAssets.ImageEffects.Vortex>();
            cam1.AddComponent<UnityStandardAssets.ImageEffects.VignetteAndChromaticAberration>();
            cam1.AddComponent<UnityStandardAssets.ImageEffects.SepiaTone>();
            cam1.AddComponent<UnityStandardAssets.ImageEffects.Bloom>();
            GameObject particle = new GameObject("Particle2");
            particle.AddComponent<ParticleScript2>();
        }

        public bool Quit { get { return Application.quitRequested; } }

        // One engine frame: Start on the first, then Update and the coroutines; time moves on.
        public void Frame()
        {
            MonoBehaviour.RunFrame();
            WWW.WaitPending(TimeSpan.FromSeconds(10));
            Time.Advance(FrameTime);
            Input.NextFrame();
            frame++;
        }

        public void Frames(int n)
        {
            for (int i = 0; i < n && !Quit; i++) Frame();
        }

        // 960x640 layout coordinates to screen pixels (origin bottom left), as the camera maps them.
        static Vector2 ToScreen(float x, float y)
        {
            return new Vector2(x, Screen.height - y);
        }

        // A finger down this frame and up the next.
        public void Tap(float x, float y)
        {
            Vector2 p = ToScreen(x, y);
            Input.SetTouch(0, p.x, p.y);
            Frame();
            Input.ReleaseTouch(0);
            Frame();
        }

        public void Drag(float x1, float y1, float x2, float y2, int n)
        {
            if (n < 1) n = 1;
            for (int i = 0; i <= n; i++)
            {
                Vector2 p = ToScreen(x1 + (x2 - x1) * i / n, y1 + (y2 - y1) * i / n);
                Input.SetTouch(0, p.x, p.y);
                Frame();
            }
            Input.ReleaseTouch(0);
            Frame();
        }

        public void Key(KeyCode key, int frames = 1)
        {
            Input.SetKey(key, true);
            Frames(Math.Max(1, frames));
            Input.SetKey(key, false);
            Frame();
        }

        public void Type(string text)
        {
            TextInput.Type(text);
        }

        // The last frame as text: lines of glyphs sorted by y then x, images as [texture x,y wxh].
        public string ScreenText()
        {
            var items = new List<(float y, float x, string s)>();
            var glyphs = new List<(float x, float y, float w, char c)>();
            for (int layer = 1; layer < 8; layer++)
            {
                GameObject g = GameObject.Find("mesh " + layer);
                if (g == null) continue;
                Mesh m = g.GetComponent<MeshFilter>().mesh;
                Material[] mats = g.GetComponent<MeshRenderer>().materials;
                Vector3[] v = m.vertices;
                Vector2[] uv = m.uv;
                for (int sm = 0; sm < m.subMeshCount; sm++)
                {
                    Texture tex = sm < mats.Length && mats[sm] != null ? mats[sm].mainTexture : null;
                    if (tex == null) continue;
                    int[] tri = m.GetTriangles(sm);
                    for (int t = 0; t + 5 < tri.Length; t += 6)
                    {
                        int[] q = { tri[t], tri[t + 1], tri[t + 2], tri[t + 5] };
                        float x0 = q.Min(i => v[i].x), x1 = q.Max(i => v[i].x);
                        float y0 = q.Min(i => v[i].y), y1 = q.Max(i => v[i].y);
                        if (tex.name == "Font Texture")
                        {
                            char c = Font.CharFromUv(q.Select(i => uv[i]).ToArray());
                            glyphs.Add((x0, y1, x1 - x0, c));
                        }
                        else
                        {
                            items.Add((y0, x0, string.Format("[{0} {1},{2} {3}x{4}]", TexName(tex), (int)x0, (int)y0, (int)(x1 - x0), (int)(y1 - y0))));
                        }
                    }
                }
            }
            // Outlined and shadowed text draws each glyph again a few pixels off: keep one.
            var kept = new List<(float x, float y, float w, char c)>();
            foreach (var gl in glyphs.OrderBy(g => g.y).ThenBy(g => g.x))
                if (!kept.Any(k => k.c == gl.c && Math.Abs(k.x - gl.x) <= 3 && Math.Abs(k.y - gl.y) <= 3)) kept.Add(gl);
            // Glyphs on one baseline make one line; a gap wider than a glyph becomes a space.
            foreach (var row in kept.GroupBy(gl => (int)Math.Round(gl.y / 4f)))
            {
                var run = row.OrderBy(gl => gl.x).ToList();
                StringBuilder sb = new StringBuilder();
                float startX = run[0].x, endX = run[0].x;
                for (int i = 0; i < run.Count; i++)
                {
                    if (i > 0 && run[i].x - endX > run[i].w)
                    {
                        items.Add((run[0].y, startX, sb.ToString()));
                        sb.Clear();
                        startX = run[i].x;
                    }
                    sb.Append(run[i].c);
                    endX = run[i].x + run[i].w;
                }
                items.Add((run[0].y, startX, sb.ToString()));
            }
            StringBuilder outp = new StringBuilder();
            outp.AppendLine("== screen, frame " + frame + ", phase " + game.gameLibWork.gamPha + " ==");
            foreach (var it in items.OrderBy(i => (int)i.y).ThenBy(i => i.x))
                outp.AppendLine(string.Format("{0,4},{1,4}  {2}", (int)it.x, (int)it.y, it.s));
            foreach (string u in Application.openedUrls.Skip(urlsShown)) outp.AppendLine("opened: " + u);
            urlsShown = Application.openedUrls.Count;
            foreach (string u in Glb.Binding.opened.Skip(openedShown)) outp.AppendLine("plugin: " + u);
            openedShown = Glb.Binding.opened.Count;
            string last = null;
            foreach (string s in Slb.SndDrv.log.Skip(soundShown))
                if (s != last) outp.AppendLine("sound: " + (last = s));
            soundShown = Slb.SndDrv.log.Count;
            return outp.ToString();
        }

        string TexName(Texture tex)
        {
            if (!string.IsNullOrEmpty(tex.name)) return tex.name;
            for (int i = 0; i < game.tex_tbl.Length; i++)
                if (ReferenceEquals(game.tex_tbl[i], tex))
                    return game.keep_read_tex_name[i] != null && game.keep_read_tex_name[i].Trim('\0') != "" ? game.keep_read_tex_name[i] : "tex" + i;
            return "texture";
        }

        public void Stop()
        {
            if (server != null) server.Stop();
        }
    }
}
