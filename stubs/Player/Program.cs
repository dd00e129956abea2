// Stand-in for the Unity player: runs the game from an input script, one command a line
// (wait N, tap X Y, drag X1 Y1 X2 Y2 N, key NAME, hold NAME N, type TEXT, screen, quit).
// Without a script it runs until the game quits.
using System;
using System.IO;
using UnityEngine;

namespace Player
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string script = null;
            string root = Directory.GetCurrentDirectory();
            string save = Environment.GetEnvironmentVariable("GS_SAVE") ?? Path.Combine(root, "save");
            string server = Environment.GetEnvironmentVariable("GS_SERVER");
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--save": save = args[++i]; break;
                    case "--server": server = args[++i]; break;
                    case "--root": root = args[++i]; break;
                    default: script = args[i]; break;
                }
            }
            Host host = new Host(root, save, server);
            try
            {
                if (script != null)
                {
                    foreach (string raw in File.ReadAllLines(script))
                    {
                        if (host.Quit) break;
                        if (!Run(host, raw.Trim())) break;
                    }
                }
                else
                {
                    while (!host.Quit) host.Frame();
                }
                if (host.Quit) Console.WriteLine("== the game quit ==");
            }
            finally
            {
                host.Stop();
            }
            return 0;
        }

        // Runs one script line; false on quit.
        public static bool Run(Host host, string line)
        {
            if (line.Length == 0 || line.StartsWith("#")) return true;
            string[] a = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string[] n = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            switch (a[0])
            {
                case "wait": host.Frames(int.Parse(n[1])); break;
                case "tap": host.Tap(float.Parse(n[1]), float.Parse(n[2])); break;
                case "drag": host.Drag(float.Parse(n[1]), float.Parse(n[2]), float.Parse(n[3]), float.Parse(n[4]), int.Parse(n[5])); break;
                case "key": host.Key((KeyCode)Enum.Parse(typeof(KeyCode), n[1], true)); break;
                case "hold": host.Key((KeyCode)Enum.Parse(typeof(KeyCode), n[1], true), int.Parse(n[2])); break;
                case "type": host.Type(a.Length > 1 ? a[1] : ""); host.Frame(); break;
                case "screen": Console.Write(host.ScreenText()); break;
                case "quit": return false;
                default: Console.Error.WriteLine("unknown command: " + line); break;
            }
            return true;
        }
    }
}
