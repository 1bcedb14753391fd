// Stand-in for the road-set (DC) catalogue API (setting "dc.apiUrl", default https://catalogapi.example/), under the
// /catalog/ prefix. It serves the definitions under <Root>/<folder>/<file> (default: dc/ beside the program):
//   GET dc?                      the folder names, a JSON array
//   GET dc?folder=F              the file names in F, a JSON array
//   GET dc?folder=F&file=N       the text of F/N
using System;
using System.IO;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

namespace Stubs.Servers
{
    public static class DcCatalogServer
    {
        /// <summary>The served folder of definitions.</summary>
        public static string Root { get; set; } = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "dc");

        public static (int, string) Handle(HttpListenerRequest request, string service)
        {
            if (service.Trim('/') != "dc") return (404, "unknown service " + service);
            string folder = request.QueryString["folder"] ?? "", file = request.QueryString["file"] ?? "";
            string dir = folder == "" ? Root : FileServer.Inside(Root, folder);
            if (dir == null || !Directory.Exists(dir)) return (404, "no such folder");
            if (file != "")
            {
                string path = FileServer.Inside(dir, file);
                return path == null || !File.Exists(path) ? (404, "no such file") : (200, File.ReadAllText(path));
            }
            var names = folder == "" ? Directory.GetDirectories(Root) : Directory.GetFiles(dir);
            return (200, JsonConvert.SerializeObject(names.Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal)));
        }
    }
}
