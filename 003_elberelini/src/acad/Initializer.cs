using Autodesk.AutoCAD.ApplicationServices;
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;


namespace elberel.ini.acad
{
    public sealed class Initializer : ICadHost
    {
        private static bool _wasInitialized;
        private string _path;
        private const bool StartupUpdate = false;
        private string _capMenugroupActive = "ELBEREL";
        private bool _capMenugroupResolved;
        // Set in LoadElberelDlls when a ElbeRel .dll turns out to be unreadable: the file is
        // reported and skipped, never thrown, so the remaining loads still run.
        private static bool _corruptDllSeen;
        private static readonly string Sep = Path.DirectorySeparatorChar.ToString();   // the install folder's separator

        /// <summary>Diagnostics appended to %TEMP%/elberel.ini.acad.log.</summary>
        internal static void Log(string msg)
        {
            try { System.IO.File.AppendAllText(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "elberel.ini.acad.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + "  " + msg + "\r\n"); } catch { }
        }

        /// <summary>ELBEREL_UPDATE: interactive full self-update.</summary>
        internal static void RunInteractive(bool force)
        {
            Updater.Log = Log;
            ApiClient.Log = Log;
            Log("ELBEREL_UPDATE start (force=" + force + ")");
            string path = Updater.GetCadPath("ELBEREL_PATH");
            if (string.IsNullOrEmpty(path)) { MessageBox.Show("It wasn't possible to determine ElbeRel initial folder. Have you run the first (.bat) file?", "ElbeRel"); return; }
            if (!path.EndsWith(Sep)) path += Sep;
            var host = new Initializer { _path = path };
            var info = DetectCad();

            // A DVB already loaded into this session is held by AutoCAD and its file can't
            // be rewritten. Unload our DVBs first, then check whether they can be written.
            TryUnloadDvbs(path);
            bool dvbsUpdatable = DvbsUpdatable(path);

            if (force) Updater.Update(path, info, host, true, true, false, !dvbsUpdatable);        // ELBEREL_UPDATE: always refresh
            else Updater.Update(path, info, host, false, false, true, !dvbsUpdatable);             // ELBEREL_INI: hot self-heal

            // Always try to load the (now updated) DVB.
            TryLoadDvb(path + "elberel.dvb");
        }

        private static void TryUnloadDvbs(string path)
        {
            object acad;
            try { acad = Autodesk.AutoCAD.ApplicationServices.Application.AcadApplication; } catch { return; }
            foreach (var name in new[] { "elberel.dvb", "ELBEREL_INI.dvb" })
            {
                try { acad.GetType().InvokeMember("UnloadDVB", System.Reflection.BindingFlags.InvokeMethod, null, acad, new object[] { path + name }); } catch { }
            }
        }

        /// <summary>True iff both DVBs can currently be opened for writing (i.e. not held
        /// by an active AutoCAD session).</summary>
        private static bool DvbsUpdatable(string path)
        {
            foreach (var name in new[] { "elberel.dvb", "ELBEREL_INI.dvb" })
            {
                try
                {
                    if (!File.Exists(path + name)) continue;   // missing -> will be downloaded
                    using (File.Open(path + name, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) { }
                }
                catch { return false; }   // locked
            }
            return true;
        }

        /// <summary>Hot self-healing on every file load (idempotent; bail-out flag).</summary>
        public static void Initialize()
        {
            if (_wasInitialized) return;
            Updater.Log = Log; ApiClient.Log = Log;
            string acadVer = "";
            try { acadVer = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADVER") as string ?? ""; } catch { }
            Log("Initialize start — ACADVER=" + acadVer + ", civil3d=" + IsCivil3D());
            string path = Updater.GetCadPath("ELBEREL_PATH");
            Log("ELBEREL_PATH=[" + path + "]");
            if (string.IsNullOrEmpty(path)) { MessageBox.Show("It wasn't possible to determine ElbeRel initial folder. Have you run the first (.bat) file?", "ElbeRel"); return; }
            if (!path.EndsWith(Sep)) path += Sep;

            string loadedPath = AssemblyDir();   // where this copy was NETLOADed from
            var host = new Initializer { _path = path };
            var info = DetectCad();
            AddTrustedPath(path);
            AddTrustedPath(path + "...");   // the "..." suffix also trusts the subfolders
            if (loadedPath.Length > 0 && !string.Equals(loadedPath, path, StringComparison.OrdinalIgnoreCase))
            { AddTrustedPath(loadedPath); AddTrustedPath(loadedPath + "..."); }
            TryAppUpdate();
            AddSupportPath(path + "Support");
            AddSupportPath(path + "Support" + Sep + "dwg");
            if (loadedPath.Length > 0 && !string.Equals(loadedPath, path, StringComparison.OrdinalIgnoreCase))
            { AddSupportPath(loadedPath + "Support"); AddSupportPath(loadedPath + "Support" + Sep + "dwg"); }
            Log("trusted + support paths set");

            // Apply downloads staged as <file>_tmp by a previous session.
            ConsumeStagedTmp(path + "2027" + Sep);

            // Live-code refresh: copy the locally built DLLs over the runtime copies when elberel.dev is present.
            DevCopyLocalBuilds(path);
            Log("dev-copy done (elberel.dev=" + File.Exists(path + "elberel.dev") + ")");

            Log("dvb: lazy (loads on first VBA command)");

            LoadElberelDlls(path);
            if (_corruptDllSeen)
            {
                try { Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument?.Editor.WriteMessage("\nElbeRel: a file appears damaged and was not loaded - run ELBEREL_UPDATE to repair. / Um arquivo parece danificado e nao foi carregado - execute ELBEREL_UPDATE para reparar.\n"); } catch { }
            }
            LogMenuGroups("at startup");
            EnsureMenuGroupLoaded(host);   // if no ElbeRel menugroup is loaded right now,
                                           // restore the active profile's (no-op otherwise)
            _wasInitialized = true;
            Log("Initialize complete");
        }

        /// <summary>Apply downloads that an earlier session staged as &lt;file&gt;_tmp by moving
        /// each one over its target; a file that can't be moved is logged and skipped.</summary>
        private static void ConsumeStagedTmp(string folder)
        {
            try
            {
                if (!Directory.Exists(folder)) return;
                foreach (var tmp in System.IO.Directory.GetFiles(folder, "*_tmp"))
                {
                    var target = tmp.Substring(0, tmp.Length - 4);   // strip "_tmp"
                    try
                    {
                        if (File.Exists(target)) File.Delete(target);
                        File.Move(tmp, target);
                        Log("staged update applied: " + target);
                    }
                    catch (Exception ex) { Log("staged update SKIPPED (locked?): " + tmp + " — " + ex.Message); }
                }
            }
            catch { }
        }

        /// <summary>Developer live-code refresh: while the <c>elberel.dev</c> marker exists in
        /// the install folder, the locally built DLLs from the build tree are copied over the
        /// runtime copies (the shim's own DLL is staged as <c>elberel.ini.dll_tmp</c>).</summary>
        private static void DevCopyLocalBuilds(string path)
        {
            if (!File.Exists(path + "elberel.dev")) return;
            const string vs = @"C:\Users\devuser\source\repos\psets\ElbeRel 2024";
            DevCopy(vs + @"\elberel.ini.acad\bin\Release\elberel.ini.dll", path + "elberel.ini.dll_tmp");
            DevCopy(vs + @"\ElbeRel\bin\Release_2023_Obfuscated\elberel.acad.2023.dll", path + "elberel.acad.2023.dll");
            DevCopy(vs + @"\ElbeRel\bin\Release_2023_Obfuscated\elberel.civil3d.2023.dll", path + "elberel.civil3d.2023.dll");
            DevCopy(vs + @"\ElbeRel\bin\Release_2023_Obfuscated\elberel.core.dll", path + "elberel.core.dll");
            DevCopy(vs + @"\ElbeRel\bin\Debug_2024\elberel.relative.editor.dll", path + "elberel.relative.editor.dll");
            try { Directory.CreateDirectory(path + "2027"); } catch { }
            DevCopy(vs + @"\ElbeRel\bin\Release_2027_Obfuscated\elberel.acad.2027.dll", path + @"2027\elberel.acad.2027.dll");
            DevCopy(vs + @"\ElbeRel\bin\Release_2027_Obfuscated\elberel.civil3d.2027.dll", path + @"2027\elberel.civil3d.2027.dll");
            DevCopy(vs + @"\ElbeRel\bin\Release_2027_Obfuscated\elberel.core.dll", path + @"2027\elberel.core.dll");
            DevCopy(vs + @"\ElbeRel\bin\Debug_2027\elberel.relative.editor.dll", path + @"2027\elberel.relative.editor.dll");
        }
        private static void DevCopy(string src, string dst)
        {
            try { if (File.Exists(src)) File.Copy(src, dst, true); } catch { }  // overwrite if not locked
        }

        private static CadInfo DetectCad()
        {
            string verStr = "";
            try { verStr = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADVER") as string ?? ""; } catch {}
            bool is2024 = verStr.StartsWith("20.1", StringComparison.Ordinal);
            return new CadInfo { Cad = is2024 ? "elberel16" : "elberel", Ext = "dvb", App = "AutoCAD" };
        }

        public string GetLoginName()
        {
            try { return Application.GetSystemVariable("LOGINNAME") as string ?? ""; } catch { return ""; }
        }

        /// <summary>
        /// Drop every loaded "ELBEREL*" menugroup (except ELBEREL-DEV) so a freshly downloaded
        /// .cuix can replace the active ribbon.
        /// </summary>
        public void UnloadCapMenugroups()
        {
            LogMenuGroups("before unload");
            string resolved = ActiveProfileMenuGroup(_path);
            if (resolved.Length > 0) { _capMenugroupActive = resolved; _capMenugroupResolved = true; Log("menugroup from ACTIVE PROFILE: [" + _capMenugroupActive + "]"); }
            try
            {
                var acad = Application.AcadApplication;
                var groups = acad.GetType().InvokeMember("MenuGroups", System.Reflection.BindingFlags.GetProperty, null, acad, new object[0]);
                if (resolved.Length == 0)
                {
                    for (int i = 0; i < (int)groups.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, groups, new object[0]); i++)
                    {
                        var item = groups.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, groups, new object[] { i });
                        string candidate = (string)item.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, item, new object[0]) ?? "";
                        if (candidate.StartsWith("ELBEREL", StringComparison.OrdinalIgnoreCase) && !candidate.Equals("ELBEREL-DEV", StringComparison.OrdinalIgnoreCase)) { _capMenugroupActive = candidate; break; }
                    }
                    _capMenugroupResolved = true;   // the session's truth from now on (even if nothing was in memory)
                    Log("no profile in elberel.config — menugroup captured from COM: [" + _capMenugroupActive + "]" + (_capMenugroupActive.Equals("ELBEREL", StringComparison.OrdinalIgnoreCase) ? "  (the GENERIC one — either it really is active, or the capture found nothing and this is the fallback)" : ""));
                }
                for (int i = (int)groups.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, groups, new object[0]) - 1; i >= 0; i--)
                {
                    var mg  = groups.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, groups, new object[] { i });
                    string name = (string)mg.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, mg, new object[0]) ?? "";
                    if (name.StartsWith("ELBEREL", StringComparison.OrdinalIgnoreCase) && !name.Equals("ELBEREL-DEV", StringComparison.OrdinalIgnoreCase))
                    {
                        Log("unloading menugroup [" + name + "]");
                        mg.GetType().InvokeMember("Unload", System.Reflection.BindingFlags.InvokeMethod, null, mg, new object[0]);
                        Log("unloaded menugroup [" + name + "]");
                    }
                }
            }
            catch (Exception ex) { Log("UnloadCapMenugroups ABORTED: " + ex.Message); }
            LogMenuGroups("after unload");
        }

