// Stand-in for the style API server (https://styleapi.example), reached through the setting ElbeRel.StyleApiUrl
// (http://127.0.0.1:PORT/styleapi). Styles are files <Root>/<scope>/<name>.capstyle (scope "elberel", or
// "user-<user>" for a user's own); any other GET path is served from <Root>/files (templates).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace Stubs.Servers
{
    public static class StyleApiServer
    {
        /// <summary>The data folder (default: styleapi-data in the working folder).</summary>
        public static string Root { get; set; } = Path.GetFullPath("styleapi-data");

        public static (int, byte[]) Handle(HttpListenerRequest request, string service)
        {
            var q = request.QueryString;
            string path = service.Trim('/');
            string Scope(string scope) => scope == "user" ? "user-" + Safe(q["user"]) : Safe(scope ?? "elberel");

            if (request.HttpMethod == "POST" && path.Equals("Paradigm/paradigm", StringComparison.OrdinalIgnoreCase))
            {
                // The body is the style's JSON text sent as one JSON string.
                string body = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
                string json = JsonConvert.DeserializeObject<string>(body);
                string dir = Path.Combine(Root, Scope(q["scope"]));
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, Safe(q["name"]) + ".capstyle"), json);
                return (200, Text("\"ok\""));
            }
            if (path.Equals("Paradigms", StringComparison.OrdinalIgnoreCase))
            {
                string dir = Path.Combine(Root, Scope(q["scope"]));
                var names = Directory.Exists(dir) ? Directory.GetFiles(dir, "*.capstyle").Select(Path.GetFileNameWithoutExtension).OrderBy(n => n).ToList() : new System.Collections.Generic.List<string>();
                return (200, Text(JsonConvert.SerializeObject(names)));
            }
            if (path.Equals("Paradigm", StringComparison.OrdinalIgnoreCase))
            {
                // The owner's own style first, then the shared ones.
                string name = Safe(q["name"]) + ".capstyle";
                var file = new[] { "user-" + Safe(q["owner"]), "elberel" }.Select(s => Path.Combine(Root, s, name)).FirstOrDefault(File.Exists);
                return file == null ? (404, Text("not found")) : (200, Text(File.ReadAllText(file)));
            }
            string served = Path.Combine(Root, "files", Uri.UnescapeDataString(path));
            if (path.Contains("..") || !File.Exists(served)) return (404, Text("not found"));
            return (200, File.ReadAllBytes(served));
        }

        private static string Safe(string s) => string.Concat((s ?? "").Where(c => !Path.GetInvalidFileNameChars().Contains(c))).Replace("..", "_");

        private static byte[] Text(string s) => Encoding.UTF8.GetBytes(s);
    }
}
