// Tests for "CurvesAnalysis" / "CurvesCriteria" (Brazil + Peru).
//
//  1. Building an eixo where KNOWN consecutive segments form an acentuada /
//     tangente / sinalizável sequence; the algorithm must reproduce the expected
//     grouping (element structure + curve count).
//  2. Pure-geometry unit checks for the arc radius / internal angle and each criterion.

namespace Geometry;

using Geometry.Analytics;

public static class CurvesAnalysisSelfTest
{
    public static IReadOnlyList<string> Run(out bool allPassed)
    {
        var lines = new List<string>();
        int pass = 0, fail = 0;

        void Check(string name, bool ok, string? detail = null)
        {
            if (ok) { pass++; lines.Add("[PASS] " + name); }
            else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
        }

        var c = CurvesCriteria.Contran();

        // ---------------- pure geometry ----------------
        {
            // Arc start -> end with known r (chord c = 2 r sin θ/2) must recover r and θ.
            // chord 50 with r 50: θ = 2 asin(25/50) = 60°.
            double r = 50.0, th = 60.0 * Math.PI / 180.0;
            double chord = 2.0 * r * Math.Sin(th / 2.0);
            double bulge = Math.Tan(th / 4.0);
            var s1 = new Vertex(0, 0, bulge);          // departure vertex encoding the arc
            var s2 = new Vertex(chord, 0, 0);          // arc end
            Check("ArcRadius ≈ 50",
                  Near(CurvesAnalysis.ArcRadius(s1, s2), r, 1e-6),
                  CurvesAnalysis.ArcRadius(s1, s2).ToString("0.000"));
            double ang = CurvesAnalysis.ArcInternalAngle(s1);
            Check("ArcInternalAngle ≈ 60°",
                  Near(ang, th, 1e-9), ang.ToString("0.0000"));

            // A straight segment (bulge 0) has radius 0 and is not an arc.
            Check("Straight segment → radius 0",
                  CurvesAnalysis.ArcRadius(new Vertex(0, 0, 0), new Vertex(10, 0, 0)) == 0.0);
        }

        // ---------------- criteria (Contran) ----------------
        {
            Check("Acentuada Brasil: R50/60° → true",
                  CurvesAnalysis.IsAcentuadaBrasil(ArcStart(50, 60), ArcEnd(50, 60), c));
            Check("Acentuada Brasil: R100/50° → true",
                  CurvesAnalysis.IsAcentuadaBrasil(ArcStart(100, 50), ArcEnd(100, 50), c));
            Check("Acentuada Brasil: R600/20° → false",
                  !CurvesAnalysis.IsAcentuadaBrasil(ArcStart(600, 20), ArcEnd(600, 20), c));

            // Sinalizável (DNIT): R < 450 and θ ≥ 45°.
            Check("Sinalizavel Brasil: R200/50° → true",
                  CurvesAnalysis.IsSinalizavelBrasil(ArcStart(200, 50), ArcEnd(200, 50), c));
            Check("Sinalizavel Brasil: R200/30° → false (angle < 45)",
                  !CurvesAnalysis.IsSinalizavelBrasil(ArcStart(200, 30), ArcEnd(200, 30), c));
            Check("Sinalizavel Brasil: R600/50° → false (R >= 450)",
                  !CurvesAnalysis.IsSinalizavelBrasil(ArcStart(600, 50), ArcEnd(600, 50), c));
            Check("Sinalizavel Brasil: straight → false",
                  !CurvesAnalysis.IsSinalizavelBrasil(new Vertex(0, 0, 0), new Vertex(10, 0, 0), c));

            // Curva-U (Peru) with the Peru default criteria.
            Check("CurvaU Peru: 130° → true",
                  CurvesAnalysis.IsCurvaUPeru(ArcStart(50, 130), ArcEnd(50, 130), CurvesCriteria.PeruDefault()));
            Check("CurvaU Peru: 90° → false",
                  !CurvesAnalysis.IsCurvaUPeru(ArcStart(50, 90), ArcEnd(50, 90), CurvesCriteria.PeruDefault()));

            // Peru rules (no criteria argument).
            Check("Acentuada Peru: R30/40° → true",
                  CurvesAnalysis.IsAcentuadaPeru(ArcStart(30, 40), ArcEnd(30, 40)));
            Check("Sinalizavel Peru: R100/35° → true",
                  CurvesAnalysis.IsSinalizavelPeru(ArcStart(100, 35), ArcEnd(100, 35)));
        }

        // ---------------- end-to-end grouping ----------------
        {
            // Build the side eixo via a turtle:
            //   tangent 100 → arc R=50 θ=60 (ACENTUADA)
            //   tangent 30  → arc R=200 θ=50 (SINALIZAVEL)
            //   tangent 200 → arc R=50 θ=60 (ACENTUADA)
            var tr = new Turtle();
            tr.Tangent(100.0);
            tr.Arc(50.0, 60.0);
            tr.Tangent(30.0);
            tr.Arc(200.0, 50.0);
            tr.Tangent(200.0);
            tr.Arc(50.0, 60.0);
            tr.End();                       // terminating vertex, bulge 0

            var side = new CurveElement { Vertices = tr.Verts };
            var eixo = new Curve();
            eixo.AddCurveElement(side);

            var result = CurvesAnalysis.AnalyseSignableCurves(eixo, c);

            // One signable group expected (anchored at the Acentuada, tangente, Sinalizavel —
            // the trailing acentuada arc has no successor tangente so it is dumped).
            Check("Grouping: exactly 1 group (trailing arc dropped)",
                  result.Count == 1, "count=" + result.Count);

            if (result.Count == 1)
            {
                var grp = result.Groups.Curves[0];
                Check("Group has 3 elements (acentuada, tangente, sinalizavel)",
                      grp.Count == 3, "elements=" + grp.Count);
                var cls = new List<SignableCurveClass>();
                foreach (var e in grp.CurveElements)
                    cls.Add(CurvesAnalysis.ClassOf(e));
                Check("Element 0 = Acentuada", grp.Count == 3 && cls[0] == SignableCurveClass.Acentuada);
                Check("Element 1 = Tangente (bridge)", grp.Count == 3 && cls[1] == SignableCurveClass.Tangente);
                Check("Element 2 = Sinalizavel", grp.Count == 3 && cls[2] == SignableCurveClass.Sinalizavel);

                // The group records its curve count under "curvas".
                grp.Properties.TryGetValue("curvas", out var curvas);
                Check("Group curve count (curvas) = 2", curvas != null && curvas.ToString() == "2",
                      "curvas=" + curvas);

                // Quirk #3: a Sinalizavel element may be ALSO flagged acentuada=true.
                Check("Sinalizavel element flagged acentuada=true (VBA quirk)",
                      grp.Count == 3 && grp.CurveElements[2].Properties.ContainsKey("acentuada"));

                // Width set on the built elements.
                Check("Elements carry constant width 10",
                      grp.Count == 3
                      && grp.CurveElements[0].Properties.TryGetValue("Acad.ConstantWidth", out var w)
                      && Convert.ToDouble(w) == 10.0);
            }

            // Guard: empty / null eixo -> empty result, no crash.
            Check("Null eixo → empty result",
                  CurvesAnalysis.AnalyseSignableCurves(null, c).Count == 0);
            Check("Empty eixo → empty result",
                  CurvesAnalysis.AnalyseSignableCurves(new Curve(), c).Count == 0);
        }

        allPassed = fail == 0;
        lines.Add($"\n=== CurvesAnalysis: {pass} passed, {fail} failed ===");
        return lines;
    }

