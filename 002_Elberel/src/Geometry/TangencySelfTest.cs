/*
 * Checks TangencyEngine's corner operations (fillet, chamfer, arc removal, tangency repair) and
 * its whole-polyline operations, returning report lines and a pass flag. Most checks start from
 * the L-shaped path that MakeL builds fresh on each call. Others use a four-vertex stepped path, a
 * path with a duplicate vertex, and obtuse and acute corners. The local ok helper counts results.
 * The summary is inserted at index 0 after all checks, so it heads the report. As these checks
 * read it, the bulge B on vertex i describes the segment from i to i+1, and 0 means straight.
 */
using Geometry;
using Geometry.Tangency;

namespace Geometry
{
    /// <summary>
    /// Geometry checks for the tangency tools: fillet, chamfer, arc removal,
    /// fix-tangency and the whole-polyline operations of <c>TangencyEngine</c>.
    /// </summary>
    public static class TangencySelfTest
    {
        public static System.Collections.Generic.IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new System.Collections.Generic.List<string>();
            int pass = 0, fail = 0;

            // Unlike HatchMakerSelfTest, any non-empty detail is appended to passing lines as well
            // as failing ones.
            void ok(string name, bool cond, string detail = "")
            {
                if (cond) pass++; else fail++;
                lines.Add((cond ? "[PASS] " : "[FAIL] ") + name + (detail.Length == 0 ? "" : "  " + detail));
            }

            // ----- L path: (0,10) -> (0,0) -> (10,0), 90 degree corner at vertex 1 -----

            // --- FilletAtVertex on the 90 degree corner ---
            var r1 = TangencyEngine.FilletAtVertex(MakeL(), 2.0, 1, false, out bool arc1);
            // At the right-angle corner of the L with radius 2, each tangent point lies r /
            // tan(90°/2) = 2 from the corner along its leg. That gives T1 = (0,2) and T2 = (2,0),
            // and turns 3 vertices into 4.
            ok("fillet: not null", r1 != null);
            if (r1 != null)
            {
                ok("fillet: 4 vertices", r1.Vertices.Count == 4, $"got {r1.Vertices.Count}");
                ok("fillet: didntHaveArcBefore", arc1);
                // T1 on leg 0-1 (-Y): (0, 2). T2 on leg 1-2 (+X): (2, 0).
                ok("fillet: T1 on +Y leg (0,2)",
                    Near(r1.Vertices[1].X, 0) && Near(r1.Vertices[1].Y, 2), $"({r1.Vertices[1].X},{r1.Vertices[1].Y})");
                ok("fillet: T2 on +X leg (2,0)",
                    Near(r1.Vertices[2].X, 2) && Near(r1.Vertices[2].Y, 0), $"({r1.Vertices[2].X},{r1.Vertices[2].Y})");
                // radius must be exactly d = 2
                var rr = TangencyEngine.SegmentRadius(r1, 1);
                ok("fillet: radius ≈ 2", Near(rr, 2.0), $"r={rr}");
                // the bulge must be positive (arc bulges out toward the corner)
                ok("fillet: bulge positive (apex toward corner)", r1.Vertices[1].B > 0, $"b={r1.Vertices[1].B}");
                ok("fillet: vertex is tangent",
                    TangencyEngine.IsTangentAtVertex(r1, 1));
            }

            // --- Chamfer: straight bevel between T1 & T2 ---
            var r2 = TangencyEngine.FilletAtVertex(MakeL(), 2.0, 1, true, out bool arc2);
            ok("chamfer: not null", r2 != null);
            if (r2 != null)
            {
                ok("chamfer: 4 vertices", r2.Vertices.Count == 4);
                ok("chamfer: no bulge (straight bevel)",
                    r2.Vertices[1].B == 0, $"b={r2.Vertices[1].B}");
                ok("chamfer: tangent points placed",
                    Near(r2.Vertices[1].Y, 2) && Near(r2.Vertices[2].X, 2));
            }

            // --- RemoveArc inverts the same geometry ---
            var r3 = TangencyEngine.FilletAtVertex(MakeL(), 2.0, 1, false, out _);
            // RemoveArc on the arc at vertex 1 is expected to rebuild the sharp corner at the
            // legs' meeting point (0,0) and drop back to 3 vertices.
            var r4 = TangencyEngine.RemoveArc(r3, 1, out bool ok4);
            ok("remove-arc: ok", ok4);
            ok("remove-arc: 3 vertices", r4.Vertices.Count == 3, $"got {r4.Vertices.Count}");
            ok("remove-arc: corner restored to (0,0)",
                Near(r4.Vertices[1].X, 0) && Near(r4.Vertices[1].Y, 0), $"({r4.Vertices[1].X},{r4.Vertices[1].Y})");
            ok("remove-arc: corner is sharp (b=0)", r4.Vertices[1].B == 0);

