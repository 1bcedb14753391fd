using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;

namespace elberel.ini
{
    /// <summary>Refreshes an installation folder from the file server: the files whose content changed are written,
    /// files held by the session are staged as &lt;file&gt;_tmp (applied at the next load), menus are swapped around
    /// a menu-file change, and the outcome is logged and shown.</summary>
    public static class Updater
    {
        public static Action<string> Log { get; set; } = s => { };

        /// <summary>The installation folder recorded by the installer: HKCU\Software\ElbeRel\&lt;valueName&gt;,
        /// else HKCU\&lt;valueName&gt;; "" when unset.</summary>
        public static string GetCadPath(string valueName)
        {
            try
            {
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\ElbeRel"))
                {
                    string raw = key == null ? null : key.GetValue(valueName) as string;
                    if (string.IsNullOrEmpty(raw)) raw = Registry.CurrentUser.GetValue(valueName) as string;
                    return (raw ?? "").Trim();
                }
            }
            catch { return ""; }
        }

        /// <param name="force">rewrite every file, changed or not</param>
        /// <param name="reloadMenus">swap the menus even when no menu file changed</param>
        /// <param name="quiet">show the outcome only when something was written, staged or failed</param>
        /// <param name="skipLockedDvbs">leave the files of extension <see cref="CadInfo.Ext"/> alone (held by the session)</param>
        public static void Update(string path, CadInfo info, ICadHost host, bool force, bool reloadMenus, bool quiet, bool skipLockedDvbs)
        {
            string user = host.GetLoginName();
            Log(info.App + " update of [" + info.Cad + "] into " + path + " (force=" + force + ", user=" + user + ")");
            List<string> files;
            try { files = ApiClient.ListFiles(path, info.Cad, user); }
            catch (Exception ex)
            {
                Report("ElbeRel update: the update server could not be reached - " + ex.Message, quiet: false);
                return;
            }

            int same = 0, written = 0, staged = 0, skipped = 0, failed = 0;
            var changed = new List<KeyValuePair<string, byte[]>>();
            foreach (var file in files)
            {
                byte[] data;
                try { data = ApiClient.Download(path, file, info.Cad); }
                catch (Exception ex) { failed++; Log("download FAILED " + file + " - " + ex.Message); continue; }
                string target = Target(path, file);
                if (!force && File.Exists(target) && File.ReadAllBytes(target).SequenceEqual(data)) { same++; continue; }
                changed.Add(new KeyValuePair<string, byte[]>(file, data));
            }

            bool swapMenus = reloadMenus || changed.Any(c => IsMenuFile(c.Key));
            if (swapMenus) host.UnloadCapMenugroups();
            foreach (var c in changed)
            {
                string target = Target(path, c.Key);
                if (skipLockedDvbs && !string.IsNullOrEmpty(info.Ext) && target.EndsWith("." + info.Ext, StringComparison.OrdinalIgnoreCase))
                { skipped++; Log("skipped (held by the session): " + c.Key); continue; }
                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (var fs = new FileStream(target, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))   // not Create: a held file must not be truncated
                    { fs.SetLength(0); fs.Write(c.Value, 0, c.Value.Length); }
                    written++; Log("updated: " + c.Key);
                }
                catch (Exception ex)
                {
                    try { File.WriteAllBytes(target + "_tmp", c.Value); staged++; Log("staged (in use): " + c.Key + "_tmp - " + ex.Message); }
                    catch (Exception ex2) { failed++; Log("write FAILED " + c.Key + " - " + ex2.Message); }
                }
            }
            if (swapMenus) host.ReloadCapMenugroup();

            Report("ElbeRel update: " + written + " updated, " + same + " up to date, " + staged + " staged for the next start, "
                   + skipped + " skipped, " + failed + " failed.", quiet && written + staged + failed == 0);
        }

        private static string Target(string path, string file) => path + file.Replace('/', Path.DirectorySeparatorChar);

        private static bool IsMenuFile(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".cuix" || ext == ".xml";
        }

        private static void Report(string summary, bool quiet)
        {
            Log(summary);
            if (!quiet) MessageBox.Show(summary, "ElbeRel");
        }
    }
}
