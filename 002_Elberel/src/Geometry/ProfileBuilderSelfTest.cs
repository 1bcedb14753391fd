/*
 * Builds a small planar surface whose elevation equals x, samples it along a straight axis with
 * ProfileBuilder.FromSurface, and checks the profile's station (X) against its elevation (Y). The
 * profile is then passed to ProfileVisibility.Analyze. The guard checks expect an invalid profile
 * for a null surface, a non-positive step, and an axis lying outside the triangles.
 */
using System;
using System.Collections.Generic;
using ElbeRel.Surfaces;

namespace Geometry
{
    /// <summary>Headless checks for <see cref="Geometry.Alignment.ProfileBuilder"/>—the TIN/surface→profile feed.</summary>
    public static class ProfileBuilderSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>(); int pass = 0, fail = 0;

            // A single up-ramp over 0..100: z = x.
            var te  = new Surface();
            // Each triangle takes three x,y,z corners with z equal to x. Together the two cover x
            // from -10 to 110 and y from -60 to 60, split along the diagonal from (-10,-60) to
            // (110,60).
            te.AddTriangle(new TinTriangle(-10, -60, -10, 110, -60, 110, 110, 60, 110));
            te.AddTriangle(new TinTriangle(-10, -60, -10, 110,  60, 110,  -10, 60,  -10));
            te.BuildGridIndex(100, 100);
            // The point (50,0) lies exactly on the shared diagonal y = x - 50, so either triangle
            // gives z = 50.
            double z = te.ElevationAt(50, 0, out bool okPt);
            Check("surface z(50,0) = 50", okPt && Near(z, 50), $"found={okPt} z={z}", ref lines, ref pass, ref fail);

            // Eixo along the ramp's mid line (y = 0), stations 0..100.
            var axis = new CurveElement();
            axis.AppendVertXYB(0, 0, 0);
            axis.AppendVertXYB(100, 0, 0);

            // The axis runs along y = 0 from x = 0 to 100, so station equals x. With z = x, every
            // sampled vertex should have Y equal to X, from (0,0) to (100,100).
            var prof = Geometry.Alignment.ProfileBuilder.FromSurface(axis, te, 10);
            Check("profile built (valid)", prof.IsValid, $"verts={prof.Vertices.Count}",
                  ref lines, ref pass, ref fail);
            Check("profile starts at station 0, elev 0", Near(prof.FirstVertex.X, 0) && Near(prof.FirstVertex.Y, 0),
                  $"{prof.FirstVertex.X},{prof.FirstVertex.Y}", ref lines, ref pass, ref fail);
            Check("profile ends at station 100, elev 100", Near(prof.LastVertex.X, 100) && Near(prof.LastVertex.Y, 100),
                  $"{prof.LastVertex.X},{prof.LastVertex.Y}", ref lines, ref pass, ref fail);
            var track = true;
            foreach (var v in prof.Vertices) if (!Near(v.Y, v.X)) track = false;
            Check("elevation tracks station on the ramp (z=x)", track, "", ref lines, ref pass, ref fail);

            // The profile feeds straight into visibility: a plain ramp is smooth, no restriction.
            var hits = Geometry.Alignment.ProfileVisibility.Analyze(prof, 1.2,
                80, false, 10, 0);
            // A constant grade has no crest or sag, so Analyze is expected to report no hits.
            Check("ramp profile → no sight restriction", hits.Count == 0, $"got {hits.Count}",
                  ref lines, ref pass, ref fail);

            // ---- guards ----
            Check("null surface → empty", !Geometry.Alignment.ProfileBuilder.FromSurface(axis, null, 10).IsValid,
                  "", ref lines, ref pass, ref fail);
            Check("step<=0 → empty", !Geometry.Alignment.ProfileBuilder.FromSurface(axis, te, 0).IsValid,
                  "", ref lines, ref pass, ref fail);
            var offSite = new CurveElement();
            // y = 1000 lies far beyond the ±60 band that the triangles cover.
            offSite.AppendVertXYB(0, 1000, 0); offSite.AppendVertXYB(100, 1000, 0); // far outside the TIN
            Check("eixo off the surface → empty", !Geometry.Alignment.ProfileBuilder.FromSurface(offSite, te, 10).IsValid,
                  "", ref lines, ref pass, ref fail);

            allPassed = fail == 0;
            lines.Insert(0, $"{nameof(ProfileBuilderSelfTest)}: {pass} passed, {fail} failed");
            return lines;
        }

        static void Check(string name, bool ok, string detail, ref List<string> lines, ref int pass, ref int fail)
        { if (ok) pass++; else fail++; lines.Add($"[{(ok ? "PASS" : "FAIL")}] {name}{(detail == "" ? "" : "  " + detail)}"); }
        /// <summary>
        /// Near allows 1e-4 of floating-point error in interpolated stations and elevations.
        /// </summary>
        internal static bool Near(double a, double b) => Math.Abs(a - b) < 1e-4;
    }
}
