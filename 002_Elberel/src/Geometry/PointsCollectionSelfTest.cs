/*
 * Exercises the Points collection: adding and inserting, indexed and end access, removal,
 * substitution and swap, duplicate removal, and sorting by distance, coordinate, polar angle and
 * on-curve parameters. It also covers the centroid, translate, rotate, scale and stand-up
 * transforms, bounding boxes, slicing, equality, cloning and building from arrays. Each section
 * builds fresh collections with the local Make helper, so a mutation in one section does not shift
 * indices another relies on. Results go through the same Check and Near pattern and come back as
 * report lines plus an allPassed flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ElbeRel.Data;

namespace Geometry
{
    /// <summary>
    /// Headless behaviour checks for the <see cref="Points"/> collection surface.
    /// Call <c>Geometry.PointsCollectionSelfTest.Run(out bool allPassed)</c> from the C# interactive window.
    /// </summary>
    public static class PointsCollectionSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            void Check(string name, bool ok, string detail = null) { if (ok) { pass++; lines.Add("[PASS] " + name); } else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); } }
            bool Near(double a, double b, double tol = 1e-9) => Math.Abs(a - b) <= tol;
            // Make uses the one-argument Add overload. The checks below pass -1 as the position,
            // which appends in every case here.
            Points Make(params (double x, double y)[] xy) { var p = new Points(); foreach (var t in xy) p.Add(new Point(t.x, t.y)); return p; }

            // ---------- Add / Item / First / Last ----------
            var set = new Points();
            var added = set.Add(new Point(1, 1), -1);
            set.Add(new Point(2, 2), -1);
            Check("Add → Count 2", set.Count == 2);
            // Add is expected to return the same instance it stored, not a copy.
            Check("Add returns the point", ReferenceEquals(added, set.Item(0)));
            Check("Item(0)", Near(set.Item(0).x, 1));
            // An out-of-range index is expected to return null rather than throw.
            Check("Item out of range → null", set.Item(9) == null);

            // Add(null) → empty point.
            var emptyAdded = set.Add(null, -1);
            // Add(null) is expected to create a new point at the origin, which becomes the third
            // element of set.
            Check("Add() makes an empty point", emptyAdded != null && Near(emptyAdded.x, 0));

            // insert BEFORE inserts at that index
            var ins = Make((0, 0), (2, 2));
            // Position 1 inserts before the current index 1, giving x values 0, 1 and 2.
            ins.Add(new Point(1, 1), 1);
            Check("Add before:1 inserts", Near(ins.Item(1).x, 1) && ins.Count == 3);

            var qa = Make((1, 1), (2, 2), (3, 3));
            Check("First", Near(qa.First.x, 1));
            Check("Second", Near(qa.Second.x, 2));
            Check("Last", Near(qa.Last.x, 3));
            Check("SecondToLast", Near(qa.SecondToLast.x, 2));
            Check("First of empty → null", new Points().First == null);

            // ---------- Remove ----------
            var rm = Make((1, 1), (2, 2), (3, 3));
            // After index 1 is removed, the former index 2 shifts down to 1, so Item(1).x is 3.
            rm.RemoveAt(1);
            Check("RemoveAt(1) → (1,1),(3,3)", rm.Count == 2 && Near(rm.Item(1).x, 3));
            rm.RemoveLast();
            Check("RemoveLast", rm.Count == 1);

            var rr = Make((1, 1), (2, 2));
            // p0 is captured by reference so that HasRef and RemoveByRef can be checked by
            // identity.
            Point p0 = rr.Item(0);
            Check("HasRef true", rr.HasRef(p0));
            Check("RemoveByRef", rr.RemoveByRef(p0) && rr.Count == 1);
            Check("HasRef false after remove", !rr.HasRef(p0));

            // ---------- Substitute / Swap ----------
            var sw = Make((1, 1), (2, 2), (3, 3));
            sw.Substitute(1, new Point(9, 9));
            Check("Substitute", Near(sw.Item(1).x, 9));
            // Swap runs after the substitution, so the order before it is 1, 9, 3 and after it is
            // 3, 9, 1.
            sw.Swap(0, 2);
            Check("Swap", Near(sw.Item(0).x, 3) && Near(sw.Item(2).x, 1));

            // ---------- RemoveAllPoints ----------
            var clr = Make((1, 1), (2, 2));
            clr.RemoveAllPoints();
            Check("RemoveAllPoints", clr.Count == 0);

            // ---------- RemoveDuplicates ----------
            var dup = Make((1, 1), (5, 5), (1, 1), (2, 2));
            // The input x values are 1, 5, 1, 2. The expected result is 5, 1, 2: the earlier (1,1)
            // is dropped and the later one keeps its place.
            dup.RemoveDuplicates();
            Check("RemoveDuplicates → 3 left", dup.Count == 3, $"got {dup.Count}");
            Check("RemoveDuplicates keeps last (1,1) after (5,5)",
                Near(dup.Item(0).x, 5) && Near(dup.Item(1).x, 1) && Near(dup.Item(2).x, 2));

            // RemoveDuplicatesOrdered: collapse ADJACENT runs only
            var dupOrd = Make((1, 1), (1, 1), (2, 2), (1, 1));
            // Only the first two (1,1) are adjacent, so they collapse to one, leaving 1, 2, 1 with
            // the final (1,1) kept.
            dupOrd.RemoveDuplicatesOrdered();
            Check("RemoveDuplicatesOrdered → 3 (adjacent run collapsed)",
                dupOrd.Count == 3 && Near(dupOrd.Item(0).x, 1) && Near(dupOrd.Item(2).x, 1));

            // ---------- SortByDistFromRefPoint ----------
            var d = Make((10, 0), (3, 0), (7, 0));
            // The reference point is (0,0) and false means ascending, so distances sort as 3, 7,
            // 10.
            d.SortByDistFromRefPoint(0, 0, false, SortCoordsOption.DistFromRefPt);
            Check("Sort by distance from origin → 3,7,10", Near(d.Item(0).x, 3) && Near(d.Item(1).x, 7) && Near(d.Item(2).x, 10));

            var xs = Make((10, 0), (3, 0), (7, 0));
            // The true argument reverses the order, giving descending X.
            xs.SortByDistFromRefPoint(0, 0, true, SortCoordsOption.X);
            Check("Sort by X reversed → 10,7,3", Near(xs.Item(0).x, 10) && Near(xs.Item(2).x, 3));

            var ang = Make((1, 0), (0, 1), (-1, 0));
            // Angles about (0,0) are 0 for (1,0), π/2 for (0,1) and π for (-1,0), in ascending
            // order.
            ang.SortByDistFromRefPoint(0, 0, false, SortCoordsOption.PolarAngle);
            Check("Sort by polar angle → 0,π/2,π", Near(ang.Item(0).x, 1) && Near(ang.Item(1).y, 1) && Near(ang.Item(2).x, -1));

            // ---------- SortByPointOnCurveParameter ----------
            var po = new Points();
            foreach (double x in new double[] { 30, 10, 20 })
            {
                var bp = new Point(x, 0);
                // Each point's ExtensionAlongLine equals its x, so the along-line order is the
                // same as the x order.
                bp.ParametersOnCurveAdd(new PointParamsOnCurve { ExtensionAlongLine = x, WasFound = true });
                po.Add(bp, -1);
            }
            // Index 0 selects the first parameter set on each point, the one added above.
            po.SortByPointOnCurveParameter(0, SortCoordsOption.ExtensionAlongLine, false, false, true);
            Check("Sort along-line → 10,20,30", Near(po.Item(0).x, 10) && Near(po.Item(1).x, 20) && Near(po.Item(2).x, 30));

            // 2-point closed: FoundAtSegment must break the ExtensionToLine tie
            var cp = new Points();
            // The two points share a position and ExtensionToLine 0; only FoundAtSegment differs,
            // 3 against 1.
            var p1 = new Point(0, 0); p1.ParametersOnCurveAdd(new PointParamsOnCurve { ExtensionToLine = 0, FoundAtSegment = 3, WasFound = true });
            var p2 = new Point(0, 0); p2.ParametersOnCurveAdd(new PointParamsOnCurve { ExtensionToLine = 0, FoundAtSegment = 1, WasFound = true });
            cp.Add(p1, -1); cp.Add(p2, -1);
            cp.SortByPointOnCurveParameter(0, SortCoordsOption.ExtensionToLine, false, false, true);
            // The point found on segment 1 must come first even though both have ExtensionToLine==0.
            Check("2-pt on-vertex disambiguation by FoundAtSegment", cp.Item(0).ParametersOnCurveAt(0).FoundAtSegment == 1);

            // ---------- Centroid ----------
            var cen = Make((0, 0), (2, 0), (2, 2), (0, 2));
            // The four square corners average to (1,1).
            Check("Centroid (1,1)", Near(cen.Centroid().x, 1) && Near(cen.Centroid().y, 1));

            // ---------- Translate / Rotate / Scale ----------
            var tr = Make((1, 1), (2, 2));
            tr.TranslateXYAll(10, 20);
            Check("TranslateXYAll", Near(tr.Item(0).x, 11) && Near(tr.Item(1).y, 22));

            var ro = Make((1, 0));
            // A counterclockwise quarter turn about the origin maps (1,0) to (0,1).
            ro.RotateAll(Math.PI / 2, new Point(0, 0));
            Check("RotateAll(π/2) about origin → (0,1)", Near(ro.Item(0).x, 0) && Near(ro.Item(0).y, 1));

            var sc = Make((2, 2));
            // Separate x and y factors about the origin map (2,2) to (4,6).
            sc.ScaleAll(2, 3, new Point(0, 0));
            Check("ScaleAll(2,3)", Near(sc.Item(0).x, 4) && Near(sc.Item(0).y, 6));

            var su = new Points();
            su.Add(new Point(0, 10, 0));
            // A quarter turn about the X axis moves y into z, so (0,10,0) becomes (0,0,10).
            su.StandUpXAll(Math.PI / 2, new Point(0, 0, 0));
            Check("StandUpXAll(π/2) → y0,z10", Near(su.Item(0).y, 0) && Near(su.Item(0).z, 10));

            // ---------- BoundingBox ----------
            var bb = Make((1, 5), (3, 2), (-2, 4));
            // topLeft holds the minimum x and y (-2,2) and bottomRight holds the maximum (3,5).
            // The method returns true for a non-empty set.
            Check("BoundingBox corners", bb.BoundingBox(out Point topLeft, out Point bottomRight)
                && Near(topLeft.x, -2) && Near(topLeft.y, 2) && Near(bottomRight.x, 3) && Near(bottomRight.y, 5));

            CurveElement rect = bb.BoundingBoxReal();
            // The closed rectangle is expected as five vertices, the last repeating the first.
            Check("BoundingBoxReal → closed 5-vtx rect", rect != null && rect.Vertices.Count == 5 && rect.IsClosed());

            // An empty collection returns false; both out points are discarded.
            bool ok = new Points().BoundingBox(out Point _, out Point _);
            Check("BoundingBox empty → false", !ok);

            // ---------- ToPointsInterval (shares refs) ----------
            var iv = Make((0, 0), (1, 1), (2, 2), (3, 3), (4, 4));
            // Both bounds are inclusive, so indices 1 to 3 give three points.
            Points slice = iv.ToPointsInterval(1, 3);
            Check("ToPointsInterval [1..3] → 3 pts", slice.Count == 3 && Near(slice.Item(0).x, 1) && Near(slice.Item(2).x, 3));
            // The upper bound 99 is clamped to the last index 4, giving indices 3 and 4.
            Points clamped = iv.ToPointsInterval(3, 99);
            Check("ToPointsInterval upper clamps", clamped.Count == 2);
            // The slice holds the same Point objects, so editing a slice point changes the
            // original.
            Check("ToPointsInterval shares refs", ReferenceEquals(slice.Item(0), iv.Item(1)));

            // ---------- IsEqualSet / Equal ----------
            var eq1 = Make((1, 1), (2, 2));
            var eq2 = Make((1, 1), (2, 2));
            var eqDiff = Make((1, 1), (2, 9));
            Check("IsEqualSet equal", eq1.IsEqualSet(eq2));
            Check("IsEqualSet not equal", !eq1.IsEqualSet(eqDiff));
            Check("IsEqualSet length mismatch", !eq1.IsEqualSet(Make((1, 1))));
            Check("Equal alias", eq1.Equal(eq2));

            // ---------- Clone ----------
            var orig = Make((1, 1), (2, 2));
            orig.Properties["k"] = "v";
            // The clone is expected to be deep: points and Properties are copied, so edits to cp2
            // do not reach orig.
            Points cp2 = orig.Clone();
            cp2.Item(0).x = 99;
            cp2.Add(new Point(3, 3));
            Check("Clone independent count", orig.Count == 2);
            Check("Clone independent coords", Near(orig.Item(0).x, 1));
            Check("Clone copied properties", (string)cp2.Properties["k"] == "v");

            // ---------- FromArray / FromArrayFlat ----------
            var arr = new double[,] { { 1, 2, 3 }, { 4, 5, 6 } };
            // Each row of the 2D array becomes one point as x, y, z.
            Points from2d = new Points().FromArray(arr);
            Check("FromArray → 2 pts", from2d.Count == 2 && Near(from2d.Item(1).x, 4) && Near(from2d.Item(1).z, 6));

            double[] flat = { 1, 2, 3, 4, 5, 6 };
            // The flat array is read in triples x, y, z: {1,2,3} and {4,5,6}.
            Points from1d = new Points().FromArrayFlat(flat);
            Check("FromArrayFlat → 2 pts", from1d.Count == 2 && Near(from1d.Item(0).y, 2) && Near(from1d.Item(1).z, 6));

            allPassed = fail == 0;
            lines.Add($"--- {pass} passed, {fail} failed ---");
            return lines;
        }
    }
}
