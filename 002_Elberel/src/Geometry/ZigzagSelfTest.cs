/*
 * Checks ZigzagMaker on a straight 30 m eastbound path from (0,0) to (30,0). Std builds a fresh
 * standard request for each case, so changes to one request do not carry over. The checks cover
 * the alternating station helper, counts and widths, side choice, exact stroke geometry, zig
 * versus zag, the end blips and their toggles, the required-length helper and the empty-result
 * guards.
 */
using System;
using System.Collections.Generic;
using Geometry.Marking;

namespace Geometry
{
    /// <summary>
    /// Console-runnable sanity checks for ZigzagMaker.
    ///
    /// Side: default is −Y (south of an eastbound road). Zag flips which
    /// end sits on the path.
    /// </summary>
    public static class ZigzagSelfTest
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

            double CurveW(CurveElement ce)
            {
                return ce.Properties.TryGetValue("Acad.ConstantWidth", out var w)
                    ? Convert.ToDouble(w) : double.NaN;
            }

            CurveElement BuildPath()
            {
                var path = new CurveElement();
                path.AppendVertXYB(0, 0, 0);
                path.AppendVertXYB(30, 0, 0);     // eastbound roadway
                return path;
            }

            ZigzagRequest Std()
            {
                return new ZigzagRequest
                {
                    Zag = false, LineLength = 2.0, InvertSide = false, Offset = 0.2,
                    LineWidth = 0.1, InitialGap = 0.05, IncludeFinalBlip = true,
                    IncludeInitialBlip = true, TerminalLinesWidth = 0.2, Sets = 4,
                };
            }

            // ---------------- stations ----------------
            var st = ZigzagMaker.AlternatingStations(2.0, 0.15, 30.0, 0.3, 0.15);
            // Stations alternate steps of 2.0 and 0.15 from 0.3 (0.3, 2.3, 2.45, 4.45 and on). The
            // last, at index 26, is 0.3 + 13·2.15 = 28.25. One more 2.0 step would reach 30.25,
            // past the 30 m length.
            Assert("stations: count 27", st.Count == 27, $"got {st.Count}");
            Assert("stations: [0]=0.3", st.Count > 0 && Near(st[0], 0.3), "");
            Assert("stations: [1]=2.3", st.Count > 1 && Near(st[1], 2.3), "");
            Assert("stations: [2]=2.45", st.Count > 2 && Near(st[2], 2.45), "");
            Assert("stations: [3]=4.45", st.Count > 3 && Near(st[3], 4.45), "");
            Assert("stations: last=28.25", st.Count == 27 && Near(st[26], 28.25),
                   $"got {st[st.Count - 1]}");   // 30 − 1.75

            // boundary snap
            var st2 = ZigzagMaker.AlternatingStations(2.0, 1.0, 5.0, 0.0, 0.0);
            // With steps 2 and 1 over 5 m the stations are 0, 2, 3 and 5. The station that lands
            // exactly on the end appears once, not twice.
            Assert("stations: boundary not duplicated", st2.Count == 4 && Near(st2[3], 5.0),
                   $"got {st2.Count} last {st2[st2.Count - 1]}");

            // ---------------- Make: 12 strokes + 2 blips ----------------
            Curve c = ZigzagMaker.Make(BuildPath(), Std());
            // The 12 strokes come first, then the 2 blips. Strokes use LineWidth 0.1 and blips use
            // TerminalLinesWidth 0.2.
            Assert("make: 14 elements (12 strokes + 2 blips)", c.Count == 14, $"got {c.Count}");

            bool widthsOk = c.Count == 14;
            // The loop stops at the first wrong width. widthsOk starts false when the count is
            // wrong, so no index goes out of range.
            for (int k = 0; k < 12 && widthsOk; k++) widthsOk &= Near(CurveW(c.CurveElements[k]), 0.1);
            Assert("make: stroke width 0.1", widthsOk);
            Assert("make: blip width 0.2",
                c.Count == 14 && Near(CurveW(c.CurveElements[12]), 0.2)
                              && Near(CurveW(c.CurveElements[13]), 0.2));

            // ---------------- side ----------------
            Curve cs = ZigzagMaker.Make(BuildPath(), Std());
            // By default every vertex must stay below y = −0.05, and above +0.05 when inverted.
            // With Offset 0.2 nothing should come near the path. An empty result fails because the
            // flag starts from Count > 0.
            bool onSouth = cs.Count > 0;
            foreach (var seg in cs.CurveElements)
                foreach (var pt in seg.Vertices)
                    if (pt.Y > -0.05) onSouth = false;
            Assert("side: default on -Y", onSouth);

            var inv = Std(); inv.InvertSide = true;
            Curve ci = ZigzagMaker.Make(BuildPath(), inv);
            bool onNorth = ci.Count > 0;
            foreach (var seg in ci.CurveElements)
                foreach (var pt in seg.Vertices)
                    if (pt.Y < 0.05) onNorth = false;
            Assert("side: inverted on +Y", onNorth);