            // --- validation: a radius too large for the legs must be rejected ---
            var r5 = TangencyEngine.FilletAtVertex(MakeL(), 20.0, 1, false, out _);
            // Radius 20 at a right angle needs a tangent distance of 20 along each leg, but the
            // legs are only 10 long.
            ok("fillet: oversize radius rejected", r5 == null);
            // the end vertices cannot be filleted
            ok("fillet: vertex 0 rejected", TangencyEngine.FilletAtVertex(MakeL(), 2.0, 0, false, out _) == null);
            ok("fillet: last vertex rejected", TangencyEngine.FilletAtVertex(MakeL(), 2.0, 2, false, out _) == null);

            // --- FIX-TANGENCY keeps R ---
            // Take a valid fillet, perturb the corner's bulge until tangency
            // breaks, and confirm fix-tangency restores it.
            var rb = TangencyEngine.FilletAtVertex(MakeL(), 2.0, 1, false, out _);
            var bad = rb.Vertices[1];
            // Scaling the bulge by 1.4 changes the arc's sweep between the same tangent points, so
            // it no longer meets the legs tangentially.
            rb.Vertices[1] = new Vertex(bad.X, bad.Y, bad.B * 1.4); // off-tangency
            ok("perturbed arc: not tangent", !TangencyEngine.IsTangentAtVertex(rb, 1));
            var ftr = TangencyEngine.FixTangencyKeepRadius(rb, 1, out bool fok);
            ok("fix-tangency: reported fixed", fok);
            // Only tangency is checked here; the radius of the repaired arc is not compared.
            ok("fix-tangency: now tangent", TangencyEngine.IsTangentAtVertex(ftr, 1));

            // ----- Whole-polyline operations -----
            // Path: (0,0) → (10,0) → (10,10) → (20,10). Corners at vertices 1 and 2.

            var longPath = new CurveElement();
            longPath.AppendVertXYB(0, 0, 0);
            longPath.AppendVertXYB(10, 0, 0);
            longPath.AppendVertXYB(10, 10, 0);
            longPath.AppendVertXYB(20, 10, 0);

            // --- AddArcsAll fillets every corner ---
            var hat = TangencyEngine.AddArcsAll(longPath, 2.0, false, out var hatOk);
            // Both corners are right angles with radius 2 and legs of 10, so each corner vertex
            // becomes two tangent points: 4 + 2 = 6 vertices. hatOk holds one flag per corner, in
            // path order.
            ok("add-all: 6 vertices (2 corners filleted)",
                hat.Vertices.Count == 6, $"got {hat.Vertices.Count}");
            ok("add-all: both corners reported ok",
                hatOk.Count == 2 && hatOk[0] && hatOk[1]);
            ok("add-all: corner 1 tangent",
                TangencyEngine.IsTangentAtVertex(hat, 1));
            // The first fillet shifts indices by one, so the second corner's arc starts at vertex
            // 3 (0, T1, T2, T1′, T2′, end).
            ok("add-all: corner 2 tangent",
                TangencyEngine.IsTangentAtVertex(hat, 3));

            // --- Remove all arcs ---
            var longPath2 = new CurveElement();
            // A new copy of the same path, so this check does not depend on what AddArcsAll did
            // with longPath.
            longPath2.AppendVertXYB(0, 0, 0);
            longPath2.AppendVertXYB(10, 0, 0);
            longPath2.AppendVertXYB(10, 10, 0);
            longPath2.AppendVertXYB(20, 10, 0);
            var hat2 = TangencyEngine.AddArcsAll(longPath2, 2.0, false, out _);
            var hatNoArcs = TangencyEngine.RemoveAllArcs(hat2, out var hatRemoved);
            ok("remove-all: back to 4 vertices",
                hatNoArcs.Vertices.Count == 4, $"got {hatNoArcs.Vertices.Count}");
            // The original corners (10,0) and (10,10) must come back where the legs meet.
            ok("remove-all: corners restored",
                Near(hatNoArcs.Vertices[1].X, 10) && Near(hatNoArcs.Vertices[1].Y, 0) &&
                Near(hatNoArcs.Vertices[2].X, 10) && Near(hatNoArcs.Vertices[2].Y, 10));
            ok("remove-all: no bulges left",
                !hatNoArcs.HasBulge());

            // --- Remove bulges (snap only) ---
            var filletOnce = TangencyEngine.FilletAtVertex(MakeL(), 2.0, 1, false, out _);
            // RemoveAllBulges only zeroes bulges, reporting how many it changed; the one fillet
            // arc gives 1, and the tangent points stay, so there are still 4 vertices.
            var snapped = TangencyEngine.RemoveAllBulges(filletOnce, out int bChanged);
            ok("remove-bulges: one zeroed", bChanged == 1, $"got {bChanged}");
            ok("remove-bulges: vertex count unchanged",
                snapped.Vertices.Count == filletOnce.Vertices.Count);
            ok("remove-bulges: no bulges", !snapped.HasBulge());

