// Stand-in CAD host (not the real CAD): the cad-console entry point.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace CadHost
{
    /// <summary>
    /// cad-console [--script FILE] [--selftest] PLUGIN.dll ...: loads the plug-ins and runs the commands typed on
    /// standard input (or read from FILE), one a line; --selftest runs every static Run(out bool) self-test instead.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            string script = null;
            bool selftest = false;
            var plugins = new List<string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--script" && i + 1 < args.Length) script = args[++i];
                else if (args[i] == "--selftest") selftest = true;
                else plugins.Add(args[i]);
            }
            if (plugins.Count == 0)
            {
                Console.Error.WriteLine("usage: cad-console [--script FILE] [--selftest] PLUGIN.dll ...");
                return 2;
            }

            bool echo = script != null || Console.IsInputRedirected;
            var session = new CadSession(Console.Out, echo);
            foreach (var p in plugins)
            {
                try { session.Load(Path.GetFullPath(p)); }
                catch (Exception e) when (e is IOException || e is BadImageFormatException)
                {
                    Console.Error.WriteLine("cannot load " + p + ": " + e.Message);
                    return 2;
                }
            }
            if (selftest) return session.RunSelfTests() == 0 ? 0 : 1;

            if (script != null)
            {
                foreach (var line in File.ReadAllLines(script)) session.Feed(line);
                session.EndInput();
            }
            else
            {
                var reader = new Thread(() =>
                {
                    string line;
                    while ((line = Console.In.ReadLine()) != null) session.Feed(line);
                    session.EndInput();
                }) { IsBackground = true };
                reader.Start();
            }
            session.Run();
            return 0;
        }
    }
}
