/*
 * Builds a static catalog of coordinate reference systems, keyed by EPSG code, and serves it to a
 * picker through country filtering, free-text search and lookup. BuildCatalog collects entries
 * written by hand and from two generators: AddUtmRange covers runs of consecutive UTM zone codes,
 * and AddWorldUtm derives WGS 84 zones from country longitude extents. MergeByEpsg then collapses
 * repeated codes into one entry whose countries and tags are unioned. The merged list is stored in
 * _catalog by the type initializer, and every public query reads that same list without changing
 * it. Get is the bridge to DotSpatial and asks ProjectionInfo.FromEpsgCode only for codes present
 * in the catalog.
 */
using System;
// Coordinate reference system picker. A curated + searchable list of EPSG
// codes grouped by region, each with datum and a country/region tag so it can
// be filtered by country, trimmed for the projects Elberel actually serves.
// Definitions are resolved by DotSpatial.Projections through
// ProjectionInfo.FromEpsgCode.
using System.Collections.Generic;
using System.Linq;
using DotSpatial.Projections;

namespace Elberel.Core.Coordinates
{
    public static class CoordinateSystemRegistry
    {
        // Country tag used by the picker's filter.
        private static readonly string[] Brazil = { "brazil" };

        /// <summary>
        /// One catalog entry. Every property is set in the constructor except Search, which is
        /// computed later, on first read.
        /// </summary>
        public class CoordinateSystemInfo
        {
            public int Epsg { get; }
            public string Name { get; }
            public string Group { get; }
            public string Datum { get; }
            public IReadOnlyList<string> Countries { get; }
            public IReadOnlyList<string> Tags { get; }

            /// <summary>
            /// Backing cache for Search; it stays null until the first read, then holds the
            /// lowercased joined text.
            /// </summary>
            private string _search;
            /// <summary>
            /// Built on first access and reused, so repeated Find calls only pay for the substring
            /// checks.
            /// </summary>
            public string Search => _search ??= BuildSearch();

            /// <summary>
            /// A null datum, countries or tags argument becomes an empty string or empty array.
            /// This lets BuildSearch, MergeByEpsg and the LINQ queries join and enumerate them
            /// without null checks. The arrays passed in are stored as given, so one array such as
            /// Brazil is shared by many entries.
            /// </summary>
            public CoordinateSystemInfo(int epsg, string name, string group,
                string datum = null, string[] countries = null, string[] tags = null)
            {
                Epsg = epsg;
                Name = name;
                Group = group;
                Datum = datum ?? "";
                Countries = countries ?? Array.Empty<string>();
                Tags = tags ?? Array.Empty<string>();
            }

            private string BuildSearch()
            {
                var parts = new List<string> { Name, Group, Datum, Epsg.ToString() };
                parts.AddRange(Countries);
                parts.AddRange(Tags);
                // Fields are joined with single spaces and lowercased with the invariant culture,
                // matching the lowercasing Find applies to the query. For SIRGAS zone 23S (EPSG
                // 31983) the result is "sirgas 2000 / utm 23s utm sirgas 2000 sirgas 2000 31983
                // brazil sirgas utm official".
                return string.Join(" ", parts).ToLowerInvariant();
            }
        }