            // ---------------- geometry & zig/zag sense ----------------
            Curve cz = ZigzagMaker.Make(BuildPath(), Std());
            CurveElement s0 = cz.CurveElements[0];
            // Stroke 0 is the diagonal from station 2.3 at offset 0.2 back to station 0.3 at
            // offset 0.7, 2.0 along and 0.5 across. It is cut back by InitialGap 0.05 at each end
            // along its direction, about (0.0485, 0.0121), which gives (2.2515, −0.2121) and
            // (0.3485, −0.6879).
            Assert("stroke0: v0 ≈ (2.2515, −0.2121)",
                Near(s0.Vertices[0].X, 2.251492, 0.0001) && Near(s0.Vertices[0].Y, -0.212127, 0.0001),
                $"({s0.Vertices[0].X:0.0000},{s0.Vertices[0].Y:0.0000})");
            Assert("stroke0: v1 ≈ (0.3485, −0.6879)",
                Near(s0.Vertices[1].X, 0.348508, 0.0001) && Near(s0.Vertices[1].Y, -0.687873, 0.0001),
                $"({s0.Vertices[1].X:0.0000},{s0.Vertices[1].Y:0.0000})");

            // ---------------- real length = diag − 2·gap ----------------
            double diag = Math.Sqrt(4.25);
            // sqrt(4.25) is the length of that 2.0 by 0.5 diagonal, and the two 0.05 gaps shorten
            // it by 0.1.
            double realLen = CurveElement.SegmentLength(s0.Vertices[0], s0.Vertices[1]);
            Assert("stroke0: length = diag − 2·gap", Near(realLen, diag - 0.1),
                   $"got {realLen}");

            // ---------------- zig vs zag ----------------
            Curve zag0 = ZigzagMaker.Make(BuildPath(), Std());
            // Zag is the only field changed, so any difference in stroke 0 between the two results
            // comes from it.
            var zagReq = Std(); zagReq.Zag = true;
            Curve zag1 = ZigzagMaker.Make(BuildPath(), zagReq);

            CurveElement zigS = zag0.CurveElements[0];
            CurveElement zagS = zag1.CurveElements[0];
            // zig : roadside end farther out ; zag : roadside end nearer the path
            Assert("zig: start-end farther out than path-side end",
                Math.Abs(zigS.Vertices[1].Y) > Math.Abs(zigS.Vertices[0].Y));
            Assert("zag: start-end nearer than path-side end",
                Math.Abs(zagS.Vertices[1].Y) < Math.Abs(zagS.Vertices[0].Y));

            // ---------------- blips ----------------
            Curve blips = ZigzagMaker.Make(BuildPath(), Std());
            // Element 13 is expected at x=0.15 near the path start and element 12 at x=26.1. Both
            // run from the offset line at −0.2 out to −0.75.
            CurveElement iB = blips.CurveElements[12], fB = blips.CurveElements[13];
            Assert("blip(start): at x=0.15, y −0.2 → −0.75",
                Near(fB.Vertices[0].X, 0.15) && Near(fB.Vertices[0].Y, -0.2)
                                             && Near(fB.Vertices[1].X, 0.15) && Near(fB.Vertices[1].Y, -0.75),
                $"({fB.Vertices[0].X},{fB.Vertices[0].Y})→({fB.Vertices[1].X},{fB.Vertices[1].Y})");
            Assert("blip(end): at x=26.1, y −0.2 → −0.75",
                Near(iB.Vertices[0].X, 26.1) && Near(iB.Vertices[0].Y, -0.2)
                                             && Near(iB.Vertices[1].Y, -0.75),
                $"({iB.Vertices[0].X},{iB.Vertices[0].Y})");

            // Blip flags obey their toggles
            var noBlips = Std(); noBlips.IncludeInitialBlip = false; noBlips.IncludeFinalBlip = false;
            // Turning both toggles off removes exactly the 2 blips and leaves the 12 strokes.
            Curve nb = ZigzagMaker.Make(BuildPath(), noBlips);
            Assert("flags: no blips → 12 elements", nb.Count == 12, $"got {nb.Count}");

            // ---------------- path-length sanity helpers ----------------
            Assert("required length: 2·4·2.5 = 20",
                Near(ZigzagMaker.RequiredPathLength(2.0, 4), 20.0));

            // ---------------- guards ----------------
            Curve none = ZigzagMaker.Make(null, Std());
            // A null path must give an empty Curve, not null or an exception.
            Assert("guard: null path → empty", none.Count == 0);

            var tiny = new CurveElement();
            tiny.AppendVertXYB(0, 0, 0);
            tiny.AppendVertXYB(0.1, 0, 0);          // shorter than first station
            Curve tinyOut = ZigzagMaker.Make(tiny, Std());
            // A count of 0 means the blips must be left out too, not only the strokes.
            Assert("guard: too-short path → no strokes, no crash", tinyOut.Count == 0);

            allPassed = fail == 0;
            lines.Insert(0, $"ZigzagSelfTest: {pass} passed, {fail} failed");
            return lines;
        }
    }
}
