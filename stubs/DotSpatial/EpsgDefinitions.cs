// Stand-in data for DotSpatial.Projections: the EPSG codes elberel.core's CoordinateSystemRegistry,
// EpsgResolver and ProjectionGate use, as WKT that ProjNET reads. Zones that follow a rule are
// generated from datum + zone; the rest are listed with their parameters.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DotSpatial.Projections
{
    /// <summary>
    /// Maps EPSG codes to WKT coordinate-system definitions. The table is built on the first call
    /// to Wkt, under a lock, and cached; a code not in it gives null. Build fills the table from
    /// helpers: Geog writes a geographic system with the datum's ellipsoid and TOWGS84 shift, and
    /// Proj wraps that in a projected system with named parameters. Tm, Utm and Lcc2 supply those
    /// parameters. Utm puts zone z's central meridian at 6z − 183 (zone 22 gives −51) and gives
    /// southern zones a false northing of 10,000,000. Lcc1 rewrites a one-parallel Lambert cone
    /// with scale k0 as a two-parallel cone, finding by bisection the latitude within 10 degrees on
    /// each side of the origin where the scale reaches 1. A later entry replaces an earlier one
    /// with the same code, as NationalGrids does for ETRS89 UTM zones 32, 33 and 35, which Build
    /// has already written.
    /// </summary>
    internal static class EpsgDefinitions
    {
        /// <summary>A geodetic datum: ellipsoid and the 3-parameter shift to WGS 84.</summary>
        internal sealed class Datum
        {
            public string Name, Ellipsoid; public double A, InvF, Dx, Dy, Dz;
            public Datum(string name, string ellipsoid, double a, double invF, double dx = 0, double dy = 0, double dz = 0)
            { Name = name; Ellipsoid = ellipsoid; A = a; InvF = invF; Dx = dx; Dy = dy; Dz = dz; }
            public double E2 => (2 - 1 / InvF) / InvF;
        }

        private const double Grs80F = 298.257222101, Intl = 297, ClarkeRgsF = 293.465;
        internal static readonly Datum Wgs84 = new Datum("WGS 84", "WGS 84", 6378137, 298.257223563);
        private static Datum Grs80(string name) => new Datum(name, "GRS 1980", 6378137, Grs80F);
        private static Datum Hayford(string name, double dx, double dy, double dz) => new Datum(name, "International 1924", 6378388, Intl, dx, dy, dz);

        private static readonly Datum Sirgas = Grs80("SIRGAS 2000"), Etrs89 = Grs80("ETRS89"), Nad83 = Grs80("NAD83");
        private static readonly Datum Sad69 = new Datum("SAD69", "GRS 1967 Modified", 6378160, 298.25, -57, 1, -41);
        private static readonly Datum Posgar94 = new Datum("POSGAR 94", "WGS 84", 6378137, 298.257223563);

        private static Dictionary<int, string> _wkt;

        public static string Wkt(int code)
        {
            lock (typeof(EpsgDefinitions))
            {
                if (_wkt == null) _wkt = Build();
                return _wkt.TryGetValue(code, out var w) ? w : null;
            }
        }

        private static string N(double v) => v.ToString("R", CultureInfo.InvariantCulture);

        internal static string Geog(Datum d, int code = 0) =>
            $"GEOGCS[\"{d.Name}\",DATUM[\"{d.Name}\",SPHEROID[\"{d.Ellipsoid}\",{N(d.A)},{N(d.InvF)}],TOWGS84[{N(d.Dx)},{N(d.Dy)},{N(d.Dz)},0,0,0,0]]," +
            $"PRIMEM[\"Greenwich\",0],UNIT[\"degree\",0.0174532925199433]{Auth(code)}]";

        private static string Auth(int code) => code > 0 ? $",AUTHORITY[\"EPSG\",\"{code}\"]" : "";

        internal static string Proj(int code, string name, Datum d, string method, params (string Key, double Value)[] ps)
        {
            var parts = new List<string>();
            foreach (var (k, v) in ps) parts.Add($"PARAMETER[\"{k}\",{N(v)}]");
            return $"PROJCS[\"{name}\",{Geog(d)},PROJECTION[\"{method}\"],{string.Join(",", parts)},UNIT[\"metre\",1]{Auth(code)}]";
        }

        internal static string Tm(int code, string name, Datum d, double lat0, double lon0, double k, double fe, double fn) =>
            Proj(code, name, d, "Transverse_Mercator", ("latitude_of_origin", lat0), ("central_meridian", lon0),
                ("scale_factor", k), ("false_easting", fe), ("false_northing", fn));

        internal static string Utm(int code, Datum d, int zone, bool south) =>
            Tm(code, $"{d.Name} / UTM zone {zone}{(south ? "S" : "N")}", d, 0, zone * 6 - 183, 0.9996, 500000, south ? 10000000 : 0);

        internal static string Lcc2(int code, string name, Datum d, double lat1, double lat2, double lat0, double lon0, double fe, double fn) =>
            Proj(code, name, d, "Lambert_Conformal_Conic_2SP", ("standard_parallel_1", lat1), ("standard_parallel_2", lat2),
                ("latitude_of_origin", lat0), ("central_meridian", lon0), ("false_easting", fe), ("false_northing", fn));

        /// <summary>
        /// Lambert conformal conic with one standard parallel and a scale factor, which ProjNET lacks,
        /// written as the identical two-parallel cone: the parallels where that scale reaches 1.
        /// </summary>
        internal static string Lcc1(int code, string name, Datum d, double lat0, double lon0, double k0, double fe, double fn)
        {
            double e = Math.Sqrt(d.E2), p0 = lat0 * Math.PI / 180, n = Math.Sin(p0);
            double M(double p) => Math.Cos(p) / Math.Sqrt(1 - d.E2 * Math.Sin(p) * Math.Sin(p));
            double T(double p) => Math.Tan(Math.PI / 4 - p / 2) / Math.Pow((1 - e * Math.Sin(p)) / (1 + e * Math.Sin(p)), e / 2);
            double K(double p) => k0 * M(p0) / M(p) * Math.Pow(T(p) / T(p0), n);
            double Unit(double far)
            {
                double lo = p0, hi = far;   // K(lo) = k0 < 1 <= K(hi)
                for (int i = 0; i < 100; i++) { double mid = (lo + hi) / 2; if (K(mid) < 1) lo = mid; else hi = mid; }
                return lo * 180 / Math.PI;
            }
            double dp = 10 * Math.PI / 180;
            return Lcc2(code, name, d, Unit(p0 - dp), Unit(p0 + dp), lat0, lon0, fe, fn);
        }

        private static void UtmRange(Dictionary<int, string> w, Datum d, int baseCode, int lo, int hi, bool south)
        {
            for (int z = lo; z <= hi; z++) w[baseCode + z] = Utm(baseCode + z, d, z, south);
        }

        private static Dictionary<int, string> Build()
        {
            var w = new Dictionary<int, string>();
            w[4326] = Geog(Wgs84, 4326);
            w[4674] = Geog(Sirgas, 4674);
            w[4618] = Geog(Sad69, 4618);

            UtmRange(w, Wgs84, 32600, 1, 60, false);
            UtmRange(w, Wgs84, 32700, 1, 60, true);
            UtmRange(w, Sirgas, 31954, 11, 22, false);
            UtmRange(w, Sirgas, 31960, 17, 25, true);
            UtmRange(w, Sad69, 29150, 18, 22, false);
            UtmRange(w, Sad69, 29170, 17, 25, true);
            UtmRange(w, Hayford("Corrego Alegre 1970-72", -206, 172, -6), 22500, 23, 24, true);
            for (int z = 18; z <= 20; z++) w[2183 + z] = Utm(2183 + z, Grs80("REGVEN"), z, false);
            var psad = Hayford("PSAD56", -288, 175, -376);
            UtmRange(w, psad, 24800, 17, 21, false);
            UtmRange(w, psad, 24860, 17, 21, true);
            UtmRange(w, Hayford("La Canoa", -273.5, 110.6, -357.9), 24700, 18, 20, false);
            UtmRange(w, Etrs89, 25800, 28, 38, false);
            UtmRange(w, Hayford("ED50", -87, -98, -121), 23000, 29, 31, false);
            var arc = new Datum("Arc 1960", "Clarke 1880 (RGS)", 6378249.145, ClarkeRgsF, -160, -6, -302);
            UtmRange(w, arc, 21060, 35, 36, false);
            UtmRange(w, arc, 21000, 35, 36, true);
            UtmRange(w, new Datum("Camacupa 1948", "Clarke 1880 (RGS)", 6378249.145, ClarkeRgsF, -50.9, -347.6, -231), 22000, 32, 33, true);
            UtmRange(w, Nad83, 26900, 1, 22, false);
            UtmRange(w, Grs80("Mexico ITRF2008"), 6355, 11, 16, false);
            UtmRange(w, Grs80("Mexico ITRF92"), 4473, 11, 16, false);
            UtmRange(w, Grs80("GR96"), 3160, 18, 29, false);
            w[2972] = Utm(2972, Grs80("RGFG95"), 22, false);
            w[2971] = Utm(2971, Hayford("CSG67", -186, 230, 110), 22, false);
            w[2084] = Utm(2084, Hayford("Hito XVIII 1963", 16, 196, 93), 19, true);
            w[5016] = Utm(5016, Grs80("PTRA08"), 28, false);
            w[4082] = Utm(4082, Grs80("REGCAN95"), 27, false);
            w[4083] = Utm(4083, Grs80("REGCAN95"), 28, false);

            // Gauss-Krüger belts of Argentina: zone z has its meridian at -72 + 3(z-1) and FE z*1e6+5e5.
            var campo = Hayford("Campo Inchauspe", -148, 136, 90);
            var posgar07 = Grs80("POSGAR 2007");
            for (int z = 1; z <= 7; z++)
            {
                double lon0 = -72 + 3 * (z - 1), fe = z * 1000000 + 500000;
                w[5342 + z] = Tm(5342 + z, $"POSGAR 2007 / Argentina {z}", posgar07, -90, lon0, 1, fe, 0);
                w[22180 + z] = Tm(22180 + z, $"POSGAR 94 / Argentina {z}", Posgar94, -90, lon0, 1, fe, 0);
                w[22190 + z] = Tm(22190 + z, $"Campo Inchauspe / Argentina {z}", campo, -90, lon0, 1, fe, 0);
            }

            // MAGNA-SIRGAS Colombia zones: 3 degrees apart around the Bogota origin meridian.
            var magna = Grs80("MAGNA-SIRGAS");
            string[] col = { "Far West", "West", "Bogota", "East Central", "East" };
            for (int i = 0; i < 5; i++)
                w[3114 + i] = Tm(3114 + i, $"MAGNA-SIRGAS / Colombia {col[i]} zone", magna, 4.596200416666666, -80.07750791666666 + 3 * i, 1, 1000000, 1000000);

            w[5880] = Proj(5880, "SIRGAS 2000 / Brazil Polyconic", Sirgas, "Polyconic", ("latitude_of_origin", 0), ("central_meridian", -54),
                ("false_easting", 5000000), ("false_northing", 10000000));
            w[3763] = Tm(3763, "ETRS89 / Portugal TM06", Etrs89, 39.66825833333333, -8.133108333333334, 1, 0, 0);
            w[27493] = Tm(27493, "Datum 73 / Modified Portuguese Grid", Hayford("Datum 73", -223.237, 110.193, 36.649), 39.66666666666666, -8.131906111111112, 1, 180.598, -86.99);
            // Lisbon grid: origin 1 degree east of the Lisbon meridian (-9.131906111), given here from Greenwich.
            w[20790] = Tm(20790, "Lisbon / Portuguese National Grid", Hayford("Lisbon", -304.046, -60.576, 103.64), 39.66666666666666, -8.131906111111112, 1, 200000, 300000);
            w[6316] = Tm(6316, "MGI 1901 / Balkans zone 7", new Datum("MGI 1901", "Bessel 1841", 6377397.155, 299.1528128, 682, -203, 480), 0, 21, 0.9999, 7500000, 0);
            w[6372] = Lcc2(6372, "Mexico ITRF2008 / LCC", Grs80("Mexico ITRF2008"), 17.5, 29.5, 12, -102, 2500000, 0);
            w[5367] = Tm(5367, "CR05 / CRTM05", new Datum("CR05", "WGS 84", 6378137, 298.257223563), 0, -84, 0.9999, 500000, 0);

            var oco = new Datum("Ocotepeque 1935", "Clarke 1866", 6378206.4, 294.9786982138982, 213.11, 9.37, -74.95);
            w[5456] = Lcc1(5456, "Ocotepeque 1935 / Costa Rica Norte", oco, 10.46666666666667, -84.33333333333333, 0.99995696, 500000, 271820.522);
            w[5457] = Lcc1(5457, "Ocotepeque 1935 / Costa Rica Sur", oco, 9, -83.66666666666667, 0.99995696, 500000, 327987.436);
            w[5459] = Lcc1(5459, "Ocotepeque 1935 / Guatemala Norte", oco, 16.81666666666667, -90.33333333333333, 0.99992226, 500000, 292209.579);
            w[5460] = Lcc1(5460, "Ocotepeque 1935 / El Salvador Lambert", oco, 13.78333333333333, -89, 0.99996704, 500000, 295809.184);
            w[5461] = Lcc1(5461, "Ocotepeque 1935 / Nicaragua Norte", oco, 13.86666666666667, -85.5, 0.99990314, 359891.816, 288876.327);
            w[5462] = Lcc1(5462, "Ocotepeque 1935 / Nicaragua Sur", oco, 11.73333333333333, -85.5, 0.99992228, 359891.816, 288876.327);

            foreach (var kv in NationalGrids()) w[kv.Key] = kv.Value;
            return w;
        }

        /// <summary>The national grids that KnownCoordinateSystems lists.</summary>
        private static IEnumerable<KeyValuePair<int, string>> NationalGrids()
        {
            var gda94 = Grs80("GDA94");
            for (int z = 49; z <= 56; z++)
                yield return Def(28300 + z, Tm(28300 + z, $"GDA94 / MGA zone {z}", gda94, 0, z * 6 - 183, 0.9996, 500000, 10000000));
            yield return Def(3978, Lcc2(3978, "NAD83 / Canada Atlas Lambert", Nad83, 49, 77, 49, -95, 0, 0));
            yield return Def(3347, Lcc2(3347, "NAD83 / Statistics Canada Lambert", Nad83, 49, 77, 63.390675, -91.86666666666666, 6200000, 3000000));
            for (int z = 3; z <= 10; z++)
                yield return Def(32180 + z, Tm(32180 + z, $"NAD83 / MTM zone {z}", Nad83, 0, -58.5 - 3 * (z - 3), 0.9999, 304800, 0));
            yield return Def(7755, Lcc2(7755, "WGS 84 / India NSF LCC", Wgs84, 12.472944444444444, 35.172805555555556, 24, 80, 4000000, 4000000));
            // Japan Plane Rectangular CS I-XIX: origin latitude and meridian of each zone.
            double[,] jp = { {33,129.5},{33,131},{36,132.16666666666666},{33,133.5},{36,134.33333333333334},{36,136},{36,137.16666666666666},
                {36,138.5},{36,139.83333333333334},{40,140.83333333333334},{44,140.25},{44,142.25},{44,144.25},{26,142},{26,127.5},{26,124},{26,131},{20,136},{26,154} };
            var jgd = Grs80("JGD2000");
            for (int i = 0; i < 19; i++)
                yield return Def(2443 + i, Tm(2443 + i, $"JGD2000 / Japan Plane Rectangular CS {Roman(i + 1)}", jgd, jp[i, 0], jp[i, 1], 0.9999, 0, 0));
            yield return Def(2193, Tm(2193, "NZGD2000 / New Zealand Transverse Mercator 2000", Grs80("NZGD2000"), 0, 173, 0.9996, 1600000, 10000000));
            foreach (int z in new[] { 32, 33, 35 }) yield return Def(25800 + z, Utm(25800 + z, Etrs89, z, false));
            yield return Def(5110, Tm(5110, "ETRS89 / NTM zone 10", Etrs89, 58, 10.5, 1, 100000, 1000000));
            var sweref = Grs80("SWEREF99");
            yield return Def(3006, Tm(3006, "SWEREF99 TM", sweref, 0, 15, 0.9996, 500000, 0));
            yield return Def(3007, Tm(3007, "SWEREF99 12 00", sweref, 0, 12, 1, 150000, 0));
            yield return Def(3011, Tm(3011, "SWEREF99 18 00", sweref, 0, 18, 1, 150000, 0));
        }

        private static KeyValuePair<int, string> Def(int code, string wkt) => new KeyValuePair<int, string>(code, wkt);

        private static string Roman(int n)
        {
            string[] r = { "X", "IX", "V", "IV", "I" }; int[] v = { 10, 9, 5, 4, 1 };
            string s = "";
            for (int i = 0; i < v.Length; i++) while (n >= v[i]) { s += r[i]; n -= v[i]; }
            return s;
        }
    }
}