        /// <summary>
        /// Entries are appended in display order, and the same EPSG code may be added more than
        /// once, for example the WGS 84 north zones added for Brazil here and again by AddWorldUtm.
        /// The final MergeByEpsg call reduces the raw list to one entry per code, keeping the
        /// first-added name, group and datum.
        /// </summary>
        private static List<CoordinateSystemInfo> BuildCatalog()
        {
            var list = new List<CoordinateSystemInfo>();

            // ---- World / geographic ------------------------------------------
            list.Add(new CoordinateSystemInfo(4326, "WGS 84",
                "Geographic", "WGS 84", new[] { "global" }, new[] { "geographic", "gps" }));
            // This entry and its two neighbours use the group "Geographic", which ByCountry
            // filters out. They therefore surface only through List and Find.
            list.Add(new CoordinateSystemInfo(4674, "SIRGAS 2000",
                "Geographic", "SIRGAS 2000", Brazil, new[] { "geographic", "sirgas" }));
            list.Add(new CoordinateSystemInfo(4618, "SAD 69 (legacy)",
                "Geographic", "SAD 69", Brazil, new[] { "geographic", "sad69", "legacy" }));

            // ---- SIRGAS 2000 / UTM zones (Brazil) -----------------------------
            string[] sirgasTags = { "sirgas", "utm", "official" };
            // Each tuple becomes one entry through a single-zone AddUtmRange call, so every zone
            // can carry its own country list. South zones add to base 31960 and north zones to
            // 31954: (23, true) gives 31983 and (22, false) gives 31976.
            var sirgasZones = new (int Zone, bool South, string[] Countries)[]
            {
                (17, true,  new[] { "brazil", "peru", "ecuador" }),
                (18, true,  new[] { "brazil", "argentina", "chile", "peru", "ecuador", "bolivia" }),
                (19, true,  new[] { "brazil", "argentina", "chile", "peru", "bolivia" }),
                (20, true,  new[] { "brazil", "argentina", "bolivia", "paraguay", "chile" }),
                (21, true,  new[] { "brazil", "argentina", "bolivia", "paraguay", "uruguay" }),
                (22, true,  new[] { "brazil", "argentina", "uruguay" }),
                (23, true,  new[] { "brazil" }),
                (24, true,  new[] { "brazil" }),
                (25, true,  new[] { "brazil" }),
                (17, false, new[] { "colombia", "ecuador" }),
                (18, false, new[] { "colombia", "venezuela" }),
                (19, false, new[] { "colombia", "venezuela" }),
                (20, false, new[] { "venezuela", "guyana" }),
                (21, false, new[] { "venezuela", "guyana", "suriname" }),
                (22, false, new[] { "brazil", "guyana", "suriname", "french guiana" }),
            };
            // The zone is passed as both zoneLo and zoneHi, so each call adds exactly one entry.
            foreach (var (zone, south, countries) in sirgasZones)
                AddUtmRange(list, "UTM SIRGAS 2000", "SIRGAS 2000", south ? 31960 : 31954,
                    zone, zone, south, countries, sirgasTags);

            // ---- SAD 69 / UTM (Brazil - legacy) -------------------------------
            string[] sadTags = { "sad69", "utm", "legacy" };
            // The range is inclusive: 29170 + 17..25 gives EPSG 29187 to 29195, nine south-zone
            // entries all tagged Brazil.
            AddUtmRange(list, "UTM SAD 69", "SAD 69",
                29170, 17, 25, true, Brazil, sadTags);
            // 29150 + 18..22 gives 29168 to 29172 for the north zones.
            AddUtmRange(list, "UTM SAD 69", "SAD 69",
                29150, 18, 22, false, Brazil, sadTags);

            // Corrego Alegre 1970-72 - different datum from SIRGAS/SAD 69,
            // still used in legacy Brazilian cadastral data; zones 23-24.
            AddUtmRange(list, "UTM Corrego Alegre", "Corrego Alegre 1970-72",
                22500, 23, 24, true, Brazil, new[] { "corrego", "utm", "legacy" });

            // WGS 84 / UTM zone z{XX}N   EPSG :326XX north   \  still
            // WGS 84 / UTM zone z{XX}S   EPSG :327XX south   /  common for GPS work
            string[] wgsTags = { "wgs84", "utm", "gps" };
            // 32700 + 17..25 gives 32717 to 32725, all south.
            AddUtmRange(list, "UTM WGS 84", "WGS 84", 32700, 17, 25, true, Brazil, wgsTags);
            // 32600 + 11..22 gives 32611 to 32622. AddWorldUtm generates each of these codes
            // again, since Canada alone spans zones 7 to 22. Because these calls run first, their
            // names (such as "WGS 84 / UTM 18N") and the group "UTM WGS 84" are the ones kept by
            // MergeByEpsg.
            AddUtmRange(list, "UTM WGS 84", "WGS 84", 32600, 11, 22, false, Brazil, wgsTags);

            // ---- MAGNA-SIRGAS / Colombia --------------------------------------
            string[] colombia = { "colombia" };
            string[] colTags = { "magna", "sirgas", "official" };
            list.Add(new CoordinateSystemInfo(3114, "MAGNA-SIRGAS / Colombia Far West zone",
                "MAGNA-SIRGAS Colombia", "MAGNA-SIRGAS", colombia, colTags));
            list.Add(new CoordinateSystemInfo(3115, "MAGNA-SIRGAS / Colombia West zone",
                "MAGNA-SIRGAS Colombia", "MAGNA-SIRGAS", colombia, colTags));
            list.Add(new CoordinateSystemInfo(3116, "MAGNA-SIRGAS / Colombia Bogota zone",
                "MAGNA-SIRGAS Colombia", "MAGNA-SIRGAS", colombia, colTags));
            list.Add(new CoordinateSystemInfo(3117, "MAGNA-SIRGAS / Colombia East Central zone",
                "MAGNA-SIRGAS Colombia", "MAGNA-SIRGAS", colombia, colTags));
            list.Add(new CoordinateSystemInfo(3118, "MAGNA-SIRGAS / Colombia East zone",
                "MAGNA-SIRGAS Colombia", "MAGNA-SIRGAS", colombia, colTags));

            // ---- POSGAR 2007 / Argentina --------------------------------------
            string[] argentina = { "argentina" };
            string[] argTags = { "posgar", "gausskruger", "official" };
            // 5342 + z for z = 1..7 gives EPSG 5343 to 5349, with the zone number appearing only
            // in the name.
            for (int z = 1; z <= 7; z++)
                list.Add(new CoordinateSystemInfo(5342 + z,
                    $"POSGAR 2007 / Argentina zone {z}", "POSGAR 2007 Argentina", "POSGAR 2007",
                    argentina, argTags));

            // ---- REGVEN / UTM (Venezuela) -------------------------------------
            string[] venezuela = { "venezuela" };
            string[] venTags = { "regven", "utm", "official" };
            list.Add(new CoordinateSystemInfo(2201, "REGVEN / UTM zone 18N",
                "REGVEN Venezuela", "REGVEN", venezuela, venTags));
            list.Add(new CoordinateSystemInfo(2202, "REGVEN / UTM zone 19N",
                "REGVEN Venezuela", "REGVEN", venezuela, venTags));
            list.Add(new CoordinateSystemInfo(2203, "REGVEN / UTM zone 20N",
                "REGVEN Venezuela", "REGVEN", venezuela, venTags));

            // ---- PSAD56 / UTM (Venezuela, Colombia, Peru, Ecuador, Chile,
            //                    Bolivia, Argentina) -----------------------------
            string[] psad = { "psad56", "utm", "legacy" };
            // As with the SIRGAS table, there is one entry per tuple. South zones add to 24860 and
            // north zones to 24800, so (17, false) gives 24817 and (17, true) gives 24877.
            var psadZones = new (int Zone, bool South, string[] Countries)[]
            {
                (17, false, new[] { "colombia", "ecuador" }),
                (18, false, new[] { "colombia", "venezuela" }),
                (19, false, new[] { "venezuela" }),
                (20, false, new[] { "venezuela" }),
                (21, false, new[] { "venezuela" }),
                (17, true,  new[] { "peru", "ecuador", "chile" }),
                (18, true,  new[] { "peru", "chile", "bolivia" }),
                (19, true,  new[] { "peru", "chile", "bolivia" }),
                (20, true,  new[] { "chile", "bolivia", "argentina" }),
                (21, true,  new[] { "chile", "bolivia", "argentina" }),
            };
            foreach (var (zone, south, countries) in psadZones)
                AddUtmRange(list, "UTM PSAD 1956", "PSAD 1956", south ? 24860 : 24800,
                    zone, zone, south, countries, psad);

            // 24700 + 18..20 gives 24718 to 24720, all north zones.
            AddUtmRange(list, "La Canoa (Venezuela)", "La Canoa", 24700, 18, 20, false,
                venezuela, new[] { "lacanoa", "psad56", "utm", "legacy" });

            // ---- SIRGAS 2000 / Brazil (national coverage alternatives) ---------
            list.Add(new CoordinateSystemInfo(5880, "SIRGAS 2000 / Brazil Polyconic",
                "Brazil Polyconic", "SIRGAS 2000", Brazil,
                new[] { "sirgas", "polyconic", "official", "national" }));

            // ---- POSGAR 94 (legacy Argentina) ----------------------------------
            for (int z = 1; z <= 7; z++)
                list.Add(new CoordinateSystemInfo(22180 + z, $"POSGAR 94 / Argentina zone {z}",
                    "POSGAR 94 Argentina", "POSGAR 94", argentina,
                    new[] { "posgar", "gausskruger", "legacy" }));

            // ---- Campo Inchauspe (legacy Argentina) -----------------------------
            for (int z = 1; z <= 7; z++)
                list.Add(new CoordinateSystemInfo(22190 + z, $"Campo Inchauspe / Argentina zone {z}",
                    "Campo Inchauspe Argentina", "Campo Inchauspe", argentina,
                    new[] { "campoinchauspe", "gausskruger", "legacy" }));

            // ---- French Guiana / Hito XVIII ------------------------------------
            string[] guiana = { "french guiana" };
            list.Add(new CoordinateSystemInfo(2972, "RGFG95 / UTM zone 22N",
                "RGFG95 French Guiana", "RGFG95", guiana,
                new[] { "rgfg95", "utm", "official" }));
            list.Add(new CoordinateSystemInfo(2971, "CSG67 / UTM zone 22N",
                "CSG67 French Guiana", "CSG67", guiana,
                new[] { "csg67", "utm", "legacy" }));
            // Tagged with two countries, so this entry appears under both chile and argentina in
            // ByCountry.
            list.Add(new CoordinateSystemInfo(2084, "Hito XVIII 1963 / UTM zone 19S",
                "Hito XVIII 1963", "Hito XVIII 1963", new[] { "chile", "argentina" },
                new[] { "hito", "utm", "legacy" }));

            // ---- ETRS89 / UTM -- Europe (continental; official for Portugal,
            //        Spain, France, Italy, Germany, Poland, etc.) -----------------
            string[] etrs89 = { "etrs89", "utm", "official" };
            // ETRS89 zones here are northern only, and 25800 + zone gives 25828 to 25838. Every
            // tuple includes "europe" among its countries, which is what makes "europe" appear in
            // the region part of CountriesAndRegions and lets ByCountry("europe") return these
            // zones.
            var etrsZones = new (int Zone, string[] Countries)[]
            {
                (28, new[] { "europe", "portugal", "spain" }),
                (29, new[] { "europe", "portugal", "spain" }),
                (30, new[] { "europe", "spain", "portugal", "france", "united kingdom" }),
                (31, new[] { "europe", "spain", "france" }),
                (32, new[] { "europe", "france", "germany", "italy", "norway" }),
                (33, new[] { "europe", "germany", "italy", "norway" }),
                (34, new[] { "europe", "serbia", "poland", "greece" }),
                (35, new[] { "europe", "greece", "finland" }),
                (36, new[] { "europe", "finland", "turkey" }),
                (37, new[] { "europe", "turkey" }),
                (38, new[] { "europe", "turkey" }),
            };
            foreach (var (zone, countries) in etrsZones)
                AddUtmRange(list, "UTM ETRS89 (Europe)", "ETRS89", 25800, zone, zone, false,
                    countries, etrs89);

            // ---- Portugal-specific legacy systems (alongside ETRS89) ------------
            string[] pt = { "portugal" };
            // These Portugal entries sit alongside ETRS89 zones 28 to 30 and the world WGS 84 zone
            // 29, all tagged portugal, so ByCountry("portugal") lists them together.
            list.Add(new CoordinateSystemInfo(3763, "ETRS89 / Portugal TM06",
                "Portugal TM06", "ETRS89", pt,
                new[] { "etrs89", "tm", "official", "national" }));
            list.Add(new CoordinateSystemInfo(27493, "Datum 73 / Modified Portuguese Grid",
                "Portugal (legacy)", "Datum 73", pt,
                new[] { "datum73", "tm", "legacy" }));
            list.Add(new CoordinateSystemInfo(20790, "Lisbon / Portuguese National Grid",
                "Portugal (legacy)", "Lisbon", pt,
                new[] { "lisbon", "gausskruger", "legacy" }));
            list.Add(new CoordinateSystemInfo(5016, "PTRA08 / UTM zone 28N (Madeira)",
                "Portugal (islands)", "PTRA08", pt,
                new[] { "ptra08", "utm", "madeira", "official" }));

            // ---- Spain / Canary Islands -----------------------------------------
            string[] spain = { "spain" };
            // 23000 + 29..31 gives 23029 to 23031.
            AddUtmRange(list, "UTM ED50 (Spain)", "ED50", 23000, 29, 31, false, spain,
                new[] { "ed50", "utm", "legacy" });
            list.Add(new CoordinateSystemInfo(4082, "REGCAN95 / UTM zone 27N (Canary Is.)",
                "Spain (Canary Is.)", "REGCAN95", spain,
                new[] { "regcan95", "utm", "canary", "official" }));
            list.Add(new CoordinateSystemInfo(4083, "REGCAN95 / UTM zone 28N (Canary Is.)",
                "Spain (Canary Is.)", "REGCAN95", spain,
                new[] { "regcan95", "utm", "canary", "official" }));

            // ---- Serbia ---------------------------------------------------------
            list.Add(new CoordinateSystemInfo(6316, "MGI 1901 / Balkans zone 7",
                "Serbia", "MGI 1901", new[] { "serbia" },
                new[] { "mgi", "balkans", "gausskruger", "official", "national" }));

            // ---- Uganda / Angola ------------------------------------------------
            string[] uganda = { "uganda" };
            // Arc 1960 is added for both hemispheres with the same zones, countries and tags. The
            // north codes are 21095 and 21096, and the south codes are 21035 and 21036.
            string[] uganTags = { "arc1960", "utm", "official", "national" };
            AddUtmRange(list, "UTM Arc 1960 (Uganda)", "Arc 1960", 21060, 35, 36, false, uganda, uganTags);
            AddUtmRange(list, "UTM Arc 1960 (Uganda)", "Arc 1960", 21000, 35, 36, true, uganda, uganTags);
            // 22000 + 32..33 gives 22032 and 22033, both south.
            AddUtmRange(list, "UTM Camacupa (Angola)", "Camacupa 1948", 22000, 32, 33, true,
                new[] { "angola" }, new[] { "camacupa", "utm", "official", "national" });

            // ---- NAD83 / UTM -- US / Canada, all 22 zones ----------------------
            string[] nad83 = { "nad83", "utm", "official" };
            // One single-zone call per tuple at 26900 + zone, giving 26901 to 26922.
            var nad83Zones = new (int Zone, string[] Countries)[]
            {
                (1,  new[] { "united states" }),
                (2,  new[] { "united states" }),
                (3,  new[] { "united states" }),
                (4,  new[] { "united states" }),
                (5,  new[] { "united states" }),
                (6,  new[] { "united states", "canada" }),
                (7,  new[] { "united states", "canada" }),
                (8,  new[] { "united states", "canada" }),
                (9,  new[] { "united states", "canada" }),
                (10, new[] { "united states", "canada" }),
                (11, new[] { "united states", "canada" }),
                (12, new[] { "united states", "canada" }),
                (13, new[] { "united states", "canada" }),
                (14, new[] { "united states", "canada" }),
                (15, new[] { "united states", "canada" }),
                (16, new[] { "united states", "canada" }),
                (17, new[] { "united states", "canada" }),
                (18, new[] { "united states", "canada" }),
                (19, new[] { "united states", "canada" }),
                (20, new[] { "canada" }),
                (21, new[] { "canada" }),
                (22, new[] { "canada" }),
            };
            foreach (var (zone, countries) in nad83Zones)
                AddUtmRange(list, "UTM NAD83 (N. America)", "NAD83", 26900, zone, zone, false,
                    countries, nad83);

            // ---- Mexico (ITRF2008 / ITRF92) ------------------------------------
            string[] mexico = { "mexico" };
            list.Add(new CoordinateSystemInfo(6372, "Mexico ITRF2008 / LCC (national)",
                "Mexico", "ITRF2008", mexico,
                new[] { "itrf2008", "lcc", "official", "national" }));
            // 6355 + 11..16 gives 6366 to 6371, just below the national LCC entry 6372.
            AddUtmRange(list, "UTM Mexico ITRF2008", "Mexico ITRF2008", 6355, 11, 16, false,
                mexico, new[] { "itrf2008", "utm", "official" });
            // 4473 + 11..16 gives 4484 to 4489.
            AddUtmRange(list, "UTM Mexico ITRF92", "Mexico ITRF92", 4473, 11, 16, false,
                mexico, new[] { "itrf92", "utm", "legacy" });

            // ---- Greenland ------------------------------------------------------
            AddUtmRange(list, "UTM GR96 (Greenland)", "GR96", 3160, 18, 29, false,
                new[] { "greenland" }, new[] { "gr96", "utm", "official", "national" });

            // ---- Costa Rica / Guatemala / El Salvador / Nicaragua ---------------
            // CR05 / CRTM05 is Costa Rica's national grid; the Ocotepeque 1935
            // entries are Lambert Conformal Conic zones.
            string[] costaRica = { "costa rica" };
            list.Add(new CoordinateSystemInfo(5367, "CR05 / CRTM05 (national)",
                "Costa Rica", "CR05", costaRica,
                new[] { "cr05", "crtm05", "tm", "official", "national" }));
            list.Add(new CoordinateSystemInfo(5456, "Ocotepeque 1935 / Costa Rica Norte",
                "Costa Rica (legacy)", "Ocotepeque 1935", costaRica,
                new[] { "ocotepeque", "lambert", "legacy" }));
            list.Add(new CoordinateSystemInfo(5457, "Ocotepeque 1935 / Costa Rica Sur",
                "Costa Rica (legacy)", "Ocotepeque 1935", costaRica,
                new[] { "ocotepeque", "lambert", "legacy" }));
            list.Add(new CoordinateSystemInfo(5459, "Ocotepeque 1935 / Guatemala",
                "Guatemala", "Ocotepeque 1935", new[] { "guatemala" },
                new[] { "ocotepeque", "lambert", "official", "national" }));
            list.Add(new CoordinateSystemInfo(5460, "Ocotepeque 1935 / El Salvador",
                "El Salvador", "Ocotepeque 1935", new[] { "el salvador" },
                new[] { "ocotepeque", "lambert", "official", "national" }));
            list.Add(new CoordinateSystemInfo(5461, "Ocotepeque 1935 / Nicaragua Norte",
                "Nicaragua", "Ocotepeque 1935", new[] { "nicaragua" },
                new[] { "ocotepeque", "lambert", "official" }));
            list.Add(new CoordinateSystemInfo(5462, "Ocotepeque 1935 / Nicaragua Sur",
                "Nicaragua", "Ocotepeque 1935", new[] { "nicaragua" },
                new[] { "ocotepeque", "lambert", "official" }));

            // ---- World UTM (WGS84 / north & south) ------------------------------
            // WGS 84 zones covering the major mapping-practice countries,
            // keyed by EPSG and tagged with every country they cover.
            AddWorldUtm(list);

            // Deduplication runs once over the whole raw list, so repeated codes are merged
            // wherever they were added above.
            return MergeByEpsg(list);
        }

