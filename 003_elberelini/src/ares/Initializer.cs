using System;
using System.IO;
using System.Windows.Forms;
using Teigha.ApplicationServices;
using Application = Teigha.ApplicationServices.Application;

namespace elberel.ini.ares
{
    /// <summary>
    /// The ARES twin of the AutoCAD loader: 001's ELBEREL_UPDATE / ELBEREL_FORCE_UPDATE call it by name. It refreshes
    /// the ARES installation (HKCU ELBEREL_PATH_ARES) from the file server and swaps the menus with deferred
    /// _menuunload/_menuload, as ELBEREL_PROFILES does.
    /// </summary>
    public sealed class Initializer : ICadHost
    {
        private static readonly string Sep = Path.DirectorySeparatorChar.ToString();
        private static readonly string[] CapMenuGroups = { "ELBEREL", "ELBEREL-BR", "ELBEREL-UK", "ELBEREL-AERO", "ELBEREL-LA" };
        private string _path;
        private string _menuFile;   // the menu file active when the menus were unloaded

        /// <summary>Diagnostics appended to %TEMP%/elberel.ini.ares.log.</summary>
        internal static void Log(string msg)
        {
            try { File.AppendAllText(Path.Combine(Path.GetTempPath(), "elberel.ini.ares.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "  " + msg + "\r\n"); } catch { }
        }

        /// <summary>ELBEREL_UPDATE: fetch the files that changed.</summary>
        public static void CheckUpdateInteractive() => RunInteractive(false);

        /// <summary>ELBEREL_FORCE_UPDATE: rewrite every file and reload the menus.</summary>
        public static void ForceUpdateInteractive() => RunInteractive(true);

        private static void RunInteractive(bool force)
        {
            Updater.Log = Log;
            ApiClient.Log = Log;
            Log("ELBEREL_UPDATE start (force=" + force + ")");
            string path = Updater.GetCadPath("ELBEREL_PATH_ARES");
            if (string.IsNullOrEmpty(path)) { MessageBox.Show("It wasn't possible to determine ElbeRel initial folder. Have you run the first (.bat) file?", "ElbeRel"); return; }
            if (!path.EndsWith(Sep)) path += Sep;
            var info = new CadInfo { Cad = "ares", Ext = "", App = "ARES" };
            Updater.Update(path, info, new Initializer { _path = path }, force, force, !force, false);
        }

        public string GetLoginName()
        {
            try { return Application.GetSystemVariable("LOGINNAME") as string ?? ""; } catch { return ""; }
        }

        /// <summary>Queues the unload of every ElbeRel menu group, remembering the active menu file first.</summary>
        public void UnloadCapMenugroups()
        {
            _menuFile = ActiveMenuFile();
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            foreach (var mg in CapMenuGroups)
                doc.SendStringToExecute("(if (menugroup \"" + mg + "\") (command \"_menuunload\" \"" + mg + "\"))(princ)\n", true, false, true);
            Log("menu groups unloaded; active menu file " + _menuFile);
        }

        /// <summary>Queues the load of the active menu file.</summary>
        public void ReloadCapMenugroup()
        {
            string file = _menuFile ?? ActiveMenuFile();
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null || !File.Exists(file)) { Log("menu reload SKIPPED: no menu file " + file); return; }
            doc.SendStringToExecute("(command \"_menuload\" \"" + file.Replace('\\', '/') + "\")(princ)\n", true, false, true);
            Log("menu reload queued: " + file);
        }

        /// <summary>The menu file ELBEREL_PROFILES last activated (elberel.menu.state), else the generic elberel-en.xml.</summary>
        private string ActiveMenuFile()
        {
            string name = "";
            try { if (File.Exists(_path + "elberel.menu.state")) name = File.ReadAllText(_path + "elberel.menu.state").Trim(); } catch { }
            return _path + (name.Length > 0 ? name : "elberel-en.xml");
        }
    }
}
