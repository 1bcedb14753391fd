using System;
using System.Collections.Generic;
using System.IO;
using System.Net;

namespace elberel.ini
{
    /// <summary>The file server's client: lists an installation's files and downloads one. The server's address is
    /// the FileServerUrl setting in the installation's elberel.config (default: the product's server).</summary>
    public static class ApiClient
    {
        public const string DefaultServerUrl = "https://updates.example/";
        private const int TimeoutMs = 120000;

        public static Action<string> Log { get; set; } = s => { };

        /// <summary>The server's base address, ending in "/".</summary>
        public static string ServerUrl(string installPath)
        {
            string config = "";
            try { string f = installPath + "elberel.config"; if (File.Exists(f)) config = File.ReadAllText(f); } catch { }
            string url = acad.Initializer.ExtractJsonString(config, "FileServerUrl");
            if (url.Length == 0) url = DefaultServerUrl;
            return url.EndsWith("/") ? url : url + "/";
        }

        /// <summary>The relative paths ("/"-separated) of the files of one installation kind.</summary>
        public static List<string> ListFiles(string installPath, string cad, string user)
        {
            string url = ServerUrl(installPath) + "packagefiles?cad=" + Uri.EscapeDataString(cad) + "&user=" + Uri.EscapeDataString(user ?? "");
            Log("list: " + url);
            var files = new List<string>();
            foreach (var line in System.Text.Encoding.UTF8.GetString(Get(url)).Split('\n'))
                if (line.Trim().Length > 0) files.Add(line.Trim());
            return files;
        }

        /// <summary>The content of one file of the installation.</summary>
        public static byte[] Download(string installPath, string file, string cad)
        {
            return Get(ServerUrl(installPath) + "checkupdate2?file=" + Uri.EscapeDataString(file) + "&cad=" + Uri.EscapeDataString(cad));
        }

        private static byte[] Get(string url)
        {
            var req = (HttpWebRequest)WebRequest.Create(url);
            req.Timeout = TimeoutMs;
            req.ReadWriteTimeout = TimeoutMs;
            using (var resp = req.GetResponse())
            using (var s = resp.GetResponseStream())
            using (var ms = new MemoryStream())
            {
                s.CopyTo(ms);
                return ms.ToArray();
            }
        }
    }
}
