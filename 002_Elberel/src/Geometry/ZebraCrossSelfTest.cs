/*
 * Checks ZebraCrossMaker on a straight 10 m line from (0,0) to (10,0), which BuildLine makes fresh
 * for each call. It goes from the low-level helpers (pattern rounding, length change, stripe
 * stations, single white or black runs) up to Make with a full request. Then it tries other
 * anchors, a plain give-way line and the empty-result guards. Elements are checked by index, so
 * the tests fix the output order as well as the coordinates.
 */
using System;
using System.Collections.Generic;
using Geometry.Marking;

namespace Geometry
{
    /// <summary>
    /// Console-runnable sanity checks for ZebraCrossMaker.
    /// </summary>
    public static class ZebraCrossSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;

            void Assert(string name, bool ok, string detail = "")
            {
                if (ok) { pass++; } else { fail++; }
                lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}");
            }

            static bool Near(double a, double b, double t = 1e-6) => Math.Abs(a - b) < t;

            // Each check gets its own new line, so no check depends on whether an earlier call
            // changed its input.
            CurveElement BuildLine()
            {
                var line = new CurveElement();
                line.AppendVertXYB(0, 0, 0);
                line.AppendVertXYB(10, 0, 0);
                return line;
            }

            // ---------------- pattern rounding ----------------
            Assert("pattern: inferior of 10 → 9.5",
                Near(ZebraCrossMaker.GetSpacingPattern(0.5, 0.5, 10.0, ZebraCrossMaker.RoundOption.Inferior), 9.5));
            // With stripe 0.5 and gap 0.5, the two fits around 10 are 9.5 and 10.5, one
            // stripe-plus-gap period apart. 10 sits exactly halfway, so Nearest is expected to
            // round the tie up, and a length that already fits stays the same.
            Assert("pattern: superior of 10 → 10.5",
                Near(ZebraCrossMaker.GetSpacingPattern(0.5, 0.5, 10.0, ZebraCrossMaker.RoundOption.Superior), 10.5));
            Assert("pattern: nearest of 10 → 10.5 (ties go up)",
                Near(ZebraCrossMaker.GetSpacingPattern(0.5, 0.5, 10.0, ZebraCrossMaker.RoundOption.Nearest), 10.5));
            Assert("pattern: already fitting 9.5 unchanged",
                Near(ZebraCrossMaker.GetSpacingPattern(0.5, 0.5, 9.5, ZebraCrossMaker.RoundOption.Inferior), 9.5));

            // ---------------- length change ----------------
            // desired 8 m total → 8 m midway lengthening: (1,0)→(9,0)
            CurveElement ln = ZebraCrossMaker.LengthenMid(BuildLine(), 8.0);
            // A 10 m line asked for 8 m is expected to lose 1 m at each end and keep its midpoint
            // at x=5. The null check comes before any vertex is read.
            Assert("lengthen-mid: not null", ln != null);
            if (ln != null)
                Assert("lengthen-mid: (1,0)→(9,0)",
                    Near(ln.Vertices[0].X, 1.0) && Near(ln.Vertices[ln.Vertices.Count - 1].X, 9.0),
                    $"({ln.Vertices[0].X})→({ln.Vertices[ln.Vertices.Count - 1].X})");

            // ---------------- stations ----------------
            var sta = ZebraCrossMaker.StripeStations(BuildLine(), 0.5, 0.5, 1.1);
            // Expected stations are 0, then stripe edges from 1.25 to 8.75 every 0.5 (16 values),
            // then 9.25, for 18 in all. The 1.25 margins match 10 − 2·1.1 = 7.8 m available: the
            // largest fit is 8 stripes and 7 gaps (7.5 m), centred.
            Assert("stations: count 18", sta.Count == 18, $"got {sta.Count}");
            Assert("stations: [0]=0 (edge snap)", sta.Count > 0 && Near(sta[0], 0.0));
            Assert("stations: [1]=1.25", sta.Count > 1 && Near(sta[1], 1.25), sta.Count > 1 ? $"got {sta[1]}" : "");
            Assert("stations: last=9.25", sta.Count == 18 && Near(sta[17], 9.25), $"got {sta[sta.Count - 1]}");

            // White run: every stripe is a BRANCO quad on the white layer
            Curve wr = ZebraCrossMaker.ZebraRun(BuildLine(), 0.5, 4.0, 1.1, false);
            // Each of the 8 stripes must carry TIPO BRANCO, the white Zebra.Layer value and a
            // closed outline. allWhite starts false when the count is wrong, so the loop cannot
            // pass a short result.
            Assert("run(white): 8 stripes", wr.Count == 8, $"got {wr.Count}");
            bool allWhite = wr.Count == 8;
            foreach (var q in wr.CurveElements)
            {
                if ((string)q.Properties["TIPO"] != "BRANCO") allWhite = false;
                if (ZStr(q, "Zebra.Layer") != "SINA_HOR_BR_FTP") allWhite = false;
                if (!q.IsClosed()) allWhite = false;                 // closed quad
            }
            Assert("run(white): all BRANCO, white layer, closed quads", allWhite);
            // first stripe: start 1.25 → 1.75, half-width 2
            if (wr.Count == 8)
            {
                var s0 = wr.CurveElements[0];
                // The vertex order is fixed. v0 is the start edge at y=+2 (half the 4.0 crossing
                // length), v1 is that edge at −2, and v2 lies on the far edge. The last stripe
                // must end at 8.75, matching the 1.25 margin.
                Assert("run(white): first stripe 1.25→1.75, ±2",
                    Near(s0.Vertices[0].X, 1.25) && Near(s0.Vertices[0].Y, 2.0) &&
                    Near(s0.Vertices[1].Y, -2.0) && Near(s0.Vertices[2].X, 1.75),
                    $"v0=({s0.Vertices[0].X},{s0.Vertices[0].Y})");
                var s7 = wr.CurveElements[7];
                Assert("run(white): last stripe ends 8.75",
                    Near(s7.Vertices[2].X, 8.75), $"got {s7.Vertices[2].X}");
            }

            // Black run
            Curve br = ZebraCrossMaker.ZebraRun(BuildLine(), 0.5, 4.0, 1.1, true);
            // The 9 black quads match 7 gaps plus 2 end margins around the 8 stripes. Any quad
            // whose TIPO is not BRANCO counts as black.
            Assert("run(black): 17 quads", br.Count == 17, $"got {br.Count}");
            if (br.Count == 17)
            {
                int whiteCount = 0, blackCount = 0;
                foreach (var q in br.CurveElements)
                    if ((string)q.Properties["TIPO"] == "BRANCO") whiteCount++; else blackCount++;
                Assert("run(black): 8 white + 9 black", whiteCount == 8 && blackCount == 9, $"{whiteCount}w/{blackCount}b");
                var lastBlack = br.CurveElements[16];
                // The final black quad fills from the last stripe edge at 8.75 to the line end at
                // x=10, read from its v0 and v3.
                Assert("run(black): last is PRETO reaching x=10",
                    (string)lastBlack.Properties["TIPO"] == "PRETO" && Near(lastBlack.Vertices[3].X, 10.0),
                    $"x={lastBlack.Vertices[3].X}");
                Assert("run(black): patch starts at seam 8.75",
                    Near(lastBlack.Vertices[0].X, 8.75), $"got {lastBlack.Vertices[0].X}");
            }

            // ---------------- make: defaults ----------------
            var full = BuildLine();
            // With the Central anchor the stripes span ±2. Give-way lines then sit GiveWayDistance
            // beyond the stripe edge (2 + 1.3 = 3.3) and studs StudGap beyond it (2 + 0.2 = 2.2),
            // each mirrored on the negative side.
            var req = new ZebraCrossRequest
            {
                StripeWidth = 0.5, CrossingLength = 4.0, InitialMin = 1.10,
                IncludeZebra = true, BlackContrast = false,
                IncludeGiveWay = true, GiveWayWidth = 0.4,
                GiveWayDistance = 1.30, GiveWayFromKerb = 0.20, GiveWayFormat = true,
                IncludeStuds = true, StudGap = 0.20,
                Anchor = ZebraAnchor.Central,
            };
            Curve all = ZebraCrossMaker.Make(full, req);
            // The order is stripes 0–7, give-way 8–9 and studs 10–11, with the positive side first
            // in each pair.
            Assert("make: 12 elements (8 stripes + 2 give-way + 2 studs)", all.Count == 12, $"got {all.Count}");
            if (all.Count == 12)
            {
                var gw = all.CurveElements[8];
                // With GiveWayFormat set, the give-way line is cut back by GiveWayFromKerb 0.2 at
                // both ends (0.2 to 9.8), while the studs keep the full 0 to 10. Widths come from
                // the Acad.ConstantWidth property.
                Assert("give-way: y=+3.3, width 0.4, shortened 0.2→9.8",
                    Near(gw.Vertices[0].Y, 3.3) && Near(GZ(gw),0.4) &&
                    Near(gw.Vertices[0].X, 0.20) && Near(gw.Vertices[1].X, 9.80) &&
                    ZStr(gw, "Zebra.Layer") == "ROADMARK_WHITE_GIVEWAY",
                    $"y={gw.Vertices[0].Y} x={gw.Vertices[0].X}..{gw.Vertices[1].X}");
                var gwMirror = all.CurveElements[9];
                Assert("give-way: mirrored at y=−3.3",
                    Near(gwMirror.Vertices[0].Y, -3.3));
                var studs = all.CurveElements[10];
                Assert("studs: y=+2.2, width 0.1, full 0→10",
                    Near(studs.Vertices[0].Y, 2.2) && Near(GZ(studs),0.1) &&
                    Near(studs.Vertices[0].X, 0) && Near(studs.Vertices[1].X, 10) &&
                    ZStr(studs, "Zebra.Layer") == "ROADMARK_WHITE_GIVEWAY_STUDS");
                var studsMirror = all.CurveElements[11];
                Assert("studs: mirrored at y=−2.2", Near(studsMirror.Vertices[0].Y, -2.2));
            }

            // Plain "barlinha" flavour: not shortened
            var plain = new ZebraCrossRequest
            {
                StripeWidth = 0.5, CrossingLength = 4.0, InitialMin = 1.10,
                IncludeZebra = false, BlackContrast = false,
                IncludeGiveWay = true, GiveWayWidth = 0.4,
                GiveWayDistance = 1.30, GiveWayFromKerb = 0.20, GiveWayFormat = false,
                IncludeStuds = false, StudGap = 0.2, Anchor = ZebraAnchor.Central,
            };
            // Without GiveWayFormat the give-way pair goes on another layer and is not shortened.
            // With zebra and studs off, only those 2 elements remain.
            Curve plainOut = ZebraCrossMaker.Make(BuildLine(), plain);
            Assert("plain give-way: 2 elements", plainOut.Count == 2, $"got {plainOut.Count}");
            if (plainOut.Count == 2)
                Assert("plain give-way: plain layer, NOT shortened", ZStr(plainOut.CurveElements[0], "Zebra.Layer") == "SINA_HOR_BRANCA" && Near(plainOut.CurveElements[0].Vertices[0].X, 0) && Near(plainOut.CurveElements[0].Vertices[1].X, 10));

            // Non-central anchor: stripes span y 0→4
            var ze = new ZebraCrossRequest
            {
                StripeWidth = 0.5, CrossingLength = 4.0, InitialMin = 1.10,
                IncludeZebra = true, BlackContrast = false,
                IncludeGiveWay = false, GiveWayWidth = 0.4,
                GiveWayDistance = 1.30, GiveWayFromKerb = 0.20, GiveWayFormat = true,
                IncludeStuds = false, StudGap = 0.2, Anchor = ZebraAnchor.ZebraEntry,
            };
            Curve ze8 = ZebraCrossMaker.Make(BuildLine(), ze);
            // ZebraEntry treats the line as one stripe edge, so stripes run from y=0 to y=4
            // instead of −2 to +2.
            Assert("anchor(zebra entry): stripes span y 0→4",
                ze8.Count == 8 && Near(ze8.CurveElements[0].Vertices[0].Y, 4.0) &&
                Near(ze8.CurveElements[0].Vertices[1].Y, 0.0),
                ze8.Count > 0 ? $"y={ze8.CurveElements[0].Vertices[0].Y}" : "empty");

            // GiveWayEntryMid: approach give-way line on y=0
            var gm = new ZebraCrossRequest
            {
                StripeWidth = 0.5, CrossingLength = 4.0, InitialMin = 1.10,
                IncludeZebra = false, BlackContrast = false,
                IncludeGiveWay = true, GiveWayWidth = 0.4,
                GiveWayDistance = 1.30, GiveWayFromKerb = 0.20, GiveWayFormat = true,
                IncludeStuds = false, StudGap = 0.2, Anchor = ZebraAnchor.GiveWayEntryMid,
            };
            Curve gmOut = ZebraCrossMaker.Make(BuildLine(), gm);
            // GiveWayEntryMid shifts the whole layout by +3.3. The second give-way line, normally
            // at −3.3, then lies on the path at y=0, and the first moves from 3.3 to 6.6.
            Assert("anchor(give-way mid): approach line on y=0",
                gmOut.Count == 2 && Near(gmOut.CurveElements[1].Vertices[0].Y, 0.0) && Near(gmOut.CurveElements[0].Vertices[0].Y, 6.60),
                gmOut.Count > 1 ? $"y={gmOut.CurveElements[1].Vertices[0].Y}/{gmOut.CurveElements[0].Vertices[0].Y}" : "empty");

            // ---------------- warrant failure & empties ----------------
            Curve none = ZebraCrossMaker.Make(null!, req);
            // Guards must return an empty Curve rather than null, because Count is read directly.
            // null! only silences the nullable warning.
            Assert("guard: null line → empty", none.Count == 0);
            var badReq = new ZebraCrossRequest
            {
                StripeWidth = 0.0, CrossingLength = 4.0, InitialMin = 1.10, IncludeZebra = true, BlackContrast = false,
                IncludeGiveWay = true, GiveWayWidth = 0.4, GiveWayDistance = 1.30, GiveWayFromKerb = 0.20,
                GiveWayFormat = true, IncludeStuds = true, StudGap = 0.2, Anchor = ZebraAnchor.Central };
            Curve bad = ZebraCrossMaker.Make(BuildLine(), badReq);
            // A zero stripe width must empty the whole result, even though give-way and studs are
            // also requested.
            Assert("guard: zero stripe width → empty", bad.Count == 0);

            allPassed = fail == 0;
            lines.Insert(0, $"ZebraCrossSelfTest: {pass} passed, {fail} failed");
            return lines;
        }

        /// <summary>
        /// Returns the property as a string, or null when the key is absent or the value is not a
        /// string, so a missing layer just fails the comparison.
        /// </summary>
        private static string? ZStr(CurveElement ce, string key)
            => ce.Properties.TryGetValue(key, out object? w) ? w as string : null;

        /// <summary>
        /// A missing width gives NaN, which makes every Near check false, since any comparison with
        /// NaN is false.
        /// </summary>
        private static double GZ(CurveElement ce)
            => ce.Properties.TryGetValue("Acad.ConstantWidth", out object? w) ? Convert.ToDouble(w) : double.NaN;
    }
}
