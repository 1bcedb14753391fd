// Stand-in for the outside web servers the plug-in calls (no machine here has internet): one HTTP program
// bound to 127.0.0.1. Each server is one handler under its own path prefix; point the plug-in's settings at
// http://127.0.0.1:PORT/<prefix>. Usage: mono stub-servers.exe [--port N] [--files DIR] [--dc DIR] [--styles DIR]
// (default 8790, the files and dc folders beside the program, styleapi-data in the working folder; runs until killed)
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
                ["/catalog/"] = DcCatalogServer.Handle,
                ["/overpass/"] = GisServers.Overpass,
                ["/arcgis/"] = GisServers.ArcGis,
                ["/bngb/"] = GisServers.Bngb,
            };

        /// <summary>Path prefix -> handler returning (status, bytes): servers that send files.</summary>
        private static readonly Dictionary<string, Func<HttpListenerRequest, string, (int, byte[])>> FileHandlers =
            new Dictionary<string, Func<HttpListenerRequest, string, (int, byte[])>>
            {
                ["/files/"] = FileServer.Handle,
                ["/styleapi/"] = StyleApiServer.Handle,
            };

        public static int Main(string[] args)
        {
            int port = 8790;
            int i = Array.IndexOf(args, "--port");
            if (i >= 0 && i + 1 < args.Length) port = int.Parse(args[i + 1]);
            i = Array.IndexOf(args, "--files");
            if (i >= 0 && i + 1 < args.Length) FileServer.Root = System.IO.Path.GetFullPath(args[i + 1]);
            i = Array.IndexOf(args, "--dc");
            if (i >= 0 && i + 1 < args.Length) DcCatalogServer.Root = System.IO.Path.GetFullPath(args[i + 1]);
            i = Array.IndexOf(args, "--styles");
            if (i >= 0 && i + 1 < args.Length) StyleApiServer.Root = System.IO.Path.GetFullPath(args[i + 1]);
            using (HttpListener listener = Start(port))
            {
                Console.WriteLine("stub servers on http://127.0.0.1:" + port + "/ (" + string.Join(", ", Handlers.Keys) + ", /files/ from " + FileServer.Root + ", /styleapi/ in " + StyleApiServer.Root + ")");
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
                byte[] bytes = null;
                try
                {
                    string path = ctx.Request.Url.AbsolutePath;
                    foreach (var h in FileHandlers)
                        if (path.StartsWith(h.Key, StringComparison.OrdinalIgnoreCase))
                            (status, bytes) = h.Value(ctx.Request, path.Substring(h.Key.Length));
                    foreach (var h in Handlers)
                        if (bytes == null && path.StartsWith(h.Key, StringComparison.OrdinalIgnoreCase))
                        {
                            (status, body) = h.Value(ctx.Request, path.Substring(h.Key.Length));
                            break;
                        }
                }
                catch (Exception ex) { status = 500; body = ex.Message; }
                try
                {
                    if (bytes == null) ctx.Response.ContentType = body.StartsWith("{") ? "application/json" : "text/plain";
                    bytes = bytes ?? Encoding.UTF8.GetBytes(body);
                    ctx.Response.StatusCode = status;
                    ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    ctx.Response.Close();
                }
                catch { }
            }
        }
    }
}