        /// <summary>
        /// Collapses entries that share an EPSG code into one, in the order each code was first
        /// seen. Name, group and datum come from the first entry; countries and tags are unioned in
        /// first-seen order, compared ignoring case. Example: 32618 is added first by the Brazil
        /// WGS 84 range (countries brazil; tags wgs84, utm, gps) and later by AddWorldUtm
        /// (countries canada, panama, united states; tags wgs84, utm, world). The merged entry
        /// keeps the name "WGS 84 / UTM 18N", with countries brazil, canada, panama, united states
        /// and tags wgs84, utm, gps, world.
        /// </summary>
        private static List<CoordinateSystemInfo> MergeByEpsg(List<CoordinateSystemInfo> list)
        {
            // Records first-seen sequence, because the result is rebuilt from this list rather
            // than from dictionary enumeration.
            var order = new List<int>();
            var byEpsg = new Dictionary<int, CoordinateSystemInfo>();
            var countriesByEpsg = new Dictionary<int, List<string>>();
            var tagsByEpsg = new Dictionary<int, List<string>>();
            foreach (var s in list)
            {
                // Only the first entry with a code creates the buckets; later entries contribute
                // only countries and tags.
                if (!byEpsg.ContainsKey(s.Epsg))
                {
                    order.Add(s.Epsg);
                    byEpsg[s.Epsg] = s;
                    countriesByEpsg[s.Epsg] = new List<string>();
                    tagsByEpsg[s.Epsg] = new List<string>();
                }

                // The membership test ignores case, so differently cased spellings of one name
                // count once and the first spelling seen is kept.
                foreach (var c in s.Countries)
                    if (!countriesByEpsg[s.Epsg].Contains(c, StringComparer.OrdinalIgnoreCase))
                        countriesByEpsg[s.Epsg].Add(c);
                foreach (var t in s.Tags)
                    if (!tagsByEpsg[s.Epsg].Contains(t, StringComparer.OrdinalIgnoreCase))
                        tagsByEpsg[s.Epsg].Add(t);
            }

            var result = new List<CoordinateSystemInfo>(order.Count);
            foreach (var epsg in order)
            {
                var orig = byEpsg[epsg];
                // New instances with fresh arrays are built, since the originals' properties are
                // get-only. The merged entry computes its Search text from the unioned lists on
                // first use.
                result.Add(new CoordinateSystemInfo(epsg, orig.Name, orig.Group, orig.Datum,
                    countriesByEpsg[epsg].ToArray(), tagsByEpsg[epsg].ToArray()));
            }
            return result;
        }