            // --- Make all tangent (R-preserving fix-all) ---
            var filletR = TangencyEngine.FilletAtVertex(MakeL(), 2.0, 1, false, out _);
            var rBefore = TangencyEngine.SegmentRadius(filletR, 1);
            // The fillet is already tangent, so MakeAllTangent should leave it tangent with its
            // radius unchanged within 1e-6.
            var fixedAll = TangencyEngine.MakeAllTangent(filletR, out _);
            ok("make-all-tangent: still tangent", TangencyEngine.IsTangentAtVertex(fixedAll, 1));
            ok("make-all-tangent: radius preserved",
                Near(TangencyEngine.SegmentRadius(fixedAll, 1), rBefore),
                $"{TangencyEngine.SegmentRadius(fixedAll, 1)} vs {rBefore}");

            // --- Reverse ---
            var revPath = TangencyEngine.Reverse(MakeL());
            // (0,10) → (0,0) → (10,0) reversed = (10,0) → (0,0) → (0,10)
            ok("reverse: first↔last swapped",
                Near(revPath.Vertices[0].X, 10) && Near(revPath.Vertices[0].Y, 0) &&
                Near(revPath.Vertices[2].X, 0) && Near(revPath.Vertices[2].Y, 10));

            // --- Remove coincident ---
            var dup = new CurveElement();
            dup.AppendVertXYB(0, 0, 0);
            dup.AppendVertXYB(0, 0, 0); // duplicate
            dup.AppendVertXYB(10, 0, 0);
            // Two consecutive vertices at (0,0) collapse into one, so 3 vertices become 2.
            var dedup = TangencyEngine.RemoveCoincident(dup, out int removed);
            ok("remove-coincident: one removed", removed == 1, $"got {removed}");
            ok("remove-coincident: 2 vertices left", dedup.Vertices.Count == 2);

            // ----- Obtuse corner (~135 deg): (-10,10) -> (0,0) -> (10,0) -----
            var obtuse = new CurveElement();
            obtuse.AppendVertXYB(-10, 10, 0);
            obtuse.AppendVertXYB(0, 0, 0);
            obtuse.AppendVertXYB(10, 0, 0);
            // The legs from (0,0) point to (-10,10) and (10,0), 135° apart; with radius 2 the
            // tangent distance is 2 / tan(67.5°) ≈ 0.83, well inside both legs.
            var ro = TangencyEngine.FilletAtVertex(obtuse, 2.0, 1, false, out _);
            ok("obtuse: filleted", ro != null);
            ok("obtuse: tangent", ro != null && TangencyEngine.IsTangentAtVertex(ro, 1));
            ok("obtuse: radius ≈ 2", ro != null && Near(TangencyEngine.SegmentRadius(ro, 1), 2.0));

            // ----- Acute corner (~45 deg): (10,10) -> (0,0) -> (10,0) -----
            var acute = new CurveElement();
            acute.AppendVertXYB(10, 10, 0);
            acute.AppendVertXYB(0, 0, 0);
            acute.AppendVertXYB(10, 0, 0);
            // The legs are 45° apart; with radius 1 the tangent distance is 1 / tan(22.5°) ≈ 2.41,
            // still shorter than either leg (≈14.1 and 10).
            var ra = TangencyEngine.FilletAtVertex(acute, 1.0, 1, false, out _);
            ok("acute: filleted", ra != null);
            ok("acute: tangent", ra != null && TangencyEngine.IsTangentAtVertex(ra, 1));
            ok("acute: radius ≈ 1", ra != null && Near(TangencyEngine.SegmentRadius(ra, 1), 1.0));

            allPassed = fail == 0;
            // Inserting the summary at the top puts it before the detail lines, the reverse of
            // HatchMakerSelfTest.
            lines.Insert(0, $"TangencySelfTest: {pass} passed, {fail} failed");
            return lines;
        }

        /// <summary>
        /// Strict comparison, with a default tolerance of 1e-6.
        /// </summary>
        internal static bool Near(double a, double b, double t = 1e-6) => System.Math.Abs(a - b) < t;

        /// <summary>
        /// A right-angle corner at index 1, from (0,10) down to (0,0) and then to (10,0); both legs
        /// are 10 long and all bulges are 0.
        /// </summary>
        internal static CurveElement MakeL()
        {
            var cv = new CurveElement();
            cv.AppendVertXYB(0, 10, 0);
            cv.AppendVertXYB(0, 0, 0);
            cv.AppendVertXYB(10, 0, 0);
            return cv;
        }
    }
}
