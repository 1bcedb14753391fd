// Stand-in for the product's file/update server: serves the files under <files>/<cad>/.
//   GET /checkupdate2?file=F&cad=C   the file C/F (F may hold "/" subfolders)
//   GET /packagefiles?cad=C          the files of C, one relative path a line
//   GET /packagesizes?cad=C          {"files":[{"fileName":..,"fileSize":..}]}
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Servers
{
    public static class FileServer
    {
        /// <summary>Answers the request when its path is one of the file server's; false otherwise.</summary>
        public static bool Handle(HttpListenerContext ctx, string filesRoot)
        {
            string route = ctx.Request.Url.AbsolutePath.Trim('/').ToLowerInvariant();
            if (route != "checkupdate2" && route != "packagefiles" && route != "packagesizes") return false;
            string folder = Inside(filesRoot, ctx.Request.QueryString["cad"] ?? "");
            if (folder == null || !Directory.Exists(folder)) { StandInServer.Reply(ctx, 404, "text/plain", "unknown cad"); return true; }

            if (route == "checkupdate2")
            {
                string file = Inside(folder, ctx.Request.QueryString["file"] ?? "");
                if (file == null || !File.Exists(file)) StandInServer.Reply(ctx, 404, "text/plain", "no such file");
                else StandInServer.Reply(ctx, 200, "application/octet-stream", File.ReadAllBytes(file));
                return true;
            }

            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToList();
            string Rel(string f) => f.Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
            if (route == "packagefiles")
                StandInServer.Reply(ctx, 200, "text/plain", string.Join("\n", files.Select(Rel)));
            else
            {
                var sb = new StringBuilder("{\"files\":[");
                sb.Append(string.Join(",", files.Select(f => "{\"fileName\":\"" + Rel(f).Replace("\\", "\\\\").Replace("\"", "\\\"")
                                                              + "\",\"fileSize\":" + new FileInfo(f).Length + "}")));
                StandInServer.Reply(ctx, 200, "application/json", sb.Append("]}").ToString());
            }
            return true;
        }

        /// <summary>The full path of a relative name inside root; null when it would leave root.</summary>
        private static string Inside(string root, string relative)
        {
            if (relative.Length == 0) return null;
            string full = Path.GetFullPath(Path.Combine(root, relative.Replace('\\', '/').TrimStart('/')));
            string r = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return full.StartsWith(r, StringComparison.Ordinal) ? full.TrimEnd(Path.DirectorySeparatorChar) : null;
        }
    }
}