        /// <summary>
        /// Adds one entry per zone from zoneLo to zoneHi inclusive, all sharing the given group,
        /// datum, hemisphere and the same countries and tags arrays. A range with zoneLo greater
        /// than zoneHi adds nothing. Names follow "{datum} / UTM {zone}{N|S}", so datum "SAD 69"
        /// with zone 23 south gives "SAD 69 / UTM 23S".
        /// </summary>
        private static void AddUtmRange(List<CoordinateSystemInfo> list, string group, string datum,
            int epsgBase, int zoneLo, int zoneHi, bool south, string[] countries, string[] tags)
        {
            // UTM zone EPSG code = base + zone.
            string hem = south ? "S" : "N";
            // EPSG code is base + zone, for example 31960 + 23 = 31983.
            for (int z = zoneLo; z <= zoneHi; z++)
                list.Add(new CoordinateSystemInfo(epsgBase + z,
                    $"{datum} / UTM {z}{hem}", group, datum, countries, tags));
        }

        // UTM zone number for a longitude.
        private static int ZoneOfLon(double lon) => (int)Math.Floor((lon + 180.0) / 6.0) + 1;

        // One WGS 84 / UTM n(N|S) per zone a country's long. extent spans, tagged
        // with every country that zone covers. Countries are given as
        // (name, west, east, north-hemisphere). The zone EPSG numbers are standard.
        private static void AddWorldUtm(List<CoordinateSystemInfo> list)
        {
            // Each tuple is (country, western longitude, eastern longitude, northern hemisphere).
            // The extents are used only to pick zone numbers, and each country gets zones in a
            // single hemisphere. West must not exceed east, because the zone loop counts upward.
            var countries = new[]
            {
                // western / central Europe
                ("portugal",        -9.5, -6.2, true),
                ("spain",           -9.3,  3.3, true),
                ("france",          -5.0,  8.2, true),
                ("ireland",        -10.5, -6.0, true),
                ("united kingdom",  -8.2,  1.8, true),
                ("netherlands",      3.4,  7.2, true),
                ("belgium",          2.5,  6.4, true),
                ("germany",          5.9, 15.0, true),
                ("switzerland",      6.0, 10.5, true),
                ("italy",            6.6, 18.5, true),
                // central / east Europe
                ("poland",          14.1, 24.2, true),
                ("greece",          19.4, 28.3, true),
                ("norway",           4.6, 31.1, true),
                ("sweden",          11.1, 24.2, true),
                ("finland",         20.6, 31.6, true),
                ("turkey",          26.0, 44.8, true),
                // Africa
                ("morocco",        -13.2, -1.0, true),
                ("algeria",         -8.7, 12.0, true),
                ("egypt",           24.7, 36.9, true),
                ("nigeria",          2.7, 14.7, true),
                ("south africa",    16.3, 32.9, false),
                // Middle east / asia
                ("saudi arabia",    34.5, 55.7, true),
                ("india",           68.1, 97.4, true),
                ("china",           73.5, 134.8, true),
                ("japan",          122.9, 145.8, true),
                ("south korea",    125.0, 129.6, true),
                ("thailand",        97.3, 105.6, true),
                ("vietnam",        102.1, 109.5, true),
                // Americas
                ("united states",  -124.8, -66.9, true),
                ("canada",         -141.0, -52.6, true),
                ("mexico",         -118.4, -86.7, true),
                // Oceania
                ("australia",       112.9, 153.6, false),
                ("new zealand",     166.4, 178.6, false),
                // other
                ("serbia",           18.8, 23.0, true),
                ("angola",           11.6, 24.1, false),
                ("uganda",           29.5, 35.0, true),
                // central america
                ("guatemala",       -92.2, -88.2, true),
                ("belize",         -89.2, -87.8, true),
                ("el salvador",     -90.1, -87.7, true),
                ("honduras",        -89.4, -83.1, true),
                ("nicaragua",       -87.7, -82.6, true),
                ("costa rica",      -85.9, -82.5, true),
                ("panama",          -83.1, -77.1, true),
            };

            // Keyed by the final EPSG code, so a zone shared by several countries becomes one
            // entry. The SortedSet, ordered ignoring case, keeps each zone's countries
            // alphabetical and free of repeats.
            var zones = new Dictionary<int, (string Label, SortedSet<string> Countries)>();
            foreach (var (name, west, east, north) in countries)
            {
                // Zone is floor((lon + 180) / 6) + 1. Portugal's -9.5 gives floor(28.42) + 1 = 29,
                // and -6.2 gives floor(28.97) + 1 = 29, so Portugal contributes zone 29 only.
                // Spain (-9.3 to 3.3) spans zones 29 to 31.
                int zLo = ZoneOfLon(west), zHi = ZoneOfLon(east);
                for (int z = zLo; z <= zHi; z++)
                {
                    // North zones use 32600 + zone and south zones 32700 + zone; Australia (112.9
                    // to 153.6, south) yields 32749 to 32756.
                    int epsg = (north ? 32600 : 32700) + z;
                    // The first country to reach a zone creates its label and set; later countries
                    // only add their names.
                    if (!zones.TryGetValue(epsg, out var v))
                    {
                        v = ($"WGS 84 / UTM zone {z}{(north ? "N" : "S")}",
                             new SortedSet<string>(StringComparer.OrdinalIgnoreCase));
                        zones[epsg] = v;
                    }
                    // v is a copy of the stored tuple, but its Countries field refers to the same
                    // SortedSet. Adding here therefore updates the dictionary's entry without
                    // reassigning it.
                    v.Countries.Add(name);
                }
            }

            // Every world entry gets this tags array and the group "World UTM", unless an earlier
            // entry with the same code wins in MergeByEpsg.
            string[] tags = { "wgs84", "utm", "world" };
            foreach (var kv in zones)
                list.Add(new CoordinateSystemInfo(kv.Key, kv.Value.Label, "World UTM", "WGS 84",
                    kv.Value.Countries.ToArray(), tags));
        }

