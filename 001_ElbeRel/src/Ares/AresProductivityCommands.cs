/*
 * Shows a modal table of shortcuts and lets the user change the support search path.
 * ProductivityBody derives the Support folder and the acad.pgp path from the directory of the
 * preferences file. It joins the MNL comments with the pgp entries into tab-separated text and
 * wires three button handlers. ReorderSupportPath edits the CAD support path through reflection;
 * the status lines say the change takes effect in the next session. Every handler reports its
 * outcome through the form's status line and does not throw.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElbeRel.Config;                           // PgpForm
using Teigha.Runtime;
using Application = Teigha.ApplicationServices.Application;

namespace ElbeRel.Ares
{
    /// <summary>
    /// ELBEREL_PRODUCTIVITY: shows the shortcut table built from the profile's acad.pgp in a modal
    /// window, with actions to activate/deactivate the profile's Support folder and to open the pgp.
    /// </summary>
    public class AresProductivityCommands
    {
        /// <summary>
        /// The body is passed to AresGeo.Guard together with the command name rather than being
        /// called directly.
        /// </summary>
        [CommandMethod("ELBEREL_PRODUCTIVITY", CommandFlags.Modal | CommandFlags.Session)]
        public void Productivity() => AresGeo.Guard("ELBEREL_PRODUCTIVITY", ProductivityBody);

        private static void ProductivityBody()
        {
            // A null directory name becomes "", which leaves both derived paths relative
            // ("Support" and "Support\acad.pgp").
            string root = Path.GetDirectoryName(ElbeRel.Core.UserPreferences.ConfigPath) ?? "";
            string supportPath = Path.Combine(root, "Support");
            string pgpPath = Path.Combine(supportPath, "acad.pgp");

            using (var form = new PgpForm())
            {
                form.SetTable(BuildShortcutTable(root, pgpPath));
                // The handlers run only while ShowModalDialog is open; the using block disposes
                // the form once the dialog returns.
                form.ActivateClicked += (s, e) => {
                    if (ReorderSupportPath(supportPath, first: true))
                        form.SetStatus("Activated — takes effect next CAD session.");
                    else form.SetStatus("Could not reorder the support paths.");
                };
                form.DeactivateClicked += (s, e) => {
                    if (ReorderSupportPath(supportPath, first: false))
                        form.SetStatus("Deactivated — takes effect next CAD session.");
                    else form.SetStatus("Could not reorder the support paths.");
                };
                form.OpenPgpClicked += (s, e) => {
                    // The path is quoted so that a folder containing spaces reaches Notepad as one
                    // argument.
                    try { System.Diagnostics.Process.Start("notepad.exe", "\"" + pgpPath + "\""); }
                    catch (Exception ex) { form.SetStatus("Open failed: " + ex.Message); }
                };
                Application.ShowModalDialog(form);
            }
        }

        // ---------------- shortcut table ----------------

        /// <summary>
        /// Read the shortcut overrides from ELBEREL.MNL (";comment" line, then a
        /// <c>(defun c:&lt;NAME&gt; ...)</c>) and join with the pgp to build the
        /// "Shortcut | Command" table. MNL overrides win; unmapped pgp entries show the command name.
        /// </summary>
        private static string BuildShortcutTable(string root, string pgpPath)
        {
            // When the pgp file is missing, the returned text is a message instead of a table, and
            // SetTable shows it unchanged.
            if (!File.Exists(pgpPath))
                return "pgp file not found:\r\n" + pgpPath;

            // (1) MNL: command → comment (first occurrence wins)
            var overrides = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            string mnlPath = Path.Combine(root, "ELBEREL.MNL");
            if (File.Exists(mnlPath))
            {
                // curComment keeps the last ";" line seen. Lines between that comment and the next
                // defun leave it in place. Every defun line clears it, whether or not the defun
                // produced an entry.
                string curComment = "";
                foreach (var raw in File.ReadAllLines(mnlPath))
                {
                    string ln = raw.Trim();
                    if (ln.StartsWith(";"))
                    {
                        curComment = ln.TrimStart(';').Trim();
                    }
                    else if (ln.StartsWith("(defun c:", StringComparison.OrdinalIgnoreCase))
                    {
                        // Example: "(defun c:ELBEREL_DIST ( / a)" gives a start of 9, and the end
                        // is the "(" that follows. The Substring is "ELBEREL_DIST ", trimmed to
                        // "ELBEREL_DIST". A defun without "ELBEREL_" is skipped.
                        int cmdStart = ln.IndexOf("ELBEREL_", StringComparison.OrdinalIgnoreCase);
                        if (cmdStart > 0)
                        {
                            int cmdEnd = ln.IndexOf('(', cmdStart);
                            // When no "(" follows the name, the rest of the line is taken.
                            if (cmdEnd < 0) cmdEnd = ln.Length;
                            string cmd = ln.Substring(cmdStart, cmdEnd - cmdStart).Trim();
                            if (!overrides.ContainsKey(cmd))
                                overrides[cmd] = curComment;
                        }
                        curComment = "";
                    }
                }
            }

            // (2) pgp: section after ;;;ELBEREL
            string all = File.ReadAllText(pgpPath);
            // Without the ";;;ELBEREL" marker the whole file is parsed, including any entries that
            // come before it.
            int capStart = all.IndexOf(";;;ELBEREL", StringComparison.OrdinalIgnoreCase);
            if (capStart >= 0) all = all.Substring(capStart + ";;;ELBEREL".Length);

            // (3) parse pgp entries — each line: "SA,          *ELBEREL_DIST"
            var sb = new System.Text.StringBuilder();
            sb.AppendLine("Shortcut\tCommand");
            foreach (var raw in all.Split('\n'))
            {
                string line = raw.Trim().TrimEnd('\r');
                if (line.Length == 0) continue;
                // Comment lines become upper-case section headers. A line made only of semicolons
                // has empty text after trimming and is dropped.
                if (line.StartsWith(";"))
                {
                    string headerComment = line.TrimStart(';').Trim();
                    if (headerComment.Length > 0)
                        sb.AppendLine("=== " + headerComment.ToUpperInvariant() + " ===");
                    continue;
                }
                int comma1 = line.IndexOf(',');
                int star = line.IndexOf('*');
                // Lines that lack either a comma or a "*" are not treated as shortcut entries.
                if (comma1 < 0 || star < 0) continue;

                string shortcut = line.Substring(0, comma1).Trim();
                // Example: "SA,          *ELBEREL_DIST" gives a comma at index 2, the shortcut
                // "SA" and the command "ELBEREL_DIST". A trailing comma after the command is
                // removed.
                string cmdName = line.Substring(star + 1).Trim().TrimEnd(',');
                // An MNL comment replaces the command name only when it is non-empty; an empty
                // comment falls back to the name.
                string comment = overrides.TryGetValue(cmdName, out var mtx) && mtx.Length > 0 ? mtx : cmdName;
                sb.AppendLine($"{shortcut}\t{comment}");
            }
            return sb.ToString();
        }

        /// <summary>
        /// Change <c>Application.Preferences.Files.SupportPath</c> via late-bound access: moves/adds
        /// the Support folder to the front (<paramref name="first"/>) or appends it (not first).
        /// </summary>
        private static bool ReorderSupportPath(string supportPath, bool first)
        {
            try
            {
                // A missing static Preferences property gives false before any path is touched.
                var prefs = typeof(Application).GetProperty("Preferences",
                    System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.Public)
                    ?.GetValue(null);
                if (prefs == null) return false;

                var files = prefs.GetType().InvokeMember("Files",
                    System.Reflection.BindingFlags.GetProperty, null, prefs, null);
                string current = (string)files.GetType().InvokeMember("SupportPath",
                    System.Reflection.BindingFlags.GetProperty, null, files, null);

                // Empty entries and every existing copy of the Support folder are removed,
                // comparing without trailing backslashes and ignoring case, so the folder ends up
                // exactly once. Example: "C:\A;C:\X\Support\;C:\B", made first, becomes
                // "C:\X\Support;C:\A;C:\B".
                var paths = current.Split(';')
                    .Where(p => p.Trim().Length > 0)
                    .Where(p => !p.TrimEnd('\\').Equals(supportPath.TrimEnd('\\'), StringComparison.OrdinalIgnoreCase))
                    .ToList();

                if (first) paths.Insert(0, supportPath);
                else paths.Add(supportPath);

                files.GetType().InvokeMember("SupportPath",
                    System.Reflection.BindingFlags.SetProperty, null, files,
                    new object[] { string.Join(";", paths) });
                return true;
            }
            catch
            {
                // Any reflection failure or a null SupportPath ends here, and the caller then
                // shows the "Could not reorder" status.
                return false;
            }
        }
    }
}
