/*
 * Pins single rules of the geometry core with small, hand-computed inputs. These cover projecting
 * a figure onto an axis, kilometre formatting, station equations, curve averaging, CSV lookup, CAP
 * JSON round trips and feeding accesses onto a host line. Each test builds its own straight lines
 * with CurveElement.CreateLine and checks exact stations, coordinates or flags.
 */
using System;
using System.Linq;
using Geometry;
using Geometry.Alignment;
using Xunit;
using Point = Geometry.Point;

namespace ElbeRel.Tests
{
    /// <summary>Rules of the geometry core that the jobs rest on and the self-tests leave open.</summary>
    public class GeometryCoreTests
    {
        private static CurveElement Line(double x1, double y1, double x2, double y2) => CurveElement.CreateLine(x1, y1, x2, y2);

        [Fact]
        public void ReferenceProjection_KeepsAFigureDrawnAgainstTheEixo()
        {
            var figure = new Curve();
            figure.AddCurveElement(Line(600, 5, 400, 5));
            // The figure runs backward from 600 to 400, 5 off the axis, and must still give one
            // interval with Start 400 before End 600.
            var intervals = ReferenceProjection.ToIntervals(figure, Line(0, 0, 1000, 0));
            var union = StationIntervalMath.Union(intervals);
            Assert.Single(union);
            Assert.Equal(400, union[0].Start, 6);
            Assert.Equal(600, union[0].End, 6);
        }

        [Fact]
        public void KmFormatting_CarriesRoundingIntoTheKilometre()
        {
            var eixo = Line(0, 0, 2000, 0);
            // 999.6 rounds to 1000 and must carry into 1+000 rather than 0+1000, while 999.4 stays
            // 0+999.
            Assert.Equal("1+000", eixo.GetKmFromPointFormatted(new Point(999.6, 5)));
            Assert.Equal("0+999", eixo.GetKmFromPointFormatted(new Point(999.4, 5)));
        }

        [Fact]
        public void PointAtStation_AppliesTheStationEquationsLikeStationAtPoint()
        {
            var eixo = Line(0, 0, 100, 0);
            // With the equation (50, 100), x 70 reads as station 170, and PointAtStation must map
            // 170 back to x 70.
            eixo.AddStationEquation(50, 100);
            double station = eixo.StationAtPoint(70, 0);
            Assert.Equal(170, station, 6);
            Assert.Equal(70, eixo.PointAtStation(station).x, 6);
        }

        [Fact]
        public void AverageCurve_NotByNearestVertexes_InteriorFollowsTheSwappedEnds()
        {
            var a = new CurveElement();
            a.FromXYList(0, 0, 50, 0, 100, 0);
            var b = Line(100, 10, 0, 10);
            // The second line runs from x 100 to x 0, against the first. The five interior x
            // values must still ascend from 25 to 75 in steps of 12.5.
            var mid = a.AverageCurve(b, 4, 0.25, byNearestVertexes: false);
            var xs = mid.Vertices.Select(v => v.X).ToArray();
            Assert.Equal(new[] { 25.0, 37.5, 50.0, 62.5, 75.0 }, xs);
        }

        [Fact]
        public void CsvLookup_ReportsFailureWhenNothingMatches()
        {
            // The out flag is false for text that is not CSV and for a missing key, and true for
            // LFO3, whose second column is returned.
            CsvLookup.ProcvFromCsv(5, "hello", out bool notCsv);
            CsvLookup.ProcvFromCsv("LFO9", "LFO2,red\nLFO3,blue\n", out bool missingKey, false);
            string hit = CsvLookup.ProcvFromCsv("LFO3", "LFO2,red\nLFO3,blue\n", out bool found, false);
            Assert.False(notCsv);
            Assert.False(missingKey);
            Assert.True(found);
            Assert.Equal("blue", hit);
        }

        [Fact]
        public void Points_CapJsonSkipsTheCurveBackReference()
        {
            var tri = new CurveElement();
            tri.FromXYList(0, 0, 10, 0, 10, 10);
            var curve = new Curve();
            curve.AddCurveElement(tri);
            // recordReferenceCurve adds a ref_curve back-reference that ToCapJson must leave out,
            // while an ordinary property such as Label survives.
            Points pts = tri.ToPoints(recordReferenceCurve: true);
            pts.Point[0].Properties["Label"] = "A";

            var back = new Points();
            Assert.True(back.FromCapJson(pts.ToCapJson()));
            Assert.Equal(2, back.Count);
            Assert.Equal("A", back.First.Properties["Label"]);
            Assert.False(back.First.Properties.ContainsKey("ref_curve"));
        }

        [Fact]
        public void AcessoFeeder_OneWayEndingAtTheHostFlowsIn_AndFarWaysAreIgnored()
        {
            var corridor = new MultiCurve();
            var toHost = new Curve();
            toHost.Properties["oneway"] = "yes";
            toHost.AddCurveElement(Line(40, 30, 40, 2));   // digitised toward the host, ends 2 m from it
            corridor.AddCurve(toHost);
            var far = new Curve();
            far.AddCurveElement(Line(20, 200, 20, 100));
            corridor.AddCurve(far);

            // The one-way line ends 2 m from the host, within JunctionThreshold 5, so it joins at
            // station 40 at π/2 flowing in. The far line ends 100 m away and is ignored without
            // any log entry.
            var r = AcessoFeeder.Feed(Line(0, 0, 100, 0), corridor, new AcessoFeederOptions { JunctionThreshold = 5, LegLength = 10 });
            var only = Assert.Single(r.Acessos);
            Assert.Equal(AcessoDirection.In, only.Direction);
            Assert.Equal(40, only.Station, 6);
            Assert.Equal(Math.PI / 2, only.Angle, 6);
            Assert.Empty(r.Log);
        }

        [Fact]
        public void Space_KeepsMultiCurvePropertiesAndNestedPoints()
        {
            var mc = new MultiCurve();
            var cv = new Curve();
            cv.AddCurveElement(Line(0, 0, 1, 1));
            mc.AddCurve(cv);
            mc.Properties["Layer"] = "OSM";
            var inner = new Space();
            inner.Add(new Points().FromArrayFlat(new double[] { 1, 2, 3 }));
            var sp = new Space();
            sp.Add(mc);
            sp.Add(inner);

            var back = new Space();
            // The round trip must keep the MultiCurve's Layer and the Points nested in the inner
            // Space; the flat array 1,2,3 is one point with z 3.
            Assert.True(back.FromCapJson(sp.ToCapJson(false)));
            Assert.Equal("OSM", ((MultiCurve)back.Items[0]).Properties["Layer"]);
            var pts = (Points)back.EnumerateDrawables().Last();
            Assert.Equal(3, pts.First.z, 9);
        }
    }
}
