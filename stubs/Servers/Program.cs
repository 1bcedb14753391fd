// Stand-in for the product's web services: one small HTTP program bound to 127.0.0.1 that does their work on local data.
// Usage: mono servers.exe [--port N] [--files DIR]   (defaults: 8787, the files folder beside the program)
using System;
using System.IO;
using System.Net;
using System.Threading;

namespace Servers
{
    /// <summary>The listener: each request goes to the first service that takes its path.</summary>
    public sealed class StandInServer : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _files;

        public StandInServer(int port, string filesFolder)
        {
            _files = filesFolder;
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
        }

        public string BaseUrl { get; }

        public void Start()
        {
            _listener.Start();
            new Thread(Loop) { IsBackground = true, Name = "stand-in server" }.Start();
        }

        private void Loop()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = _listener.GetContext(); } catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Serve(ctx));
            }
        }

        private void Serve(HttpListenerContext ctx)
        {
            try
            {
                if (!FileServer.Handle(ctx, _files)) Reply(ctx, 404, "text/plain", "no such service: " + ctx.Request.Url.AbsolutePath);
            }
            catch (Exception ex) { try { Reply(ctx, 500, "text/plain", ex.Message); } catch { } }
        }

        internal static void Reply(HttpListenerContext ctx, int status, string contentType, string text) =>
            Reply(ctx, status, contentType, System.Text.Encoding.UTF8.GetBytes(text));

        internal static void Reply(HttpListenerContext ctx, int status, string contentType, byte[] body)
        {
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = contentType;
            ctx.Response.ContentLength64 = body.Length;
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.OutputStream.Close();
        }

        public void Dispose() { try { _listener.Stop(); _listener.Close(); } catch { } }

        public static int Main(string[] args)
        {
            int port = 8787;
            string files = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port") port = int.Parse(args[++i]);
                else if (args[i] == "--files") files = args[++i];
            }
            using (var server = new StandInServer(port, Path.GetFullPath(files)))
            {
                server.Start();
                Console.WriteLine("stand-in server on " + server.BaseUrl + " serving " + Path.GetFullPath(files) + " (Ctrl-C to stop)");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