        /// <summary>
        /// Static field initializers run in textual order, so Brazil, declared above, is already
        /// set when BuildCatalog runs. If this line moved above it, the Brazil entries would
        /// receive null, which the constructor turns into an empty country list. The catalog is
        /// built once, by the type initializer.
        /// </summary>
        private static readonly List<CoordinateSystemInfo> _catalog = BuildCatalog();
        /// <summary>
        /// Names that IsRegion treats as regions, compared ignoring case; CountriesAndRegions sorts
        /// them after the countries.
        /// </summary>
        private static readonly HashSet<string> RegionTags = new(StringComparer.OrdinalIgnoreCase)
            { "global", "europe", "world" };

        // Countries that have a national grid category.
        private static readonly Dictionary<string, string> NationalGridCategories = new(StringComparer.OrdinalIgnoreCase)
        {
            { "australia",  "NationalGridsAustralia" },
            { "canada",     "NationalGridsCanada" },
            { "india",      "NationalGridsIndia" },
            { "japan",      "NationalGridsJapan" },
            { "new zealand","NationalGridsNewZealand" },
            { "norway",     "NationalGridsNorway" },
            { "sweden",     "NationalGridsSweden" },
        };

        /// <summary>
        /// Returns the shared catalog itself, not a copy, in merged order.
        /// </summary>
        public static IReadOnlyList<CoordinateSystemInfo> List() => _catalog;

