using System;
using ElbeRel.Core;
using ElbeRel.Core.Profiles;
using ElbeRel.Core.Projects;
using ElbeRel.Licensing;
using ElbeRel.Profiles;
using ElbeRel.Server;
using Microsoft.Win32;
using Teigha.Runtime;
using Application = Teigha.ApplicationServices.Application;

namespace ElbeRel.Ares
{
    /// <summary>
    /// ELBEREL_PROFILES: the culture-profile picker.
    ///
    /// Activate: unloads the known menu groups and loads the culture menu file of the chosen
    /// profile through deferred <c>_menuunload</c>/<c>_menuload</c> SendStringToExecute calls.
    /// The load is deferred, so the "activated" status line is optimistic; the File.Exists
    /// check below catches a missing menu file up front.
    ///
    /// Download: fetches the sign and/or DWG library packages of the profile's culture through
    /// <c>CapServerFiles.DownloadPackage</c> and can point the active project at them.
    /// </summary>
    public class AresProfilesCommands
    {
        [CommandMethod("ELBEREL_PROFILES", CommandFlags.Modal | CommandFlags.Session)]
        public void Profiles()
        {
            if (!AresLicense.Allow("ELBEREL_PROFILES")) return;
            try { Body(); }
            catch (System.Exception ex)
            {
                // report the real reason instead of letting the exception escape the command
                try { ElbeRel.Core.Styles.ElbeRelDialog.ShowOk("ELBEREL_PROFILES failed: " + ex.Message, "ElbeRel", ElbeRel.Core.Styles.ElbeRelDialog.DialogType.Error); } catch { }
            }
        }

        private static void Body()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            using (var form = new CapProfilesForm())
            {
                form.ActivateClicked += (s, e) => DoActivate(doc, form);
                form.DownloadClicked += (s, e) => DoDownload(doc, form);
                Application.ShowModalDialog(form);
            }
        }

        // ---------------------------------------------------------------- ElberelPath — HKCU