        /// <summary>
        /// Reload the active ribbon from the install folder after the unload. The group name
        /// is resolved from the profile in elberel.config when not yet known this session;
        /// nothing is loaded when that group is already present, so no duplicate ribbon arises.
        /// </summary>
        public void ReloadCapMenugroup()
        {
            if (!_capMenugroupResolved)
            {
                // Ask the config for the active profile's group; without a profile on record
                // the generic group stays.
                string fromConfig = ActiveProfileMenuGroup(_path);
                if (fromConfig.Length > 0) _capMenugroupActive = fromConfig;
                _capMenugroupResolved = true;
                Log("menugroup resolved for reload: [" + _capMenugroupActive + "]" + (fromConfig.Length == 0 ? "  (no profile on record — generic)" : ""));
            }
            if (IsMenuGroupLoaded(_capMenugroupActive))   // re-loading would add a duplicate ribbon
            { Log("menugroup [" + _capMenugroupActive + "] is already loaded — no reload"); LogMenuGroups("after reload"); return; }
            string cuix = CuixFileFor(_capMenugroupActive);
            if (cuix == null) { Log("reload SKIPPED: no menu file found for [" + _capMenugroupActive + "] under " + _path + " — the ribbon stays absent"); LogMenuGroups("after reload"); return; }
            Log("reloading menugroup [" + _capMenugroupActive + "] from " + cuix);
            try
            {
                // Load the file path, not the group name.
                var acad = Application.AcadApplication;
                var groups = acad.GetType().InvokeMember("MenuGroups", System.Reflection.BindingFlags.GetProperty, null, acad, new object[0]);
                groups.GetType().InvokeMember("Load", System.Reflection.BindingFlags.InvokeMethod, null, groups, new object[] { cuix });
                Log("reload OK");
            }
            catch (Exception ex) { Log("reload FAILED: " + ex.Message); }
            LogMenuGroups("after reload");
        }