        /// <summary>
        /// Null input gives false. Matching ignores case, so "Europe" counts as a region while
        /// "spain" does not.
        /// </summary>
        public static bool IsRegion(string name) => name != null && RegionTags.Contains(name);

        /// <summary>
        /// Maps a country, ignoring case, to its category key: "Canada" gives
        /// "NationalGridsCanada", while "brazil" or null gives null.
        /// </summary>
        public static string NationalGridCategory(string country)
            => country != null && NationalGridCategories.TryGetValue(country, out var c) ? c : null;

        // Countries (alphabetical) that have at least one system, with the
        // region tags (global etc.) grouped at the end.
        public static IReadOnlyList<string> CountriesAndRegions()
            => _catalog.SelectMany(c => c.Countries)
                .Where(s => !string.IsNullOrWhiteSpace(s))
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .OrderBy(s => IsRegion(s) ? 1 : 0)
                .ThenBy(s => s, StringComparer.OrdinalIgnoreCase)
                .ToList();

        /// <summary>
        /// Returns a new list of entries whose countries contain the given name, ignoring case;
        /// blank input gives an empty list. Entries in the "Geographic" group are excluded, so
        /// "brazil" returns the UTM and polyconic systems but not SIRGAS 2000 geographic (4674).
        /// </summary>
        public static IReadOnlyList<CoordinateSystemInfo> ByCountry(string country)
        {
            if (string.IsNullOrWhiteSpace(country)) return new List<CoordinateSystemInfo>();
            // The group is compared by exact ordinal equality, so only the literal "Geographic" is
            // excluded.
            return _catalog.Where(c => c.Group != "Geographic" &&
                c.Countries.Any(x => string.Equals(x, country, StringComparison.OrdinalIgnoreCase))).ToList();
        }