    // ---- helpers -------------------------------------------------------

    /// <summary>The "start" (bulge-carrying) vertex of an arc with radius r and sweep angleDeg.
    /// Chord = 2 r sin θ/2, bulge = tan(θ/4).</summary>
    static Vertex ArcStart(double r, double angleDeg)
    {
        double th = angleDeg * Math.PI / 180.0;
        return new Vertex(0, 0, Math.Tan(th / 4.0));
    }

    static Vertex ArcEnd(double r, double angleDeg)
    {
        double th = angleDeg * Math.PI / 180.0;
        double chord = 2.0 * r * Math.Sin(th / 2.0);
        return new Vertex(chord, 0, 0);
    }

    static bool Near(double a, double b, double tol) => Math.Abs(a - b) <= tol;

    /// <summary>Minimal left-turn turtle that assembles a CurveElement vertex list:
    /// each Arc writes the OPEN vertex carrying the bulge, advances along the chord, then
    /// turns by θ.</summary>
    sealed class Turtle
    {
        double _x, _y, _h;
        public List<Vertex> Verts = new();

        public void Tangent(double len)
        {
            Verts.Add(new Vertex(_x, _y, 0));
            _x += len * Math.Cos(_h);
            _y += len * Math.Sin(_h);
        }

        public void Arc(double r, double angleDeg)
        {
            double th = angleDeg * Math.PI / 180.0;
            double chord = 2.0 * r * Math.Sin(th / 2.0);
            double bulge = Math.Tan(th / 4.0);
            Verts.Add(new Vertex(_x, _y, bulge));
            double mid = _h + th / 2.0;
            _x += chord * Math.Cos(mid);
            _y += chord * Math.Sin(mid);
            _h += th;
        }

        public void End() => Verts.Add(new Vertex(_x, _y, 0));
    }
}
