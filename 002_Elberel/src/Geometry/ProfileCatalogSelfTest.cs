/*
 * Checks ProfileCatalog's profile table: the total count, lookup by key (case-insensitive, null
 * for unknown) and by display name, and each profile's MenuGroup and DriveLeft values. It also
 * checks the sizes and members of the Filter presets. Count wraps Filter, so each preset size
 * takes one call. Unknown or blank preset names are expected to return the whole catalogue of 23.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRel.Core.Profiles;

namespace Geometry
{
    /// <summary>Headless checks for <see cref="ProfileCatalog"/>: the lookups, each profile's
    /// desktop CUIx MENUGROUP, the drive side and the filter presets.</summary>
    public static class ProfileCatalogSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>(); int pass = 0, fail = 0;

            Check("all: 23 profiles", ProfileCatalog.All.Count == 23, $"got {ProfileCatalog.All.Count}",
                ref lines, ref pass, ref fail);

            // ByKey may return null. The ?. operator turns a missing profile into a failed
            // comparison and a FAIL line rather than a NullReferenceException.
            Check("byKey: brazil → Brasil", ProfileCatalog.ByKey("brazil")?.DisplayName == "Brasil", "",
                ref lines, ref pass, ref fail);
            Check("byKey: case-insensitive", ProfileCatalog.ByKey("BRAZIL") != null, "",
                ref lines, ref pass, ref fail);
            Check("byKey: unknown → null", ProfileCatalog.ByKey("atlantis") == null, "",
                ref lines, ref pass, ref fail);
            Check("byDisplayName: Brasil → brazil", ProfileCatalog.ByDisplayName("Brasil")?.Key == "brazil", "",
                ref lines, ref pass, ref fail);

            // — the per-culture CUIx MENUGROUP (keyword-driven desktop menus) —
            Check("cuix: brazil menugroup", ProfileCatalog.ByKey("brazil")?.MenuGroup == "ELBEREL-BR", "",
                ref lines, ref pass, ref fail);
            Check("cuix: uk menugroup", ProfileCatalog.ByKey("uk")?.MenuGroup == "ELBEREL-UK", "",
                ref lines, ref pass, ref fail);
            Check("cuix: generic menugroup", ProfileCatalog.ByKey("generic")?.MenuGroup == "ELBEREL", "",
                ref lines, ref pass, ref fail);

            // Drive side.
            Check("drive: UK drives left", ProfileCatalog.ByKey("uk")?.DriveLeft == true, "",
                ref lines, ref pass, ref fail);
            Check("drive: Brasil drives right", ProfileCatalog.ByKey("brazil")?.DriveLeft == false, "",
                ref lines, ref pass, ref fail);

            // — the filter presets —
            Check("filter: Portuguese Speaker = 4", Count("Portuguese Speaker") == 4,
                $"got {Count("Portuguese Speaker")}", ref lines, ref pass, ref fail);
            Check("filter: Spanish America = 10", Count("Spanish America") == 10,
                $"got {Count("Spanish America")}", ref lines, ref pass, ref fail);
            Check("filter: Americas = 12", Count("Americas") == 12,
                $"got {Count("Americas")}", ref lines, ref pass, ref fail);
            Check("filter: Europe = 4", Count("Europe") == 4, "",
                ref lines, ref pass, ref fail);
            Check("filter: Africa = 3", Count("Africa") == 3, "",
                ref lines, ref pass, ref fail);
            Check("filter: Asia = 1", Count("Asia") == 1, "",
                ref lines, ref pass, ref fail);
            Check("filter: Oceania = 0", Count("Oceania") == 0, "",
                ref lines, ref pass, ref fail);
            Check("filter: Generic ones = 3", Count("Generic ones") == 3, "",
                ref lines, ref pass, ref fail);
            Check("filter: All = 23", Count("All") == 23, "",
                ref lines, ref pass, ref fail);
            // A name that matches no preset, and the empty string, both fall back to the full
            // list.
            Check("filter: unknown → all", Count("Mars") == 23, "", ref lines, ref pass, ref fail);
            Check("filter: blank → all", Count("") == 23, "", ref lines, ref pass, ref fail);

            // Portuguese Speaker holds Brazil and Angola, not Spain.
            var pt = ProfileCatalog.Filter("Portuguese Speaker").Select(p => p.Key).ToList();
            Check("Portuguese contains brazil+angola",
                pt.Contains("brazil") && pt.Contains("angola") && !pt.Contains("spain"),
                "", ref lines, ref pass, ref fail);

            // Americas adds USA + Brazil on top of the Spanish-American list.
            var am = ProfileCatalog.Filter("Americas").Select(p => p.Key).ToList();
            // Americas is expected to be Spanish America's 10 plus usa and brazil, making 12. peru
            // is sampled as one Spanish-American entry.
            Check("Americas adds usa + brazil to Spanish-America",
                am.Contains("usa") && am.Contains("brazil") && am.Contains("peru"),
                "", ref lines, ref pass, ref fail);

            allPassed = fail == 0;
            // The summary is inserted at index 0 after all checks, so it heads the list.
            lines.Insert(0, $"{nameof(ProfileCatalogSelfTest)}: {pass} passed, {fail} failed");
            return lines;
        }

        static void Check(string name, bool ok, string detail, ref List<string> lines, ref int pass, ref int fail)
        { if (ok) pass++; else fail++; lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}"); }

        internal static int Count(string preset) => ProfileCatalog.Filter(preset).Count;
    }
}
