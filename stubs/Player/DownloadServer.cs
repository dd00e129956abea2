// Stand-in for the game's download server: packs each folder data/NN/ into dataNN.<ext> (a zip
// archive) with its MD5 file dataNN_hs.bin, and serves them and data/ver.txt over HTTP on 127.0.0.1.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;

namespace Player
{
    public class DownloadServer
    {
        readonly string dataDir;
        readonly HttpListener listener = new HttpListener();
        public readonly string Url;

        public DownloadServer(string dataDir)
        {
            this.dataDir = dataDir;
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            listener.Prefixes.Add(Url);
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch (Exception) { return; }
                byte[] body = Find(Path.GetFileName(ctx.Request.Url.AbsolutePath));
                if (body == null)
                {
                    ctx.Response.StatusCode = 404;
                    body = new byte[0];
                }
                ctx.Response.ContentLength64 = body.Length;
                try { ctx.Response.OutputStream.Write(body, 0, body.Length); ctx.Response.Close(); }
                catch (Exception) { }
            }
        }

        // dataNN.<ext>: data/NN packed; dataNN_hs.bin: its MD5; anything else: the file in data/.
        byte[] Find(string name)
        {
            Match m = Regex.Match(name, @"^data(\d\d)(_hs\.bin|\.\w+)$");
            if (m.Success && Directory.Exists(Path.Combine(dataDir, m.Groups[1].Value)))
            {
                byte[] pack = Pack(Path.Combine(dataDir, m.Groups[1].Value));
                return m.Groups[2].Value == "_hs.bin" ? MD5.HashData(pack) : pack;
            }
            string file = Path.Combine(dataDir, name);
            return name.Length > 0 && File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        // The same folder always packs to the same bytes: entries in name order with a fixed date.
        public static byte[] Pack(string dir)
        {
            MemoryStream ms = new MemoryStream();
            using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
            {
                string[] files = Directory.GetFiles(dir, "*", SearchOption.AllDirectories);
                Array.Sort(files, StringComparer.Ordinal);
                foreach (string f in files)
                {
                    ZipArchiveEntry e = zip.CreateEntry(Path.GetRelativePath(dir, f).Replace('\\', '/'));
                    e.LastWriteTime = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
                    using (Stream s = e.Open()) s.Write(File.ReadAllBytes(f));
                }
            }
            return ms.ToArray();
        }

        public void Stop()
        {
            try { listener.Stop(); listener.Close(); } catch (Exception) { }
        }
    }
}
