// Stand-in for the style API server (https://styleapi.example), reached through the setting ElbeRel.StyleApiUrl.
// Usage: styleapi.exe [port=8765] [data folder=./styleapi-data]. Styles are files <data>/<scope>/<name>.capstyle
// (scope "elberel", or "user-<user>" for a user's own); any other GET path is served from <data>/files (templates).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace StyleApi
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
            string data = Path.GetFullPath(args.Length > 1 ? args[1] : "styleapi-data");
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Console.WriteLine($"styleapi listening on http://127.0.0.1:{port}/ data={data}");
            while (true)
            {
                var ctx = listener.GetContext();
                try { Handle(ctx, data); }
                catch (Exception ex) { Reply(ctx, 500, ex.Message); }
            }
        }

        private static void Handle(HttpListenerContext ctx, string data)
        {
            var q = ctx.Request.QueryString;
            string path = ctx.Request.Url.AbsolutePath.TrimEnd('/');
            string Scope(string scope) => scope == "user" ? "user-" + Safe(q["user"]) : Safe(scope ?? "elberel");

            if (ctx.Request.HttpMethod == "POST" && path.Equals("/Paradigm/paradigm", StringComparison.OrdinalIgnoreCase))
            {
                // The body is the style's JSON text sent as one JSON string.
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                string json = JsonConvert.DeserializeObject<string>(body);
                string dir = Path.Combine(data, Scope(q["scope"]));
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, Safe(q["name"]) + ".capstyle"), json);
                Reply(ctx, 200, "\"ok\"");
            }
            else if (path.Equals("/Paradigms", StringComparison.OrdinalIgnoreCase))
            {
                string dir = Path.Combine(data, Scope(q["scope"]));
                var names = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.capstyle").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList() : new System.Collections.Generic.List<string>();
                Reply(ctx, 200, JsonConvert.SerializeObject(names));
            }
            else if (path.Equals("/Paradigm", StringComparison.OrdinalIgnoreCase))
            {
                // The owner's own style first, then the shared ones.
                string name = Safe(q["name"]) + ".capstyle";
                var file = new[] { "user-" + Safe(q["owner"]), "elberel" }.Select(s => Path.Combine(data, s, name)).FirstOrDefault(File.Exists);
                if (file == null) Reply(ctx, 404, "not found"); else Reply(ctx, 200, File.ReadAllText(file));
            }
            else
            {
                string file = Path.Combine(data, "files", Uri.UnescapeDataString(path.TrimStart('/')));
                if (path.Contains("..") || !File.Exists(file)) { Reply(ctx, 404, "not found"); return; }
                byte[] bytes = File.ReadAllBytes(file);
                ctx.Response.StatusCode = 200;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                ctx.Response.Close();
            }
        }

        private static string Safe(string s) => string.Concat((s ?? "").Where(c => !Path.GetInvalidFileNameChars().Contains(c))).Replace("..", "_");

        private static void Reply(HttpListenerContext ctx, int status, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            ctx.Response.StatusCode = status;
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }
    }
}