        /// <summary>Resolve the menu file to load for a group name: prefer
        /// <c>&lt;group&gt;.CUIX</c> in the install folder, else the generic elberel.cuix.</summary>
        private string CuixFileFor(string menuGroup)
        {
            string exact = _path + menuGroup + ".CUIX";
            if (File.Exists(exact)) return exact;
            Log("menu file not found: " + exact);
            string generic = _path + "elberel.cuix";
            if (File.Exists(generic))
            { Log("falling back to the generic " + generic); return generic; }
            return null;
        }

        /// <summary>Is a menugroup with this exact NAME currently loaded?</summary>
        private static bool IsMenuGroupLoaded(string menuGroup)
        {
            try
            {
                var acad = Application.AcadApplication;
                var groups = acad.GetType().InvokeMember("MenuGroups", System.Reflection.BindingFlags.GetProperty, null, acad, new object[0]);
                for (int i = 0; i < (int)groups.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, groups, new object[0]); i++)
                {
                    var item = groups.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, groups, new object[] { i });
                    if (((string)item.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, item, new object[0]) ?? "").Equals(menuGroup, StringComparison.OrdinalIgnoreCase)) return true;
                }
                return false;
            }
            catch (Exception ex) { Log("IsMenuGroupLoaded(" + menuGroup + ") unavailable — " + ex.Message); return false; }   // assume NOT loaded
        }

        /// <summary>The menugroup of the ACTIVE profile, per the JSON in <c>elberel.config</c>
        /// (parsed with plain string ops):
        /// Brasil → ELBEREL-BR, United Kingdom → ELBEREL-UK, Aero → ELBEREL-AERO, LatAm
        /// countries → ELBEREL-LA, anything else → ELBEREL.</summary>
        private static string ActiveProfileMenuGroup(string path)
        {
            string config = "";
            try { string f = path + "elberel.config"; if (File.Exists(f)) config = File.ReadAllText(f); }
            catch (Exception ex) { Log("elberel.config read failed — " + ex.Message); }
            string profile = ExtractJsonString(config, "subprofile");
            if (profile.Length == 0) profile = ExtractJsonString(config, "LastUsedProfile");
            if (profile.Length == 0) return "";   // no config / no profile: leave to the caller's fallback
            switch (profile)
            {
                case "Brasil": case "Brazil": return "ELBEREL-BR";
                case "United Kingdom": case "UK": return "ELBEREL-UK";
                case "Aero": return "ELBEREL-AERO";
                // the LatAm profiles
                case "Mexico": case "Peru": case "Cuba": case "Latinoamérica general": case "Latinoamerica general": case "Colombia":
                case "Paraguay": case "Ecuador": case "Bolivia": case "Uruguay": case "Venezuela": case "Argentina": case "Chile":
                case "SIECA": return "ELBEREL-LA";
                default: return "ELBEREL";
            }
        }

        /// <summary>Value of a FLAT JSON string property (<c>"key": "value"</c>) by plain text search — no JSON library.</summary>
        internal static string ExtractJsonString(string config, string key)
        {
            if (string.IsNullOrEmpty(config)) return "";
            string tag = key + "\": \"";
            int i = config.IndexOf(tag, StringComparison.Ordinal); if (i < 0) return "";
            i += tag.Length;
            int j = config.IndexOf('"', i); if (j < 0) return "";
            return config.Substring(i, j - i);
        }

        /// <summary>
        /// End-of-Initialize self-heal: if no menugroup whose NAME starts with
        /// &quot;ELBEREL&quot; is loaded right now, restore the active profile's ribbon.
        /// A healthy startup (ribbon already loaded) is a no-op.
        /// </summary>
        private static void EnsureMenuGroupLoaded(Initializer host)
        {
            try
            {
                var acad = Application.AcadApplication;
                var groups = acad.GetType().InvokeMember("MenuGroups", System.Reflection.BindingFlags.GetProperty, null, acad, new object[0]);
                for (int i = 0; i < (int)groups.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, groups, new object[0]); i++)
                {
                    var mg0 = groups.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, groups, new object[] { i });
                    if (((string)mg0.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, mg0, new object[0]) ?? "").StartsWith("ELBEREL", StringComparison.OrdinalIgnoreCase))
                        return;   // a ElbeRel ribbon is loaded: healthy, nothing to do
                }
            }
            catch (Exception ex) { Log("self-heal skipped: menugroups unavailable — " + ex.Message); return; }
            Log("self-heal: no ElbeRel menugroup loaded — restoring the active profile's");
            host.ReloadCapMenugroup();
        }

        /// <summary>Enumerate the loaded ElbeRel menugroups into the session log; more than one
        /// (besides ELBEREL-DEV) is flagged as a double ribbon.</summary>
        internal static void LogMenuGroups(string when)
        {
            try
            {
                var acad = Application.AcadApplication;
                var groups = acad.GetType().InvokeMember("MenuGroups", System.Reflection.BindingFlags.GetProperty, null, acad, new object[0]);
                var sb = new System.Text.StringBuilder();
                int elberel = 0;
                for (int i = 0; i < (int)groups.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, groups, new object[0]); i++)
                {
                    var mg = groups.GetType().InvokeMember("Item", System.Reflection.BindingFlags.InvokeMethod, null, groups, new object[] { i });
                    string name = (string)mg.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, mg, new object[0]) ?? "";
                    if (!name.StartsWith("ELBEREL", StringComparison.OrdinalIgnoreCase)) continue;
                    string file = ""; try { file = (string)mg.GetType().InvokeMember("MenuFileName", System.Reflection.BindingFlags.GetProperty, null, mg, new object[0]) ?? ""; } catch { file = "(file?)"; }
                    sb.Append(sb.Length == 0 ? "" : "; ").Append(name).Append(" [").Append(file).Append("]");
                    if (!name.Equals("ELBEREL-DEV", StringComparison.OrdinalIgnoreCase)) elberel++;
                }
                Log("menugroups " + when + " (" + elberel + " ElbeRel): " + (sb.Length == 0 ? "(none)" : sb.ToString()) + (elberel > 1 ? "   <<< DOUBLE RIBBON" : ""));
            }
            catch (Exception ex) { Log("menugroups " + when + ": unavailable — " + ex.Message); }
        }

        /// <summary>Loads a VBA DVB through AcadApplication.LoadDVB; false on failure.</summary>
        private static bool TryLoadDvb(string dvbPath)
        {
            try { var acad = Application.AcadApplication; acad.GetType().InvokeMember("LoadDVB", System.Reflection.BindingFlags.InvokeMethod, null, acad, new object[] { dvbPath }); return true; }
            catch { return false; }
        }

        /// <summary>Directory this executing assembly was NETLOADed from (per-version folder e.g. path/2027/, or the root); empty when unresolvable.</summary>
        private static string AssemblyDir()
        {
            try { string d = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) ?? ""; if (d.Length > 0 && !d.EndsWith(Sep)) d += Sep; return d; }
            catch { return ""; }
        }

        private static void TryAppUpdate()
        {
            try { var acad = Application.AcadApplication; acad.GetType().InvokeMember("Update", System.Reflection.BindingFlags.InvokeMethod, null, acad, new object[0]); }
            catch { /* not critical */ }
        }

        private static void LoadElberelDlls(string path)
        {
            // AutoCAD 2027+ (ACADVER 26 and up) or a .NET 9+ runtime loads the build in the
            // per-version folder path + "2027\\"; older versions load the 2023 build at the root.
            string verTag = "2023", loadPath = path;
            try { var acadVer = Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("ACADVER") as string ?? ""; int maj; bool net10 = System.Environment.Version.Major >= 9; if ((acadVer.Length >= 2 && int.TryParse(acadVer.Substring(0, 2), out maj) && maj >= 26) || net10) { verTag = "2027"; loadPath = path + "2027" + Sep; } }
            catch { /* keep the 2023 defaults */ }
            Log("LoadElberelDlls: verTag=" + verTag + ", loadPath=" + loadPath);
            TryNetload(loadPath + "elberel.acad." + verTag + ".dll");
            TryNetload(loadPath + "elberel.core.dll");
            TryNetload(loadPath + "Newtonsoft.Json.dll");
            if (IsCivil3D()) TryNetload(loadPath + "elberel.civil3d." + verTag + ".dll");
        }

        private static void TryNetload(string dllPath)
        {
            if (!File.Exists(dllPath)) { Log("netload skip (missing): " + dllPath); return; }   // optional DLL may not be installed yet
            try { System.Reflection.AssemblyName.GetAssemblyName(dllPath); }   // cheap PE/metadata probe for a damaged or half-downloaded file
            catch (Exception ex) { Log("netload SKIPPED (corrupt?): " + dllPath + " — " + ex.Message); _corruptDllSeen = true; return; }   // one unreadable file must never abort the remaining loads
            try
            {
                Log("netload: " + dllPath);
                Autodesk.AutoCAD.Runtime.ExtensionLoader.Load(dllPath);
                Log("netload OK: " + System.IO.Path.GetFileName(dllPath));
            }
            catch (Exception e) { Log("netload FAILED " + dllPath + ": " + e.Message); }   // failures are isolated per file
        }

        private static bool IsCivil3D()
        {
            try
            {
                var acad = Application.AcadApplication;
                string name = (string)acad.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, acad, new object[0]);
                return name != null && name.IndexOf("civil", StringComparison.OrdinalIgnoreCase) >= 0;
            }
            catch { return false; }
        }

        private static void AddTrustedPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            try
            {
                string paths = (string)Autodesk.AutoCAD.ApplicationServices.Core.Application.GetSystemVariable("TRUSTEDPATHS");
                if (!paths.Contains(path)) Autodesk.AutoCAD.ApplicationServices.Core.Application.SetSystemVariable("TRUSTEDPATHS", paths + ";" + path);
            }
            catch { /* ignored for now */ }
        }

        private static void AddSupportPath(string path)
        {
            if (string.IsNullOrEmpty(path)) return;
            try
            {
                var prefs = Application.Preferences;
                var files = prefs.GetType().InvokeMember("Files", System.Reflection.BindingFlags.GetProperty, null, prefs, new object[0]);
                string existing = (string)files.GetType().InvokeMember("SupportPath", System.Reflection.BindingFlags.GetProperty, null, files, new object[0]);
                if (!existing.Contains(path))
                {
                    var filesToSet = prefs.GetType().InvokeMember("Files", System.Reflection.BindingFlags.GetProperty, null, prefs, new object[0]);
                    filesToSet.GetType().InvokeMember("SupportPath", System.Reflection.BindingFlags.SetProperty, null, filesToSet, new object[] { existing + ";" + path });
                }
            }
            catch { /* ignored for now */ }
        }
    }
}