        /// <summary>
        /// Each space-separated token of the query must occur somewhere in an entry's Search text.
        /// Matching is by substring, not whole word, so "utm 23" also matches entries whose EPSG
        /// code contains 23. A blank query returns the whole catalog.
        /// </summary>
        public static IEnumerable<CoordinateSystemInfo> Find(string query)
        {
            if (string.IsNullOrWhiteSpace(query)) return _catalog;
            // Splits on the space character only and drops empty pieces, so repeated spaces add no
            // empty token, while tabs stay inside tokens.
            var tokens = query.ToLowerInvariant().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            // The query is deferred, so each enumeration rescans the catalog and builds an entry's
            // Search text the first time that entry is tested.
            return _catalog.Where(c => tokens.All(t => c.Search.Contains(t)));
        }

        /// <summary>
        /// A linear scan of the catalog; false for any code not added in BuildCatalog.
        /// </summary>
        public static bool IsKnown(int epsg) => _catalog.Any(c => c.Epsg == epsg);

        /// <summary>
        /// Throws ArgumentException naming epsg for a code outside the catalog, before FromEpsgCode
        /// is ever called.
        /// </summary>
        public static ProjectionInfo Get(int epsg)
        {
            if (!IsKnown(epsg))
                throw new ArgumentException($"EPSG {epsg} is not in the curated list. Add it to CoordinateSystemRegistry.", nameof(epsg));
            // The definition comes from DotSpatial; the catalog entry's name, group and datum are
            // not passed along.
            return ProjectionInfo.FromEpsgCode(epsg);
        }
    }
}
