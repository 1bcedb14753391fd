/*
 * Checks Defensa3DPlanner.Plan on a straight 40 m axis and on a 60° arc, using a linear surface
 * function as the elevation source. It asserts post stations and heights, cata counts and offsets,
 * barreira detection, rail-path sampling and profile shapes. The layer name passed to Plan is
 * expected to select tripla or barreira behaviour, while the request object toggles catas, the
 * sampling step and the default elevation. Each Check updates shared pass/fail counters and adds a
 * report line, and the summary is appended last.
 */
using System;
using System.Collections.Generic;

using Geometry.ThreeD;

namespace Geometry
{
    /// <summary>
    /// Pure-logic self-test for <see cref="Defensa3DPlanner"/>.
    /// </summary>
    public static class Defensa3DSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            int pass = 0, fail = 0;
            var lines = new List<string>();

            void Check(string name, bool ok, string? detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }

            // Uses an inclusive absolute tolerance of 1e-9 unless the caller passes a looser one.
            static bool Near(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;

            // Ground axis: 40 m along +x at surface z = 100 + x/100 (x = 40 → 100.4).
            static CurveElement LineAxis()
            {
                // Builds a single zero-bulge segment from (0,0) to (40,0), so the tangent is +X
                // everywhere; each call returns a new element, so no two plans share one.
                var axis = new CurveElement();
                axis.AppendVertXYB(0, 0, 0);
                axis.AppendVertXYB(40, 0, 0);
                return axis;
            }
            // The y argument is ignored, so the 0.07 lateral post offset does not change the
            // expected terrain height.
            static double SurfaceZ(double x, double y) => 100.0 + x / 100.0;

            // ---- Basic: defensa (not barreira) on a straight 40 m line ----
            // (catas off so the post assertions stay scoped)
            var basic = Defensa3DPlanner.Plan(LineAxis(), "DEFENSA_IMP",
                new Defensa3DRequest { CatadioptricoInserir = false }, SurfaceZ);
            // The layer name contains neither TRIPLA nor BARREIRA, so the test expects the default
            // defensa in its dupla form.
            Check("not barreira / dupla by default",
                !basic.IsBarreira && basic.Dupla);
            // Pitch 4 → n = floor(40/4) + 1 = 11.
            Check("post count = len/4 + 1", basic.Posts.Count == 11,
                "n=" + basic.Posts.Count.ToString());
            // Posts offset to the LEFT of +X → y = +0.07.
            Check("posts offset to the LEFT of +X (y = +0.07)",
                basic.Posts.Count > 0 && Near(basic.Posts[0].Y, 0.07),
                basic.Posts.Count > 0 ? basic.Posts[0].Y.ToString("0.###") : "-");
            // Index 10 is the last of the 11 posts, and its X is checked with a looser 1e-6
            // tolerance instead of the default 1e-9.
            Check("first/last posts at the ends",
                basic.Posts.Count == 11
                && Near(basic.Posts[0].X, 0.0) && Near(basic.Posts[10].X, 40.0, 1e-6));
            Check("post angle = path tangent (0)",
                basic.Posts.Count > 0 && Near(basic.Posts[0].Angle, 0.0));
            // ZBase = surfaceZ − buried = 100.0 − 1.15 = 98.85; height = 1.15 + 0.7.
            Check("post ZBase = terrain − buried", basic.Posts.Count > 0
                && Near(basic.Posts[0].ZBase, SurfaceZ(0.0, 0.07) - 1.15));
            // The post is 1.15 m buried plus 0.7 m above terrain, giving 1.85 m in total.
            Check("post height = above + buried", basic.Posts.Count > 0
                && Near(basic.Posts[0].Height, 1.15 + 0.7));
            // A defensa is expected to raise its rail profile by 0.5; the barreira case below
            // expects 0.
            Check("rail raise = AlturaPerfil", Near(basic.ProfileRaise, 0.5));
            Check("layer = ELBEREL_3D_DEFENSA", basic.SuggestedLayer == "ELBEREL_3D_DEFENSA");

            // ---- Tangent catas: every 4th station ----
            var withCata = Defensa3DPlanner.Plan(LineAxis(), "DEFENSA",
                new Defensa3DRequest(), SurfaceZ);
            // The default request leaves catas on, unlike the basic case, so the same 11 stations
            // are expected to carry exactly 2 catas.
            Check("tangent: catas every 4th station (2 of 11)",
                withCata.Catadioptricos.Count == 2,
                "n=" + withCata.Catadioptricos.Count.ToString());
            // Dupla default: 0.48 above terrain + 0.04 lateral.
            Check("dupla cata at 0.48 above terrain",
                withCata.Catadioptricos.Count > 0
                && Near(withCata.Catadioptricos[0].ElevationAboveZ, 0.48));
            Check("dupla cata lateral 0.04",
                withCata.Catadioptricos.Count > 0
                && Near(withCata.Catadioptricos[0].LateralShift, 0.04));

            // ---- Tripla: 2 catas per hit, stacked ----
            var tripla = Defensa3DPlanner.Plan(LineAxis(), "DEFENSA_TRIPLA_IMP",
                new Defensa3DRequest(), SurfaceZ);
            // Only the layer name differs from the withCata plan, yet Dupla must now be false.
            Check("tripla detected from layer", !tripla.Dupla);
            // 2 stations × 2 stack entries = 4 catas.
            Check("tripla: 2 catas per hit (4 total)",
                tripla.Catadioptricos.Count == 4,
                "n=" + tripla.Catadioptricos.Count.ToString());
            // Stack offsets 0.567 and 0.383 above terrain.
            Check("tripla stack: upper 0.567 / lower 0.383",
                tripla.Catadioptricos.Count >= 2
                && Near(tripla.Catadioptricos[0].ElevationAboveZ, 0.567)
                && Near(tripla.Catadioptricos[1].ElevationAboveZ, 0.383));
            // Tripla preset is taller than dupla.
            Check("tripla profile preset taller than dupla",
                Defensa3DPlanner.OndaProfile(false).GetBoundingBoxHeight()
                  > Defensa3DPlanner.OndaProfile(true).GetBoundingBoxHeight());

            // ---- Barreira: NJ ground extrusion, no posts ----
            var barr = Defensa3DPlanner.Plan(LineAxis(), "BARREIRA_DUPLA_ALTA",
                new Defensa3DRequest(), SurfaceZ);
            // A barreira is expected to have no posts at all, while catas are still placed along
            // it.
            Check("barreira detected", barr.IsBarreira);
            Check("barreira: no posts", barr.Posts.Count == 0);
            // Dupla barreira: 1 stack entry, sides ±0.12, tangent-relative.
            Check("barreira DUPLA: catas both sides (±0.12)",
                barr.Catadioptricos.Count == 4
                && Near(barr.Catadioptricos[0].LateralShift, 0.12)
                && Near(barr.Catadioptricos[1].LateralShift, -0.12),
                "n=" + barr.Catadioptricos.Count.ToString());
            // Barreira sits ON the ground.
            Check("barreira sits on the ground (raise 0)",
                Near(barr.ProfileRaise, 0.0));
            Check("barreira layer", barr.SuggestedLayer == "ELBEREL_3D_BARREIRA");
            // NJ alta preset taller than baixa.
            Check("NJ alta taller than baixa",
                Defensa3DPlanner.NewJerseyProfile(true).GetBoundingBoxHeight()
                  > Defensa3DPlanner.NewJerseyProfile(false).GetBoundingBoxHeight());

            // ---- Sharp curve → cata on every post ----
            // 60° arc of radius 50: chord = 2·50·sin(30°), bulge = tan(60°/4).
            double ang = Math.PI / 3.0;
            // For a 60° arc of radius 50 the chord is 50 and the bulge is tan(15°) ≈ 0.268, which
            // gives an arc about 52.4 m long.
            double chord = 2.0 * 50.0 * Math.Sin(ang / 2.0);
            var curved = new CurveElement();
            // The bulge is stored on the first vertex and shapes the segment to the second; the
            // closing vertex gets bulge 0.
            curved.AppendVertXYB(0, 0, Math.Tan(ang / 4.0));
            curved.AppendVertXYB(chord, 0, 0);
            var sharp = Defensa3DPlanner.Plan(curved, "DEFENSA",
                new Defensa3DRequest(), SurfaceZ);
            // Only "more than 2 posts" and "equal counts" are asserted, so the exact post spacing
            // on the arc is not fixed by this test.
            Check("sharp curve: cata on every post",
                sharp.Posts.Count > 2 && sharp.Catadioptricos.Count == sharp.Posts.Count,
                $"posts={sharp.Posts.Count} catas={sharp.Catadioptricos.Count}");

            // ---- Linear step → rail-path density ----
            var coarse = Defensa3DPlanner.Plan(LineAxis(), "DEFENSA",
                new Defensa3DRequest { LinearStep = 10.0 }, SurfaceZ);
            // 40 m at step 10 → stations 0,10,20,30,40 = 5.
            Check("rail path: 40/10 → 5 samples", coarse.RailPath.Count == 5,
                "n=" + coarse.RailPath.Count.ToString());
            // z comes from the supplied elevation source at the rail's x/y.
            Check("rail path z from the elevation source",
                coarse.RailPath.Count == 5
                && Near(coarse.RailPath.Item(0).z, SurfaceZ(0.0, 0.0))
                && Near(coarse.RailPath.Item(4).z, SurfaceZ(40.0, 0.0)));
            // Profiles are closed polylines.
            Check("profiles are closed", coarse.Profile != null
                && coarse.Profile!.IsClosed() && Defensa3DPlanner.NewJerseyProfile(false).IsClosed());

            // Null path → empty plan.
            var empty = Defensa3DPlanner.Plan(null, "DEFENSA", new Defensa3DRequest(), SurfaceZ);
            // Plan is called with a null axis and is expected to return a plan with no posts.
            Check("null path → empty plan", empty.Posts.Count == 0);

            // No elevation source → falls back to ElevationDefault.
            var noZ = Defensa3DPlanner.Plan(LineAxis(), "DEFENSA",
                new Defensa3DRequest { ElevationDefault = 7.0, CatadioptricoInserir = false },
                null);
            // With no elevation source, ZBase is expected at ElevationDefault minus the 1.15 m
            // buried depth: 7 − 1.15 = 5.85.
            Check("null elevation source → ElevationDefault",
                noZ.Posts.Count > 0 && Near(noZ.Posts[0].ZBase, 7.0 - 1.15));

            // allPassed is set before the summary line is appended to the end of the report.
            allPassed = fail == 0;
            lines.Add($"\n=== Defensa3D: {pass} passed, {fail} failed ===");
            return lines;
        }

        /// <summary>
        /// Extension used by the profile-height comparisons above; it keeps only the sixth out
        /// value of GetBoundingBox and discards the rest.
        /// </summary>
        private static double GetBoundingBoxHeight(this CurveElement ce)
        {
            ce.GetBoundingBox(out _, out _, out _, out _, out _, out double height);
            return height;
        }
    }
}
