/*
 * Exercises Project's coordinate-system resolution and its config storage. The first half runs on
 * a FakeHost with no project folder. Between checks it rewrites the dwg key elberel.dwg.coordsys,
 * the Civil 3D fields and the static Project.GlobalLastUsedCoordSys, so each check depends on the
 * previous step's resets. The second half writes project.config into a unique temp folder and
 * reloads it through a fresh Project. It then adds an alignment file whose coordsys is expected to
 * beat the dwg value. Results are collected as PASS/FAIL lines with a summary, and the folder is
 * deleted in finally.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Geometry;
namespace ElbeRel.Core.Projects;

/// <summary>
/// Self-test for the coordinate-system resolution and the project configuration
/// of Project, run over an in-memory IProjectHost (dwg store + Civil 3D stub) and
/// a temporary project folder.
/// </summary>
public static class ProjectSelfTest
{
    /// <summary>
    /// Returns the report lines plus a summary; allPassed is true only when no check failed.
    /// </summary>
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;
        void Check(string label, bool ok, string detail = "")
        {
            if (ok) pass++; else fail++;
            lines.Add($"[{(ok ? "PASS" : "FAIL")}] {label}{(detail == "" ? "" : "  " + detail)}");
        }

        // --- coordsys chain over the fake host (no disk) ---
        var host = new FakeHost();
        var p = new Project(host) { Culture = ProjectCulture.Generic };
        // GlobalLastUsedCoordSys is static and shared by every Project, so it is cleared here and
        // again after the last-used check to keep earlier runs from leaking in.
        Project.GlobalLastUsedCoordSys = "";

        // Parameterless overload: with an empty dwg store, no Civil 3D and Generic culture, the
        // expected result is "".
        Check("empty -> \"\"", p.GetCoordinateSystem() == "");

        host.WriteDwgConfigItem("elberel.dwg.coordsys", "UTM-23S");
        // promptIfNotDefined and tryLastUsedOneIfNotFound are false, so only the dwg and host
        // layers can answer, with source "dwg".
        string cs = p.GetCoordinateSystem(out string src,
            promptIfNotDefined: false, tryLastUsedOneIfNotFound: false, onErrorTryByInsertingACoord: true, overrideCapCsIfInternalPresent: true, includeEixo: true);
        Check("dwg-internal wins", cs == "UTM-23S" && src == "dwg", $"got {cs}/{src}");

        // stale "internal:" value in dwg (C3D value, project not C3D) -> blanked
        host.WriteDwgConfigItem("elberel.dwg.coordsys", "internal:active");
        // "internal:active" is the C3dActiveNoName form in ElbeRelCsParser. With
        // UseCivil3DCoordSys false, the check expects such a dwg value to be ignored.
        Check("stale C3D-prefixed dwg -> blanked", p.GetCoordinateSystem() == "");
        // Clears the key so the acquisition step below is not answered by the dwg layer first.
        host.WriteDwgConfigItem("elberel.dwg.coordsys", "");

        // Civil3D acquisition (keeps the internal: prefix token)
        host.UseC3d = true;
        // With UseC3d true the host returns Civil3dCs. The expected source is "dwg acquired", and
        // the "internal:" prefix is kept.
        host.Civil3dCs = "internal:active";
        string cs2 = p.GetCoordinateSystem(out string src2,
            promptIfNotDefined: false, tryLastUsedOneIfNotFound: false, onErrorTryByInsertingACoord: true, overrideCapCsIfInternalPresent: true, includeEixo: true);
        Check("civil3d acquired (prefix kept)", cs2 == "internal:active" && src2 == "dwg acquired", $"got {cs2}/{src2}");
        // Acquisition is expected to write the value into the dwg store, and FakeHost's dictionary
        // lets the test read it back.
        Check("civil3d acquire persisted to dwg", host.ReadDwgConfigItem("elberel.dwg.coordsys") == "internal:active");

        // Resets the Civil 3D fields and the dwg key so the last-used check starts from an empty
        // chain.
        host.UseC3d = false;
        host.Civil3dCs = "";
        host.WriteDwgConfigItem("elberel.dwg.coordsys", "");

        // lastUsed fallback: prefix stripped when project is not C3D
        Project.GlobalLastUsedCoordSys = "internal:UTM-24S";
        // tryLastUsedOneIfNotFound must be true for this layer. "internal:UTM-24S" on a non-Civil
        // 3D host is expected back as "UTM-24S" with source "last used".
        string cs3 = p.GetCoordinateSystem(out string src3,
            promptIfNotDefined: false, tryLastUsedOneIfNotFound: true, onErrorTryByInsertingACoord: true, overrideCapCsIfInternalPresent: true, includeEixo: true);
        Check("last-used, prefix stripped (not c3d)", cs3 == "UTM-24S" && src3 == "last used", $"got {cs3}/{src3}");
        Project.GlobalLastUsedCoordSys = "";

        // culture: UnitedKingdom defaults to BNG
        p.Culture = ProjectCulture.UnitedKingdom;
        // UnitedKingdom culture with nothing else set is expected to yield "BNG". The culture is
        // reset to Generic right after.
        Check("UK culture default -> BNG", p.GetCoordinateSystem() == "BNG");
        p.Culture = ProjectCulture.Generic;

        // --- config persistence over a real project folder ---
        var tmp = Path.Combine(Path.GetTempPath(), "elberel_proj_selftest_" + Guid.NewGuid().ToString("N"));
        try
        {
            Directory.CreateDirectory(tmp);
            var h2 = new FakeHost();
            var p2 = new Project(h2);
            // Before SetProjectFolder the project is inactive, and config writes return false.
            Check("not active before folder set", !p2.IsActive());
            Check("write refused with no folder", !p2.WriteProjectConfigItem("X", "1"));

            p2.SetProjectFolder(tmp);
            Check("active after folder set", p2.IsActive());
            // SetProjectFolder is expected to create project.config in the folder.
            Check("project.config created", File.Exists(Path.Combine(tmp, "project.config")));

            Check("write+read config item",
                p2.WriteProjectConfigItem("ElbeRel.CoordSys", "UTM-21S") &&
                p2.ReadProjectConfigItem("ElbeRel.CoordSys") == "UTM-21S");

            // p3 gets no SetProjectFolder call, yet the following checks expect it to load the
            // value p2 wrote.
            var p3 = new Project(h2); // fresh load from disk
            Check("persisted across reload", p3.ReadProjectConfigItem("ElbeRel.CoordSys") == "UTM-21S");
            Check("PresetGetCoordSys reads project config", p3.PresetGetCoordSys() == "UTM-21S");

            // GetCoordinateSystem project layer
            string csP = p3.GetCoordinateSystem(out string srcP,
                promptIfNotDefined: true, tryLastUsedOneIfNotFound: false, onErrorTryByInsertingACoord: true, overrideCapCsIfInternalPresent: true, includeEixo: true);
            // promptIfNotDefined is true, but the project value is defined, so it is expected to
            // answer.
            Check("GetCoordinateSystem(prompt) uses project config", csP == "UTM-21S");

            // project name persistence
            p3.ProjectName = "My Road";
            Check("project name round-trip", p3.ProjectName == "My Road");

            // fallback to dwg when missing in project
            h2.WriteDwgConfigItem("SomeDwgOnly", "42");
            // A key absent from the project config is expected to be read from the dwg store.
            Check("read falls back to dwg", p3.ReadProjectConfigItem("SomeDwgOnly") == "42");

            // coordsys tokens
            Check("ValidateCoordSys UTM-23S", Project.ValidateCoordSys("UTM-23S"));
            // Expected to be rejected because zone 99 is outside 1..60.
            Check("ValidateCoordSys reject UTM-99", !Project.ValidateCoordSys("UTM-99"));
            h2.WriteDwgConfigItem("elberel.dwg.coordsys", "UTM-23S");
            // Expects zone 23 from the "UTM-23S" just written to the dwg key.
            Check("GetUtmZone", p3.GetUtmZone() == 23, $"got {p3.GetUtmZone()}");

            // Alignment layer: the coordsys in the alignment file's
            // ElbeRel.CoordSys property beats the dwg value.
            string alignJson =
                "{\"Geometry\":[{\"Object\":\"Curve\",\"Properties\":{\"ElbeRel.CoordSys\":\"UTM-22S\"}," +
                "\"CurveElement\":[{\"Object\":\"CurveElement\",\"Properties\":{},\"Coordinates\":[[0,0,0],[10,0,0]]}]}]}";
            // The JSON holds one Curve whose Properties carry ElbeRel.CoordSys "UTM-22S", with one
            // two-point CurveElement.
            string alignPath = Path.Combine(tmp, "eixo.elberel");
            File.WriteAllText(alignPath, alignJson);
            // Only the file name is stored. The checks expect it to be found in the project folder
            // tmp.
            h2.WriteDwgConfigItem("ElbeRel.Alignment.Name", "eixo.elberel");
            h2.WriteDwgConfigItem("elberel.dwg.coordsys", "UTM-99S"); // decoy: a lower layer
            Check("eixo coordsys read via Curve", p3.CurrentAlignmentCoordSys() == "UTM-22S",
                $"got '{p3.CurrentAlignmentCoordSys()}'");
            string csA = p3.GetCoordinateSystem(out string srcA, promptIfNotDefined: false, tryLastUsedOneIfNotFound: false,
                onErrorTryByInsertingACoord: true, overrideCapCsIfInternalPresent: true, includeEixo: true);
            // Expected source label "alignment".
            Check("alignment (eixo file) beats dwg", csA == "UTM-22S" && srcA == "alignment", $"got {csA}/{srcA}");

            // The file holds one CurveElement, so DrawAlignment is expected to return 1 and
            // FakeHost records 1 in LastDrawn.
            Check("DrawAlignment draws the eixo element(s)", p3.DrawAlignment() == 1 && h2.LastDrawn == 1,
                $"drew {h2.LastDrawn}");
        }
        finally { try { Directory.Delete(tmp, true); } catch { } }

        allPassed = fail == 0;
        lines.Add($"---- {pass} passed, {fail} failed ----");
        return lines;
    }

    /// <summary>
    /// UseC3d and Civil3dCs are public fields the checks flip to switch the Civil 3D branch on and
    /// off.
    /// </summary>
    private sealed class FakeHost : IProjectHost
    {
        private readonly Dictionary<string, string> _dwg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public bool UseC3d = false;
        public string Civil3dCs = "";
        public string DwgPath { get; set; } = "";
        public string DwgName { get; set; } = "";
        public string LibraryLocalPath { get; set; } = "";
        public bool IsDwgSaved { get; set; }

        public string ReadDwgConfigItem(string key) => _dwg.TryGetValue(key, out var v) ? v : "";
        public bool WriteDwgConfigItem(string key, string value) { _dwg[key] = value; return true; }
        public IReadOnlyDictionary<string, string> ReadAllDwgConfigItems() => _dwg;
        public bool UseCivil3DCoordSys => UseC3d;
        public string AcquireCivil3DCoordSys() => Civil3dCs;
        /// <summary>
        /// Starts at -1 so "never drawn" can be told apart from a drawn curve with zero elements.
        /// </summary>
        public int LastDrawn = -1;
        /// <summary>
        /// A null curve records 0.
        /// </summary>
        public int DrawCurve(Curve curve) { LastDrawn = curve?.CurveElements.Count ?? 0; return LastDrawn; }
        public bool TryGeoToLatLng(double x, double y, out double lat, out double lng) { lat = 0; lng = 0; return false; }
        public bool TryLatLngToModel(double lat, double lng, out double x, out double y) { x = 0; y = 0; return false; }
    }
}
