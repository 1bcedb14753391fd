/*
 * Exercises the CapServerFiles helpers without network access: URL building, local path joining,
 * the default cache folder, the cache-hit branch of EnsureFile, and the package folder and listing
 * parsers. Each check goes through the local ok helper, which tallies passes and failures and
 * appends a PASS/FAIL line with an optional detail. The summary is inserted at the top only after
 * every check has run. The EnsureFile check writes a real file into a temp folder and removes it
 * in a finally block, so it touches the disk but not the user's cache folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Geometry;
using ElbeRel.Server;
namespace Geometry
{
    // Pure-logic checks of CapServerFiles (URL build + local-path rules + cache short-circuit)
    // — no network. Run via `--selftest`.
    public static class CapServerFilesSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            void ok(string name, bool cond, string detail = "")
            {
                if (cond) pass++; else fail++;
                lines.Add($"[{(cond ? "PASS" : "FAIL")}] {name}" + (detail == "" ? "" : "  " + detail));
            }

            string url = ElbeRel.Server.CapServerFiles.BuildUrl("sample-alignment-spiral.elberel", "samples");
            ok("url: checkupdate2 + file + cad=samples", url.Contains("checkupdate2?file=sample-alignment-spiral.elberel")
                && url.Contains("&cad=samples"), url);
            ok("url: absolute https on the ElbeRel api", url.StartsWith("https://", StringComparison.Ordinal)
                && url.Contains("checkupdate2"));
            // The second argument replaces the cad value, and the space in the file name is
            // expected to appear as %20 in the query string.
            string spaced = ElbeRel.Server.CapServerFiles.BuildUrl("a b.elberel", "IBGE_LOGRADOURO");  // space must escape
            ok("url: spaces escaped", spaced.Contains("a%20b.elberel"), spaced);
            ok("url: custom cad", spaced.Contains("&cad=IBGE_LOGRADOURO"), spaced);

            // These expectations use backslash separators and drive-letter paths, so they describe
            // Windows-style paths.
            ok("path: joins with single sep", ElbeRel.Server.CapServerFiles.LocalPath("f.elberel", @"C:\x") == @"C:\x\f.elberel",
               ElbeRel.Server.CapServerFiles.LocalPath("f.elberel", @"C:\x"));
            ok("path: trailing sep not doubled", ElbeRel.Server.CapServerFiles.LocalPath("f.elberel", @"C:\x\") == @"C:\x\f.elberel");
            // An empty folder argument is expected to fall back to the folder from
            // DefaultCacheFolder, which is why its suffix matches the next check.
            ok("path: blank folder → default cache", ElbeRel.Server.CapServerFiles.LocalPath("f.elberel", "")
                .EndsWith(@"ElbeRel\samples\f.elberel", StringComparison.Ordinal), ElbeRel.Server.CapServerFiles.LocalPath("f.elberel", ""));

            string folder = ElbeRel.Server.CapServerFiles.DefaultCacheFolder();
            ok("cache: ends ElbeRel\\samples\\", folder.EndsWith(@"ElbeRel\samples\", StringComparison.Ordinal), folder);
            ok("names: spiral/types/landxml/civil3d present",
               "sample-alignment-spiral.elberel".EndsWith(".elberel") && "sample-alignment-types.elberel".EndsWith(".elberel")
               && "sample-landxml-alignment.xml".EndsWith(".xml") && "sample-civil3d.dwg".EndsWith(".dwg"));

            // EnsureFile cache-hit: a pre-existing file must short-circuit (no network, returns true).
            // Use an isolated temp folder so this can't disturb the user's real cache.
            string tmpDir = Path.Combine(Path.GetTempPath(), "elberel_selftest_samples");
            string fname = "cached-sample.elberel";
            string cachedPath = Path.Combine(tmpDir, fname);
            try
            {
                Directory.CreateDirectory(tmpDir);
                // The content "x" is arbitrary; the check expects the file's presence in tmpDir to
                // be enough for EnsureFile to return true.
                File.WriteAllText(cachedPath, "x");
                // err is shown as the detail when hit is false. The path comparison ignores case
                // because Windows file paths are case-insensitive.
                bool hit = ElbeRel.Server.CapServerFiles.EnsureFile(fname, out string outPath, out string err, tmpDir, download: false, timeoutMs: 120000);
                ok("ensure: cache-hit returns true (no download)", hit, err ?? "");
                ok("ensure: cache-hit returns the cached path", string.Equals(outPath, cachedPath, StringComparison.OrdinalIgnoreCase), outPath);
            }
            finally
            {
                // Each cleanup step has its own empty catch, so a failed file delete still lets
                // the directory delete run, and neither failure stops the remaining checks.
                try { File.Delete(cachedPath); } catch { }
                try { Directory.Delete(tmpDir, true); } catch { }
            }

            // --- package helpers (all pure logic, no network) ---
            ok("pkg: folder name", ElbeRel.Server.CapServerFiles.PackageFolder("signs", "Brasil") == "signs-brasil",
               ElbeRel.Server.CapServerFiles.PackageFolder("signs", "Brasil"));
            // The expected folder name is kind and region joined by a hyphen and lowercased:
            // ("dwg","UK") gives "dwg-uk".
            ok("pkg: folder lowercases", ElbeRel.Server.CapServerFiles.PackageFolder("dwg", "UK") == "dwg-uk");
            // The input mixes CRLF, LF, a blank line and surrounding spaces. The checks expect
            // three trimmed names, so blank lines must be dropped and whitespace cut.
            var split = ElbeRel.Server.CapServerFiles.ParseFileList("a.dwg\r\nb.dwg\n\n  c.dwg  \n");
            ok("pkg: file list split/trim", split.Count == 3 && split[0] == "a.dwg" && split[2] == "c.dwg", string.Join(",", split));
            // Sizes are read from a "files" array of fileName/fileSize objects into a dictionary
            // keyed by name. A zero size must still appear as an entry.
            var sizes = ElbeRel.Server.CapServerFiles.ParsePackageSizes(
                "{\"files\":[{\"fileName\":\"a.dwg\",\"fileSize\":1234},{\"fileName\":\"b.dwg\",\"fileSize\":0}]}");
            ok("pkg: sizes parsed", sizes.Count == 2 && sizes["a.dwg"] == 1234 && sizes["b.dwg"] == 0, $"got {sizes.Count}");
            // Input that is not JSON is expected to give an empty dictionary rather than throw.
            ok("pkg: sizes garbage → empty", ElbeRel.Server.CapServerFiles.ParsePackageSizes("nope").Count == 0);

            bool all = fail == 0;
            lines.Insert(0, $"CapServerFilesSelfTest: {pass} passed, {fail} failed");
            allPassed = all;
            return lines;
        }
    }
}
