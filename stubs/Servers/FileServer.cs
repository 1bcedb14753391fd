// Stand-in for the product's file/update server: serves the files under <Root>/<cad>/ (under the /files/ prefix).
//   GET checkupdate2?file=F&cad=C   the file C/F (F may hold "/" subfolders)
//   GET packagefiles?cad=C          the files of C, one relative path a line
//   GET packagesizes?cad=C          {"files":[{"fileName":..,"fileSize":..}]}
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Stubs.Servers
{
    public static class FileServer
    {
        /// <summary>The served folder (default: files/ beside the program).</summary>
        public static string Root { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "files");

        public static (int, byte[]) Handle(HttpListenerRequest request, string service)
        {
            string route = service.Trim('/').ToLowerInvariant();
            if (route != "checkupdate2" && route != "packagefiles" && route != "packagesizes") return (404, Text("unknown service " + service));
            string folder = Inside(Root, request.QueryString["cad"] ?? "");
            if (folder == null || !Directory.Exists(folder)) return (404, Text("unknown cad"));

            if (route == "checkupdate2")
            {
                string file = Inside(folder, request.QueryString["file"] ?? "");
                return file == null || !File.Exists(file) ? (404, Text("no such file")) : (200, File.ReadAllBytes(file));
            }

            var files = Directory.GetFiles(folder, "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal).ToList();
            string Rel(string f) => f.Substring(folder.Length).TrimStart(Path.DirectorySeparatorChar).Replace(Path.DirectorySeparatorChar, '/');
            if (route == "packagefiles") return (200, Text(string.Join("\n", files.Select(Rel))));
            return (200, Text("{\"files\":[" + string.Join(",", files.Select(f => "{\"fileName\":\"" + Rel(f).Replace("\\", "\\\\").Replace("\"", "\\\"")
                                                                    + "\",\"fileSize\":" + new FileInfo(f).Length + "}")) + "]}"));
        }

        private static byte[] Text(string s) => Encoding.UTF8.GetBytes(s);

        /// <summary>The full path of a relative name inside root; null when it would leave root.</summary>
        internal static string Inside(string root, string relative)
        {
            if (relative.Length == 0) return null;
            string full = Path.GetFullPath(Path.Combine(root, relative.Replace('\\', '/').TrimStart('/')));
            string r = Path.GetFullPath(root).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return full.StartsWith(r, StringComparison.Ordinal) ? full.TrimEnd(Path.DirectorySeparatorChar) : null;
        }
    }
}
