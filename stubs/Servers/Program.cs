// Stand-in for the outside web servers the plug-in calls (no machine here has internet): one HTTP program
// bound to 127.0.0.1. Each server is one handler under its own path prefix; point the plug-in's settings at
// http://127.0.0.1:PORT/<prefix>. Usage: mono stub-servers.exe [--port N]   (default 8790; runs until killed)
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;

namespace Stubs.Servers
{
    public static class Program
    {
        /// <summary>Path prefix -> handler returning (status, body) for the request.</summary>
        private static readonly Dictionary<string, Func<HttpListenerRequest, string, (int, string)>> Handlers =
            new Dictionary<string, Func<HttpListenerRequest, string, (int, string)>>
            {
                ["/license/"] = LicenseServer.Handle,
            };

        public static int Main(string[] args)
        {
            int port = 8790;
            int i = Array.IndexOf(args, "--port");
            if (i >= 0 && i + 1 < args.Length) port = int.Parse(args[i + 1]);
            using (HttpListener listener = Start(port))
            {
                Console.WriteLine("stub servers on http://127.0.0.1:" + port + "/ (" + string.Join(", ", Handlers.Keys) + ")");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }

        /// <summary>Starts answering on 127.0.0.1:port on a background thread; dispose the listener to stop.</summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(() => Serve(listener)) { IsBackground = true }.Start();
            return listener;
        }

        private static void Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch { return; }
                int status = 404;
                string body = "";
                try
                {
                    string path = ctx.Request.Url.AbsolutePath;
                    foreach (var h in Handlers)
                        if (path.StartsWith(h.Key, StringComparison.OrdinalIgnoreCase))
                        {
                            (status, body) = h.Value(ctx.Request, path.Substring(h.Key.Length));
                            break;
                        }
                }
                catch (Exception ex) { status = 500; body = ex.Message; }
                try
                {
                    byte[] bytes = Encoding.UTF8.GetBytes(body);
                    ctx.Response.StatusCode = status;
                    ctx.Response.ContentType = body.StartsWith("{") ? "application/json" : "text/plain";
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                catch { }
            }
        }
    }
}
