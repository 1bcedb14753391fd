/*
 * Runs numbered cases against Point.EvaluateOnCurve, Point.EvaluatePositionOnly,
 * CurveElement.Contains and the Points CapJSON round trip. Each case builds small CurveElements
 * with AppendVertXYB so the expected answers can be worked out by hand. Every assertion goes
 * through the local Check, which bumps the shared pass and fail counters and appends a [PASS] or
 * [FAIL] line, so a failed expectation is recorded rather than thrown. Cases sit in their own
 * brace blocks and share no geometry, except cases 3 and 4, which reuse one three-vertex polyline.
 * Points are expected to keep one ParametersOnCurve and one PositionToCurve entry per evaluated
 * curve, indexed in call order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Drawing.Text;
using NetTopologySuite.Operation.Union;
using System.Drawing.Imaging;
using NetTopologySuite.Noding;
using System.Drawing;
using Geometry.Capsign;
using System.Drawing.Drawing2D;
using Space = Geometry.Space;

namespace Geometry
{
    /// <summary>
    /// Self-tests for Point.EvaluateOnCurve — the routine that
    /// sets PositionToCurve, ParametersOnCurve and the per-vertex
    /// FoundStatus cells together with Bearing + Back_Bearing. Pins the
    /// contract: extension perpendicular fields are UNSIGNED, foot's
    /// serialisation orientation is the walking direction (open) and CCW
    /// (closed), and the auto-CCW normalisation for closed curves is
    /// mutation-free (catches only inputs the user hasn't run CloseCurve on).
    /// </summary>
    public static class PointEvalSelfTest
    {
        /// <summary>
        /// Default absolute tolerance for Approx; because it is absolute rather than relative, it
        /// fits the small coordinates (0 to 15) these cases use.
        /// </summary>
        const double Eps = 1e-9;

        /// <summary>
        /// Returns one report line per Check plus a final summary line; allPassed is set after
        /// every case has run and is true when the fail count stayed zero.
        /// </summary>
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            // The local Check below captures these counters, so they must exist before any case
            // runs.
            int pass = 0, fail = 0;

            // 1. Single straight segment, point perpendicular above.
            {
                // A single horizontal segment from (0,0) to (10,0): the walking direction is +x,
                // so "left" means +y.
                CurveElement ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(10, 0, 0);

                Point pt = new Point(3.0, 4.0);
                // For (3,4) the foot of the perpendicular is (3,0). That gives an along-distance
                // of 3, a distance to the line of 4, and a positive signed distance because the
                // point is on the +y side.
                PointParamsOnCurve p = pt.EvaluateOnCurve(ce);

                Check("POC straight: WasFound",                p.WasFound);
                Check("POC straight: ExtAlong=3",              Approx(p.ExtensionAlongLine, 3.0, Eps));
                Check("POC straight: ExtTo=4 (unsigned)",      Approx(p.ExtensionToLine,    4.0, Eps));
                Check("POC straight: ExtToSigned=+4 (left)",   Approx(p.ExtensionToLineSigned, 4.0, Eps));
                Check("POC straight: AngleAlong=0",            Approx(p.AngleAlongLine, 0.0, 1e-12));
                Check("POC straight: FoundAtSegment=0",        p.FoundAtSegment == 0);
                Check("POC straight: not OnVertex",            !p.OnVertex);
                // Perpendicular acquisition is expected because the foot falls strictly inside the
                // segment, not on a vertex or on the point itself.
                Check("POC straight: AcquisitionMethod=Perpendicular",
                      p.AcquisitionMethod == AcquisitionMethod.Perpendicular);

                // PositionToCurve at the same point: should be Left.
                PointPositionToCurve? pp = pt.PositionToCurveAt(0);
                // Index 0 is the entry stored by the single EvaluateOnCurve call above.
                Check("PTC straight: state=LeftOrInside (left of walking direction)",
                      pp.State == PositionState.LeftOrInside);
                Check("PTC straight: IsAtLeft + IsOffCurve",
                      pp.IsAtLeft && pp.IsOffCurve);
                Check("PTC straight: methodology=Perpendicular",
                      pp.Methodology == FoundMethodology.Perpendicular);
            }

            // 2. Single straight segment, point perpendicular below mid.
            {
                CurveElement ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(10, 0, 0);

                Point pt = new Point(5.0, -2.0);
                // (5,-2) lies below the +x segment, which is right of the walking direction, so
                // the signed distance is -2 while the unsigned distance would be 2.
                PointParamsOnCurve p = pt.EvaluateOnCurve(ce);

                Check("POC right of seg: signed = -2",
                      Approx(p.ExtensionToLineSigned, -2.0, Eps));
                PointPositionToCurve? pp = pt.PositionToCurveAt(0);
                Check("POC right of seg: PTC=RightOrOutside",
                      pp.State == PositionState.RightOrOutside);
            }

            // 3. Two segments: point on segment 0 (OnSegment).
            {
                CurveElement ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(10, 0, 0);
                // The third vertex turns the path upward, giving two segments joined at V1=(10,0).
                // Point (7,0) lies on segment 0, and (10,0) sits on the shared vertex.
                ce.AppendVertXYB(10, 5, 0);

                Point pt = new Point(7.0, 0.0);  // ON segment 0 exactly
                pt.EvaluateOnCurve(ce);
                Check("OnSeg: PTC=OnSegment",
                      pt.PositionToCurveAt(0).State == PositionState.OnSegment);
                // A point already lying on the curve is expected to report WasAlreadyOnCurve
                // rather than Perpendicular.
                Check("OnSeg: POC AcquisitionMethod=WasAlreadyOnCurve",
                      pt.ParametersOnCurveAt(0).AcquisitionMethod == AcquisitionMethod.WasAlreadyOnCurve);

                // 4. Point exactly at a vertex of the same curve.
                Point ptVertex = new Point(10.0, 0.0);  // exactly V1
                // A fresh Point is used so that its own index 0 holds this evaluation; case 6
                // shows that evaluating the same Point again appends a second entry.
                ptVertex.EvaluateOnCurve(ce);
                Check("OnVtx: POC.OnVertex true",
                      ptVertex.ParametersOnCurveAt(0).OnVertex);
                Check("OnVtx: PTC=OnVertex",
                      ptVertex.PositionToCurveAt(0).State == PositionState.OnVertex);
            }

            // 5. Single arc (quarter circle, centre at origin).
            // V0=(10,0) bulge=tan(π/8) → r=10, V1=(0,10), CCW.
            // Test point P=(15·cos π/4, 15·sin π/4); expected:
            //   θ(P) = π/4 → ExtensionAlongLine = π·r/4 = 2.5π ≈ 7.854
            //   |P| = 15; ExtTo = 15 − 10 = 5 (outside ring by 5)
            //   CCW arc + outside → Right (signed = −5)
            {
                // The bulge is tan(θ/4) with θ=π/2. The chord (10,0)→(0,10) is 10√2 long, so r =
                // chord/(2·sin(θ/2)) = 10√2/√2 = 10.
                double bulge = Math.Tan(Math.PI / 8);
                CurveElement ce = new CurveElement();
                ce.AppendVertXYB(10, 0, bulge);
                ce.AppendVertXYB(0, 10, 0);

                double r = 15.0;
                double angle = Math.PI / 4.0;
                // This is about (10.607, 10.607), straight out from the arc's midpoint at angle
                // π/4, so the foot is that midpoint.
                Point pt = new Point(r * Math.Cos(angle), r * Math.Sin(angle));
                PointParamsOnCurve p = pt.EvaluateOnCurve(ce);

                Check("POC arc: WasFound",                 p.WasFound);
                Check("POC arc: FoundAtSegment=0",         p.FoundAtSegment == 0);
                Check("POC arc: BulgeOnSegFound=tan(π/8)", Approx(p.BulgeOnSegFound, bulge));
                Check("POC arc: ArcRadius=10",             Approx(p.ArcRadius, 10.0));
                Check("POC arc: ArcInternalAngle=π/2",     Approx(p.ArcInternalAngle, Math.PI / 2.0));
                Check("POC arc: ExtensionAlongLine=π·r/4 = arc-to-45°",
                      Approx(p.ExtensionAlongLine, Math.PI * 10.0 / 4.0));
                Check("POC arc: ExtTo=5 (outside ring by 5)",
                      Approx(p.ExtensionToLine, 5.0));
                Check("POC arc: ExtToSigned=-5 (right of CCW arc)",
                      Approx(p.ExtensionToLineSigned, -5.0));
            }

            // 6. CurveElementParams collection.
            {
                CurveElement ce0 = new CurveElement();
                ce0.AppendVertXYB(0, 0, 0);
                ce0.AppendVertXYB(10, 0, 0);
                CurveElement ce1 = new CurveElement();
                ce1.AppendVertXYB(0, 0, 0);
                // Two segments from the origin: ce0 runs along +x and ce1 along +y. For (3,3) the
                // foot is (3,0) on ce0 and (0,3) on ce1, each 3 along its element.
                ce1.AppendVertXYB(0, 10, 0);

                Point pt = new Point(3.0, 3.0);
                // The second evaluation appends rather than replaces: entry 0 belongs to ce0 and
                // entry 1 to ce1, which the reference checks below confirm.
                pt.EvaluateOnCurve(ce0);
                pt.EvaluateOnCurve(ce1);
                Check("multi: 2 POC entries",     pt.ParametersOnCurve.Count == 2);
                Check("multi: 2 PTC entries",     pt.PositionToCurve.Count == 2);
                Check("multi: POC[0] ExtAlong=3 (ceA horiz)",
                      Approx(pt.ParametersOnCurveAt(0).ExtensionAlongLine, 3.0));
                Check("multi: POC[1] ExtAlong=3 (ceB vert)",
                      Approx(pt.ParametersOnCurveAt(1).ExtensionAlongLine, 3.0));
                Check("multi: POC[0] ref points to ceA",
                      ReferenceEquals(pt.ParametersOnCurveAt(0).ReferenceCurve, ce0));
                Check("multi: POC[1] ref points to ceB",
                      ReferenceEquals(pt.ParametersOnCurveAt(1).ReferenceCurve, ce1));
            }

            // 7. Closed curve, CCW (signed-area > 0) → Inside ⇒ Left.
            // Unit square (0,0)→(1,0)→(1,1)→(0,1)→(0,0). CCW.
            {
                CurveElement ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(1, 0, 0);
                ce.AppendVertXYB(1, 1, 0);
                ce.AppendVertXYB(0, 1, 0);
                // The repeated (0,0) closes the square; the cases below expect the closed-curve
                // methodology rather than Perpendicular.
                ce.AppendVertXYB(0, 0, 0);  // close

                Point pt = new Point(0.5, 0.5);  // inside, foot=centre (0.5,0)
                pt.EvaluateOnCurve(ce);
                Check("closed CCW: inside (0.5,0.5) → LeftOrInside",
                      pt.PositionToCurveAt(0).State == PositionState.LeftOrInside);
                Check("closed: methodology=ClosedCurve",
                      pt.PositionToCurveAt(0).Methodology == FoundMethodology.ClosedCurve);

                Point pt2 = new Point(2.0, 2.0);  // outside, foot=(1,1) corner
                pt2.EvaluateOnCurve(ce);
                Check("closed CCW: outside (2,2) → RightOrOutside",
                      pt2.PositionToCurveAt(0).State == PositionState.RightOrOutside);

                Point pt3 = new Point(0.5, 0.0);  // ON bottom edge
                pt3.EvaluateOnCurve(ce);
                Check("closed: on edge → OnSegment",
                      pt3.PositionToCurveAt(0).State == PositionState.OnSegment);

                // The corner (1,0) is tested apart from the edge point (0.5,0) because OnVertex is
                // expected to take precedence over OnSegment there, as in case 4.
                Point pt4 = new Point(1.0, 0.0);  // ON vertex
                pt4.EvaluateOnCurve(ce);
                Check("closed: at vertex → OnVertex",
                      pt4.PositionToCurveAt(0).State == PositionState.OnVertex);
            }

            // 8. Closed CURVE auto-CCW normalisation (mutation-free).
            // Same unit square but traversed CW: (0,0)→(0,1)→(1,1)→(1,0)→(0,0).
            // Signed area = −1 ⇒ CW. PTC must still classify (0.5,0.5) as Inside,
            // but the input curve must NOT be mutated.
            {
                CurveElement ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(0, 1, 0);
                ce.AppendVertXYB(1, 1, 0);
                ce.AppendVertXYB(1, 0, 0);
                // Shoelace terms for this order are 0, −1, −1 and 0, summing to −2, so the signed
                // area is −1.
                ce.AppendVertXYB(0, 0, 0);

                Point pt = new Point(0.5, 0.5);
                pt.EvaluateOnCurve(ce);
                Check("closed CW: inside still → LeftOrInside (auto-normalised)",
                      pt.PositionToCurveAt(0).State == PositionState.LeftOrInside);
                // This runs after evaluation: true means ce kept its CW vertex order, so the
                // inside result above did not come from reversing ce in place.
                Check("closed CW: input curve was NOT mutated (still CW)",
                      ce.IsClockwise());  // true = still CW
            }

            // 9. CurveElement.Contains — public utility: no params, just bool.
            {
                // Closed 10×10 square.
                CurveElement sq = new CurveElement();
                sq.AppendVertXYB(0, 0, 0);
                sq.AppendVertXYB(10, 0, 0);
                sq.AppendVertXYB(10, 10, 0);
                sq.AppendVertXYB(0, 10, 0);
                sq.AppendVertXYB(0, 0, 0);

                // Contains takes a point and a second argument, which every call here passes as 0;
                // only the boolean result is asserted.
                Check("contains: (5,5) inside square",     sq.Contains(new Point(5,5),   0));
                Check("contains: (-1,5) outside square",    !sq.Contains(new Point(-1,5), 0));
                Check("contains: (11,5) outside square",    !sq.Contains(new Point(11,5), 0));

                // Closed full circle r=5 centred at origin: two semicircle arcs
                // (bulge=+1, CCW) (-5,0)→(5,0)→(-5,0).
                CurveElement arc = new CurveElement();
                arc.AppendVertXYB(-5, 0, 1.0);
                arc.AppendVertXYB( 5, 0, 1.0);
                // Bulge 1 gives θ = 4·atan(1) = π, a half circle. The chord of 10 gives r =
                // 10/(2·sin(π/2)) = 5, so the two arcs trace the full circle through (0,−5) and
                // then (0,5).
                arc.AppendVertXYB(-5, 0, 0.0);
                Check("contains: (0,0) inside circle r=5",   arc.Contains(new Point(0,  0), 0));
                Check("contains: (10,0) outside circle r=5", !arc.Contains(new Point(10, 0), 0));
                // All three vertices lie on y=0, so the straight vertex polygon has zero area. The
                // (0,0) and (4,0) checks can pass only if the arcs are taken into account.
                Check("contains: (4,0) inside (chord ray exits circle at x=±5)",
                                                            arc.Contains(new Point(4,  0), 0));
            }

            // 10. CapJSON round-trip preserves PointParamsOnCurve.
            {
                CurveElement ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(10, 0, 0);

                Point pt = new Point(3.0, 4.0);
                pt.EvaluateOnCurve(ce);
                Point pt2 = new Point(6.0, -1.0);
                // pt (3,4) has its foot at (3,0) and pt2 (6,−1) at (6,0), so the expected
                // along-distances after the round trip are 3 and 6.
                pt2.EvaluateOnCurve(ce);

                Points pts = new Points();
                pts.Point.Add(pt);
                pts.Point.Add(pt2);

                string capJson = pts.ToCapJson();
                // ParametersOnCurve is expected as an array inside each element of the top-level
                // Point array.
                Check("capjson: ParametersOnCurve key present",
                      Newtonsoft.Json.Linq.JObject.Parse(capJson)["Point"]?[0]?["ParametersOnCurve"] is Newtonsoft.Json.Linq.JArray);

                Points pts2 = new Points();
                // Parsing into a fresh Points means the checked values come from the JSON text,
                // not from the original Point objects.
                Check("capjson: parse OK", pts2.FromCapJson(capJson));
                Check("capjson: 2 points round-trip", pts2.Point.Count == 2);
                if (pts2.Point.Count == 2)
                {
                    // ParametersOnCurveAt is nullable here, so each check tests 'is not null'
                    // before reading fields.
                    PointParamsOnCurve? p0 = pts2.Point[0].ParametersOnCurveAt(0);
                    Check("capjson: POC[0] ExtAlong preserved", p0 is not null && Approx(p0.ExtensionAlongLine, 3.0));
                    Check("capjson: POC[0] FoundAtSegment preserved", p0 is not null && p0.FoundAtSegment == 0);
                    Check("capjson: POC[0] AngleAlong preserved", p0 is not null && Approx(p0.AngleAlongLine, 0.0, 1e-12));

                    PointParamsOnCurve? p1 = pts2.Point[1].ParametersOnCurveAt(0);
                    Check("capjson: POC[1] ExtAlong preserved", p1 is not null && Approx(p1.ExtensionAlongLine, 6.0));
                }
            }

            // 11. EvaluatePositionOnly — PTC-only entry (Pull-and-Drop preview primitive).
            // Pin: PTC populated; POC NEVER touched (only EvaluateOnCurve writes POC).
            // Same shape as EvaluateOnCurve's PTC half.
            {
                CurveElement ce = new CurveElement();
                ce.AppendVertXYB(0, 0, 0);
                ce.AppendVertXYB(5, 0, 0);
                ce.AppendVertXYB(5, 5, 0);
                ce.AppendVertXYB(0, 5, 0);
                ce.AppendVertXYB(0, 0, 0);

                // (2,2) is strictly inside the 5×5 square and on no edge, so LeftOrInside is
                // expected rather than OnSegment.
                Point pt = new Point(2.0, 2.0);
                PointPositionToCurve? r = pt.EvaluatePositionOnly(ce);
                // Only the position half is requested: one PositionToCurve entry and zero
                // ParametersOnCurve entries are expected on a Point with no earlier evaluation.
                Check("PositionOnly: PTC populated, POC not",
                      r is not null && pt.PositionToCurve.Count == 1 && pt.ParametersOnCurve.Count == 0);
                Check("PositionOnly: state=LeftOrInside (inside square)",
                      r.State == PositionState.LeftOrInside);
            }

            allPassed = fail == 0;
            lines.Add($"---- {pass} passed, {fail} failed ----");
            return lines;

            // A local function closing over pass, fail and lines; each call adds exactly one
            // report line.
            void Check(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else    { fail++; lines.Add("[FAIL] " + name + (detail is null ? "" : "  -- " + detail)); }
            }
        }

        /// <summary>
        /// An absolute-difference comparison that is inclusive at the bound. For example,
        /// Approx(3.0000000005, 3.0) holds because 5e-10 ≤ 1e-9.
        /// </summary>
        internal static bool Approx(double a, double b, double tol = Eps) => Math.Abs(a - b) <= tol;
    }
}