        // HKCU\Software\ElbeRel\ELBEREL_PATH_ARES, falling back to HKCU\ELBEREL_PATH_ARES;
        // separators become the system's own and a trailing one is guaranteed.
        private static string ElberelPath()
        {
            try
            {
                string raw;
                using (var key = Registry.CurrentUser.OpenSubKey(@"Software\ElbeRel"))
                    raw = key == null ? null : key.GetValue("ELBEREL_PATH_ARES") as string;
                if (string.IsNullOrEmpty(raw))
                    raw = Registry.CurrentUser.GetValue("ELBEREL_PATH_ARES") as string;
                raw = (raw == null ? "" : raw).Trim().Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
                if (raw.Length > 0 && !raw.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString())) raw += System.IO.Path.DirectorySeparatorChar;
                return raw;
            }
            catch { return ""; }
        }

        // -------------------------------------------------------------------------------- Activate

        private static void DoActivate(Teigha.ApplicationServices.Document doc, CapProfilesForm form)
        {
            var profile = form.SelectedProfile;
            if (profile == null) { form.SetStatus("Pick a profile first."); return; }

            string dir = ElberelPath();
            if (dir.Length == 0)
            {
                form.SetStatus("ELBEREL_PATH_ARES is not set — cannot locate the menu files.");
                return;
            }

            string cuixBase = ProfileCuixSwap.CuixBaseName(ProfileCuixSwap.EffectiveMenuGroup(profile)).ToLowerInvariant();
            if (cuixBase == "elberel") cuixBase = "elberel-en";
            string target = dir + cuixBase + ".xml";

            // the culture file the profile needs must be present in the installation
            if (!System.IO.File.Exists(target))
            {
                form.SetStatus("File " + target + " could not be found. Please check your ElbeRel installation.");
                return;
            }

            UserPreferences.Write("subprofile", "");

            // unload the known menu groups first, then load the culture file (deferred)
            foreach (var mg in ProfileCuixSwap.KnownMenuGroups)
                doc.SendStringToExecute(
                    "(if (menugroup \"" + mg + "\") (command \"_menuunload\" \"" + mg + "\"))(princ)\n",
                    true, false, true);
            doc.SendStringToExecute(
                "(command \"_menuload\" \"" + target.Replace('\\', '/') + "\")(princ)\n",
                true, false, true);

            UserPreferences.Write("subprofile", profile.DisplayName);
            UserPreferences.Write("LastUsedProfile", profile.DisplayName);
            LicensingGlobals.RefreshCulture();

            // remember the active menu file
            try { System.IO.File.WriteAllText(dir + "elberel.menu.state", System.IO.Path.GetFileName(target)); } catch { }

            // reset the project's conventional-signs folder to blank (falls back to the active profile's path)
            try
            {
                Project project = new Project(new AresProjectHost());
                project.SetPlacasConvencionais("");
                project.Load();
            }
            catch { }

            form.SetStatus("Profile '" + profile.DisplayName + "' activated — menu swapped.");
        }

        // -------------------------------------------------------------------------------- Download

        private static void DoDownload(Teigha.ApplicationServices.Document doc, CapProfilesForm form)
        {
            var profile = form.SelectedProfile;
            if (profile == null) { form.SetStatus("Pick a profile first."); return; }
            if (!form.DownloadSigns && !form.DownloadDwg)
            {
                form.SetStatus("Tick 2D signs and/or Dwg library.");
                return;
            }

            string baseFolder = form.LibraryFolder;
            if (string.IsNullOrWhiteSpace(baseFolder))
            {
                form.SetStatus("Set a library folder.");
                return;
            }

            string culture = ServerCulture(profile);
            int downloaded = 0, skipped = 0, failed = 0;
            string note = "";

            // Null when no project can be created; Run then leaves the project untouched.
            Project project = null;
            try { project = new Project(new AresProjectHost()); } catch { }

            if (form.DownloadSigns)
                Run("signs", culture, baseFolder, form, project, ref downloaded, ref skipped, ref failed, ref note);
            if (form.DownloadDwg)
                Run("dwg", culture, baseFolder, form, project, ref downloaded, ref skipped, ref failed, ref note);

            form.SetStatus($"{downloaded} downloaded, {skipped} up-to-date, {failed} failed{note}.");
        }

        // Downloads one package into baseFolder; when "set project folder" is ticked and a project
        // is active, points it at the folder (signs → PlacasConvencionais, dwg → PastaBibliotecaProject).
        private static void Run(string item, string culture, string baseFolder,
                                CapProfilesForm form, Project project,
                                ref int downloaded, ref int skipped, ref int failed, ref string note)
        {
            string folder = ElbeRel.Server.CapServerFiles.PackageFolder(item, culture);
            string dest = System.IO.Path.Combine(baseFolder, folder);

            var r = ElbeRel.Server.CapServerFiles.DownloadPackage(folder, dest, form.SkipSameSize, form.Sync, "", 120000);
            downloaded += r.Downloaded;
            skipped += r.Skipped;
            failed += r.Failed;
            if (r.Downloaded == 0 && r.Skipped == 0 && r.Failed == 0 && r.Log.Count > 0)
                note = " — " + r.Log[0];   // surface listing/network failure reason

            if (form.SetProjectFolder && project != null && project.IsActive())
            {
                string noTrailing = dest.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? dest : dest + System.IO.Path.DirectorySeparatorChar;
                if (item == "signs")
                    project.SetPlacasConvencionais(noTrailing);
                else if (item == "dwg")
                    project.PastaBibliotecaProject = noTrailing;
                project.Save();
            }
        }

        private static string ServerCulture(CultureProfile p)
        {
            switch (p.Key)
            {
                case "brazil": return "brasil";
                default: return p.Key;
            }
        }
    }
}
