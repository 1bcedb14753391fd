/*
 * Checks how Project picks a style cloud name or file path and reports its source. The sources
 * covered are project config ("project"), dwg key elberel.dwg.style ("dwg"), the alignment file's
 * ElbeRel.Paradigm ("alignment"), the fallback "elberel.default" ("default") and the cache
 * ("cached"). Most scenarios get their own Host and Project, so dwg and cache state don't carry
 * over. A temp project folder is used where persistence matters, and a second Project reloads it.
 * The file also covers local style files versus cloud names, LoadStyle on bad JSON, and the eixo
 * file name round-trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Geometry;
using ElbeRel.Core.Styles;
namespace ElbeRel.Core.Projects;

/// <summary>
/// Self-test for the style selection of Project: the cloud name or file path
/// taken from the project config, the dwg, the alignment file or the default;
/// the cache; local style files versus cloud names; LoadStyle on an invalid
/// file not throwing; and the eixo file name accessors. Uses temporary project
/// folders and an in-memory IProjectHost.
/// </summary>
public static class ProjectStyleSelfTest
{
    /// <summary>
    /// Returns the report lines plus a summary; allPassed is true only when no check failed. The
    /// temp tree is removed in finally.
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

        var tmp = Path.Combine(Path.GetTempPath(), "elberel_style_" + Guid.NewGuid().ToString("N"));
        try
        {
            Directory.CreateDirectory(tmp);

            // --- nothing set ---
            var host = new Host();
            var p = new Project(host);
            // Without defaultIfNoParadigm, nothing set gives "". The next check adds the flag and
            // expects "elberel.default" with source "default".
            Check("nothing set + no default → \"\"", p.GetStyleCloudNameOrFilePath(out _) == "");
            Check("IsThereParadigm false", !p.IsThereParadigm());
            Check("nothing set + default → elberel.default",
                p.GetStyleCloudNameOrFilePath(out string src0, defaultIfNoParadigm: true) == "elberel.default"
                && src0 == "default", $"got {src0}");

            // --- dwg fallback (elberel.dwg.style) ---
            var host2 = new Host();
            host2.WriteDwgConfigItem("elberel.dwg.style", "urbanStyle");
            var p2 = new Project(host2);
            // host2 has no project folder, so the dwg key is the only source and the label is
            // "dwg".
            Check("dwg style fallback", p2.GetStyleCloudNameOrFilePath(out string src1) == "urbanStyle" && src1 == "dwg", $"got {src1}");

            // --- Set -> project config -> Get (real folder) ---
            string projA = Path.Combine(tmp, "ProjA");
            Directory.CreateDirectory(projA);
            var hostA = new Host();
            var p3 = new Project(hostA);
            p3.SetProjectFolder(projA);
            // Written through the folder set on the line before, which lets p4 reload it from
            // disk.
            p3.SetStyleByCloudNameOrFilePath("dnit.brlegal2");
            Check("project config paradigm", p3.GetStyleCloudNameOrFilePath(out string src2, defaultIfNoParadigm: true) == "dnit.brlegal2" && src2 == "project", $"got {src2}");
            Check("IsThereParadigm true once set", p3.IsThereParadigm());
            var p4 = new Project(hostA);
            p4.SetProjectFolder(projA);
            Check("paradigm persists across reload", p4.GetStyleCloudNameOrFilePath(out _, defaultIfNoParadigm: true) == "dnit.brlegal2");

            // --- eixo file paradigm (no project paradigm) ---
            string projB = Path.Combine(tmp, "ProjB");
            Directory.CreateDirectory(projB);
            string eixoPath = Path.Combine(projB, "eixo.elberel");
            // Same alignment JSON shape as the coordsys test, but the Curve property here is
            // ElbeRel.Paradigm.
            File.WriteAllText(eixoPath,
                "{\"Geometry\":[{\"Object\":\"Curve\",\"Properties\":{\"ElbeRel.Paradigm\":\"eixo.style\"}," +
                "\"CurveElement\":[{\"Object\":\"CurveElement\",\"Properties\":{},\"Coordinates\":[[0,0,0],[10,0,0]]}]}]}");
            var hostB = new Host();
            var pB = new Project(hostB);
            pB.SetProjectFolder(projB);
            // The name is written after SetProjectFolder. The check expects it to be joined to
            // projB to reach eixoPath.
            hostB.WriteDwgConfigItem("ElbeRel.Alignment.Name", "eixo.elberel"); // NAME; resolver must mount the path
            Check("eixo paradigm resolves (no project paradigm)",
                  pB.GetStyleCloudNameOrFilePath(out string src3, defaultIfNoParadigm: true) == "eixo.style" && src3 == "alignment", $"got {src3}");
            // useCached path returns the cached value + source "cached"
            pB.GetStyleCloudNameOrFilePath(out _, useCached: true, defaultIfNoParadigm: true);
            Check("useCached returns cached value", pB.GetStyleCloudNameOrFilePath(out string src4, useCached: true, defaultIfNoParadigm: true) == "eixo.style" && src4 == "cached", $"got {src4}");
            // Changing the paradigm clears the cache
            pB.SetStyleByCloudNameOrFilePath("other.style");
            // useCached is still true, so getting "other.style" rather than the cached
            // "eixo.style" shows Set dropped the cache.
            Check("Set clears cache → reads new", pB.GetStyleCloudNameOrFilePath(out _, useCached: true, defaultIfNoParadigm: true) == "other.style");

            // --- local style file vs cloud name ---
            string badPath = Path.Combine(tmp, "myproj.capstyle");
            // The file exists but is not valid style JSON. It drives both the local-file checks
            // and the LoadStyle check.
            File.WriteAllText(badPath, "{ not a valid style }");
            var hostC = new Host();
            var pC = new Project(hostC);
            // pC has no project folder, so the stored value is the absolute <tmp>\myproj.capstyle.
            pC.SetStyleByCloudNameOrFilePath(badPath);
            Check("IsParadigmLocal true for existing file", pC.IsParadigmLocal());
            // For a local file, GetStyleName is expected to strip the directory and keep the
            // extension.
            Check("GetStyleName → file name", pC.GetStyleName() == "myproj.capstyle", $"got {pC.GetStyleName()}");
            var hostD = new Host();
            var pD = new Project(hostD);
            // No file by this name exists, so it is expected to count as a cloud name, and
            // GetStyleName returns it unchanged.
            pD.SetStyleByCloudNameOrFilePath("cloud.name");
            Check("IsParadigmLocal false for cloud name", !pD.IsParadigmLocal());
            Check("GetStyleName → cloud name", pD.GetStyleName() == "cloud.name");

            // --- LoadStyle never throws on an INVALID/incomplete file ---
            CapStyle? loaded = null; bool threw = false;
            // threw separates an exception from a null result, so the check can require null with
            // no throw.
            try { loaded = pC.LoadStyle(false); } catch { threw = true; }
            Check("LoadStyle local invalid → null, no throw", !threw && loaded == null);

            // --- SetEixoFileName round-trip ---
            var hostE = new Host();
            var pE = new Project(hostE);
            // Round-trips through a host with no project folder set.
            Check("SetEixoFileName round-trip", pE.SetEixoFileName("road.elberel") && pE.GetEixoFileName() == "road.elberel");
        }
        finally { try { Directory.Delete(tmp, true); } catch { } }

        allPassed = fail == 0;
        lines.Add($"---- {pass} passed, {fail} failed ----");
        return lines;
    }

    /// <summary>
    /// Only the dwg dictionary holds state. LibraryLocalPath and the dwg path and name are "", the
    /// flags are false, DrawCurve returns 0 and conversions fail.
    /// </summary>
    private sealed class Host : IProjectHost
    {
        private readonly Dictionary<string, string> _dwg = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public string ReadDwgConfigItem(string key) => _dwg.TryGetValue(key, out var v) ? v : "";
        public bool WriteDwgConfigItem(string key, string value) { _dwg[key] = value; return true; }
        public IReadOnlyDictionary<string, string> ReadAllDwgConfigItems() => _dwg;
        public string LibraryLocalPath => "";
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
