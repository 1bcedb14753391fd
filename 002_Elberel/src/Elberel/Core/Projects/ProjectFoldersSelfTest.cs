/*
 * Checks the folder accessors of Project against a real temporary directory tree. Run builds a
 * Library tree and a Project folder under a unique temp path. It connects a Project to an
 * in-memory Host whose LibraryLocalPath points at that library, then sets values and compares the
 * returned paths with Same. Each check appends a PASS or FAIL line and bumps a counter, and
 * allPassed comes from the fail count. A second Project with an empty library path covers the
 * no-library case, and the whole tree is deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Geometry;
namespace ElbeRel.Core.Projects;

/// <summary>
/// Self-test for the folder accessors of Project: project root, library-derived
/// defaults, and absolute, relative and dwg-stored folder settings. Uses a
/// temporary folder tree and an in-memory IProjectHost.
/// </summary>
public static class ProjectFoldersSelfTest
{
    /// <summary>
    /// Returns the report lines in check order, ending with a "---- N passed, M failed ----"
    /// summary. If an exception escapes outside a Check, the temp tree is still deleted but no
    /// summary line is written, because the try has no catch.
    /// </summary>
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;
        // Local function that captures pass, fail and lines. The detail text is appended after two
        // spaces only when it is non-empty, e.g. "[FAIL] PastaDc setter wins  got '...'".
        void Check(string label, bool ok, string detail = "")
        {
            if (ok) pass++; else fail++;
            lines.Add($"[{(ok ? "PASS" : "FAIL")}] {label}{(detail == "" ? "" : "  " + detail)}");
        }

        // The "N" Guid format gives 32 hex digits with no dashes, so each run gets its own folder
        // and runs never share files.
        var tmp = Path.Combine(Path.GetTempPath(), "elberel_folders_" + Guid.NewGuid().ToString("N"));
        string projDir = Path.Combine(tmp, "Project");
        string libDir = Path.Combine(tmp, "Library");
        try
        {
            // The library subfolders created next are the paths the derived defaults are expected
            // to resolve to. No sina_vert\placas_comuns folder is made, which the PlacasComuns
            // check relies on to fall through to signs\placas_comuns.
            Directory.CreateDirectory(projDir);
            // Library dirs the derived defaults point at
            foreach (string rel in new[] { "DesenhaConjunto", "viario", Path.Combine("viario", "SINA_HOR"),
                                           Path.Combine("sina_vert", "placas_conv"), Path.Combine("signs", "placas_comuns") })
                Directory.CreateDirectory(Path.Combine(libDir, rel));

            // Host keeps dwg items in a case-insensitive dictionary, so the later dwg-fallback
            // check can write a key and have Project read it back.
            var host = new Host { LibraryLocalPath = libDir };
            var p = new Project(host) { Culture = ProjectCulture.Brazil };
            // The folder is set before any accessor is read, so Exports and relative config values
            // resolve under projDir.
            p.SetProjectFolder(projDir);

            // --- project root ---
            Check("PastaProj == project folder", Same(p.PastaProj, projDir), $"got '{p.PastaProj}'");

            // --- PastaExports ---
            string exports = p.PastaExports();
            // Both the path and its existence are checked. Nothing in the test creates Exports, so
            // reading PastaExports is expected to create it.
            Check("PastaExports creates <proj>\\Exports", Same(exports, Path.Combine(projDir, "Exports")) && Directory.Exists(exports));

            // --- DesenhaConjunto (library default) ---
            Check("PastaDc → library DesenhaConjunto", Same(p.PastaDc, Path.Combine(libDir, "DesenhaConjunto")), $"got '{p.PastaDc}'");
            // --- setter wins over default ---
            p.PastaDc = @"C:\custom\dc";
            // An explicit value is expected to replace the library default even though the test
            // never creates C:\custom\dc. Same compares the strings only.
            Check("PastaDc setter wins", Same(p.PastaDc, @"C:\custom\dc"));
            // --- round-trip via the other folder keys ---
            p.PastaPresets = @"C:\p\presets";
            p.PastaPlacapro = @"C:\p\placapro";
            Check("PastaPresets round-trip", Same(p.PastaPresets, @"C:\p\presets"));
            Check("PastaPlacapro round-trip", Same(p.PastaPlacapro, @"C:\p\placapro"));

            // --- Biblioteca project path: library default (library viario) ---
            Check("PastaBibliotecaProject → library viario", Same(p.PastaBibliotecaProject, Path.Combine(libDir, "viario")), $"got '{p.PastaBibliotecaProject}'");
            // setter wins (existing dir)
            string bib2 = Path.Combine(tmp, "myBibl");
            Directory.CreateDirectory(bib2);
            // bib2 is created first, and the check's label limits the expectation to an existing
            // directory.
            p.PastaBibliotecaProject = bib2;
            Check("PastaBibliotecaProject setter wins (existing dir)", Same(p.PastaBibliotecaProject, bib2), $"got '{p.PastaBibliotecaProject}'");

            // --- PastaInscrPav → viario\SINA_HOR ---
            Check("PastaInscrPav → library viario\\SINA_HOR", Same(p.PastaInscrPav, Path.Combine(libDir, "viario", "SINA_HOR")), $"got '{p.PastaInscrPav}'");

            // --- PlacasConvencionais → sina_vert\placas_conv ---
            Check("PlacasConvencionais → library sina_vert\\placas_conv",
                  Same(p.PlacasConvencionais(asIs: false), Path.Combine(libDir, "sina_vert", "placas_conv")),
                  $"got '{p.PlacasConvencionais(false)}'");

            // --- PlacasComuns → signs\placas_comuns (sina_vert dir missing) ---
            Check("PlacasComuns → library signs\\placas_comuns (sina_vert missing)",
                  Same(p.PlacasComuns(asIs: false), Path.Combine(libDir, "signs", "placas_comuns")),
                  $"got '{p.PlacasComuns(false)}'");

            // asIs returns raw config (empty when unset)
            Check("PlacasConvencionais(asIs) raw is empty", p.PlacasConvencionais(asIs: true) == "");

            // --- absolute config value ---
            p.SetPlacasConvencionais(@"C:\signs\official_xyz");
            // An absolute value is expected back unchanged, not joined to projDir.
            Check("PlacasConvencionais absolute config returned as-is",
                  Same(p.PlacasConvencionais(asIs: false), @"C:\signs\official_xyz"));
            Check("PlacasConvencionais(asIs) echoes config", p.PlacasConvencionais(asIs: true) == @"C:\signs\official_xyz");

            // --- relative config value ---
            string sub = Path.Combine(projDir, "signs_rel");
            Directory.CreateDirectory(sub);
            // A value with a leading backslash is expected to resolve under the project folder,
            // e.g. "\signs_rel" becomes <projDir>\signs_rel. That subfolder is created just
            // before.
            p.SetPlacasConvencionais(@"\signs_rel");
            Check("PlacasConvencionais relative resolves under project",
                  Same(p.PlacasConvencionais(asIs: false), Path.Combine(projDir, "signs_rel")),
                  $"got '{p.PlacasConvencionais(false)}'");

            // --- PlacasPropostas dwg fallback (elberel.dwg.folder.placascustom) ---
            string custom = Path.Combine(tmp, "custom_dwg");
            Directory.CreateDirectory(custom);
            // Writing straight to the host's dwg store leaves the project value for
            // PlacasPropostas unset, so the expected result is the dwg path.
            host.WriteDwgConfigItem("elberel.dwg.folder.placascustom", custom);
            // no project config value -> falls back to dwg value
            Check("PlacasPropostas dwg fallback", Same(p.PlacasPropostas(asIs: false), custom), $"got '{p.PlacasPropostas(false)}'");
            Check("PlacasPropostasIsValid true (exists)", p.PlacasPropostasIsValid());
            // Once a project value is set, validity is expected to follow that path, which the
            // test never creates.
            p.SetPlacasPropostas(@"C:\does\not\exist");
            Check("PlacasPropostasIsValid false (missing)", !p.PlacasPropostasIsValid());

            // --- library unconfigured: derived defaults empty ---
            string projDir2 = Path.Combine(tmp, "Project2");
            Directory.CreateDirectory(projDir2);
            // With an empty LibraryLocalPath, derived defaults are expected to be "" rather than a
            // path built on an empty root.
            var host2 = new Host { LibraryLocalPath = "" };
            var p2 = new Project(host2) { Culture = ProjectCulture.Brazil };
            p2.SetProjectFolder(projDir2);
            Check("no library → PastaDc empty (config unset)", p2.PastaDc == "", $"got '{p2.PastaDc}'");
            // PlacasConvencionais with no library yields ""
            Check("no library → PlacasConvencionais empty", p2.PlacasConvencionais(asIs: false) == "");
        }
        finally { try { Directory.Delete(tmp, true); } catch { } }

        allPassed = fail == 0;
        lines.Add($"---- {pass} passed, {fail} failed ----");
        return lines;
    }

    /// <summary>
    /// Trims trailing '\' and '/' from both sides and compares case-insensitively, so "C:\p\"
    /// equals "c:\P". Two nulls compare equal, and null against any string does not.
    /// </summary>
    internal static bool Same(string? a, string? b) =>
        string.Equals(a?.TrimEnd('\\', '/'), b?.TrimEnd('\\', '/'), StringComparison.OrdinalIgnoreCase);

    /// <summary>
    /// Only the dwg dictionary and LibraryLocalPath hold state. The other members return "", false
    /// or 0, and both coordinate conversions report failure.
    /// </summary>
    private sealed class Host : IProjectHost
    {
        private readonly Dictionary<string, string> _dwg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string LibraryLocalPath { get; set; } = "";

        /// <summary>
        /// A missing key reads as "", so an unset item looks the same as one written empty.
        /// </summary>
        public string ReadDwgConfigItem(string key) => _dwg.TryGetValue(key, out var v) ? v : "";
        public bool WriteDwgConfigItem(string key, string value) { _dwg[key] = value; return true; }
        /// <summary>
        /// Hands out the live dictionary, so later writes show through it.
        /// </summary>
        public IReadOnlyDictionary<string, string> ReadAllDwgConfigItems() => _dwg;
        public string DwgPath => "";
        public string DwgName => "";
        public bool IsDwgSaved => false;
        public bool UseCivil3DCoordSys => false;
        public string AcquireCivil3DCoordSys() => "";
        public int DrawCurve(Curve curve) => 0;
        public bool TryGeoToLatLng(double x, double y, out double lat, out double lng) { lat = 0; lng = 0; return false; }
        public bool TryLatLngToModel(double lat, double lng, out double x, out double y) { x = 0; y = 0; return false; }
    }
}
