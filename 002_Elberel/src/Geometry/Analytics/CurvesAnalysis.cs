/*
 * Classifies the arc segments of an alignment polyline into signable curve classes by radius and
 * internal angle, under either a Brasil rule set drawn from configurable thresholds or a Peru rule
 * set with fixed thresholds, and groups consecutive classified arcs into curves.
 * AnalyseSignableCurves walks every segment of every element and tests each one in priority order:
 * curva U (Peru only), then acentuada, then sinalizável, then short tangent. Classified segments
 * build up a current Curve. A tangent run that reaches MinTangent closes that group, its trailing
 * tangents are stripped, and it is stored with its arc count.
 */
using System;
using System.Linq;

namespace Geometry.Analytics
{
    /// <summary>
    /// Angular thresholds are held in radians. Contran and PeruDefault differ only in Culture, and
    /// the Peru predicates read none of the A1/A2 fields.
    /// </summary>
    public sealed class CurvesCriteria
    {
        public static double DegToRad(double deg) => deg * Math.PI / 180.0;
        public static double RadToDeg(double rad) => rad * 180.0 / Math.PI;

        public static CurvesCriteria Contran() => new CurvesCriteria { Culture = AnalysisCulture.Brasil };
        public static CurvesCriteria PeruDefault() => new CurvesCriteria { Culture = AnalysisCulture.Peru };

        public AnalysisCulture Culture = AnalysisCulture.Brasil;

        public double MinTangent       = 60.0;
        public double MinSegmentLength = 10.0;

        public double A1Raio1   =  60.0;
        public double A1Angulo1 = DegToRad(30.0);
        public double A1Raio2   = 120.0;
        public double A1Angulo2 = DegToRad(45.0);

        public double A2Raio1   =  60.0;
        public double A2Raio2   = 120.0;
        public double A2Angulo1 = DegToRad(30.0);
        public double A2Angulo2 = DegToRad(45.0);
        public double A2Criterio2Raio         = 450.0;
        public double A2Criterio2Angulo       = DegToRad(45.0);
        /// <summary>
        /// Chooses the comparison used by the second sinalizável band: false keeps angles at or
        /// above A2Criterio2Angulo, true keeps angles at or below it.
        /// </summary>
        public bool   A2Criterio2AngleLessOrEqual = false;

        /// <summary>
        /// Used only by the Peru curva U test; the default is 120 degrees.
        /// </summary>
        public double CurvaUAngulo = DegToRad(120.0);
    }

    public sealed class CurvesAnalysisResult
    {
        public MultiCurve Groups { get; } = new MultiCurve();
        public int Count => Groups.Count;
    }

    public static class CurvesAnalysis
    {
        public const string PropClass         = "curva.classe";
        public const string PropCurvas        = "curvas";
        public const string PropConstWidth    = "Acad.ConstantWidth";
        public const string PropSinalizavelFlag = "acentuada";

        public const double DefaultWidth = 10.0;

        public static double ArcRadius(Vertex v1, Vertex v2)
            => CurveElement.RadiusFromBulge(v1, v2);

        /// <summary>
        /// A bulge is tan(angle/4), so the angle is 4·atan(|B|). For example, B = 1 gives π (180°),
        /// and B ≈ 0.414 gives π/2.
        /// </summary>
        public static double ArcInternalAngle(Vertex v1)
            => 4.0 * Math.Atan(Math.Abs(v1.B));

        public static bool IsAcentuadaBrasil(Vertex v1, Vertex v2, CurvesCriteria c)
        {
            if (v1.B == 0.0) return false;
            double r = ArcRadius(v1, v2);
            double a = ArcInternalAngle(v1);

            // With the defaults, r = 100 and a = 50° fails the first rule (r > 60) but passes the
            // second (r < 120, a ≥ 45°).
            if (r <= c.A1Raio1 && a >  c.A1Angulo1) return true;
            if (r <  c.A1Raio2 && a >= c.A1Angulo2) return true;
            return false;
        }

        public static bool IsSinalizavelBrasil(Vertex v1, Vertex v2, CurvesCriteria c)
        {
            if (v1.B == 0.0) return false;
            double r = ArcRadius(v1, v2);
            double a = ArcInternalAngle(v1);

            // The first band is 60 ≤ r < 120 with 30° ≤ a < 45°, and the second is 120 ≤ r < 450.
            // Sharper arcs never reach these checks from AnalyseSignableCurves, because acentuada
            // is tested first.
            if (c.A2Raio1 <= r && r <  c.A2Raio2 && c.A2Angulo1 <= a && a < c.A2Angulo2) return true;
            if (c.A2Criterio2AngleLessOrEqual)
            {
                if (c.A2Raio2 <= r && r <  c.A2Criterio2Raio && a <= c.A2Criterio2Angulo) return true;
            }
            else
            {
                if (c.A2Raio2 <= r && r <  c.A2Criterio2Raio && a >= c.A2Criterio2Angulo) return true;
            }
            return false;
        }

        public static bool IsAcentuadaPeru(Vertex v1, Vertex v2)
        {
            if (v1.B == 0.0) return false;
            double r = ArcRadius(v1, v2);
            double a = ArcInternalAngle(v1);

            // Peru uses fixed radii here, so r = 50 with a = 40° is not acentuada, because 45° is
            // needed once r ≥ 40.
            if (r < 40.0                            && a >= CurvesCriteria.DegToRad(30.0)) return true;
            if (40.0 <= r && r < 80.0               && a >= CurvesCriteria.DegToRad(45.0)) return true;
            return false;
        }

        public static bool IsSinalizavelPeru(Vertex v1, Vertex v2)
        {
            if (v1.B == 0.0) return false;
            double r = ArcRadius(v1, v2);
            double a = ArcInternalAngle(v1);

            // An arc with r < 40 and a < 30° is neither acentuada nor sinalizável and falls
            // through to tangent handling.
            if (40.0 <= r && r < 300.0 && CurvesCriteria.DegToRad(30.0) <= a && a < CurvesCriteria.DegToRad(45.0)) return true;
            if (80.0 <= r && r < 300.0 && CurvesCriteria.DegToRad(45.0) <= a)                                      return true;
            return false;
        }

        public static bool IsCurvaUPeru(Vertex v1, Vertex v2, CurvesCriteria c)
        {
            if (v1.B == 0.0) return false;
            double a = ArcInternalAngle(v1);
            // No radius check is made; any arc sharper than CurvaUAngulo qualifies.
            return a > c.CurvaUAngulo;
        }

        public static CurvesAnalysisResult AnalyseSignableCurves(Curve eixo, CurvesCriteria criteria)
        {
            var result = new CurvesAnalysisResult();
            if (eixo == null) return result;

            // Null criteria falls back to the Brasil (Contran) defaults.
            CurvesCriteria cfg = criteria ?? CurvesCriteria.Contran();
            bool isPeru = cfg.Culture == AnalysisCulture.Peru;

            var current    = new Curve();
            int  curvCount = 0;
            double tanLen  = 0.0;
            bool produced  = false;

            for (int ci = 0; ci < eixo.CurveElements.Count; ci++)
            {
                CurveElement src = eixo.CurveElements[ci];
                if (src == null) continue;

                for (int si = 0; si <= src.SegsUbound; si++)
                {
                    Vertex v1 = src.Vertices[si];
                    Vertex v2 = src.Vertices[si + 1];

                    double segLen = CurveElement.SegmentLength(v1, v2);
                    // A segment shorter than MinSegmentLength is treated as straight. Because
                    // bulgeOk needs a strictly greater length, a segment exactly MinSegmentLength
                    // long keeps its bulge but is still never classified as a curve.
                    double zb     = segLen < cfg.MinSegmentLength ? 0.0 : v1.B;

                    Vertex v1a = new Vertex(v1.X, v1.Y, zb);
                    bool bulgeOk = segLen > cfg.MinSegmentLength;

                    // Each class resets tanLen and counts toward curvCount, then `continue` skips
                    // the tangent and closing logic for that segment.
                    if (isPeru && bulgeOk && IsCurvaUPeru(v1a, v2, cfg))
                    {
                        current.AddCurveElement(MakeSeg(v1a, v2, SignableCurveClass.CurvaU));
                        produced = true; tanLen = 0; curvCount++;
                        continue;
                    }

                    bool acentOk = bulgeOk && (isPeru
                        ? IsAcentuadaPeru(v1a, v2)
                        : IsAcentuadaBrasil(v1a, v2, cfg));
                    if (acentOk)
                    {
                        current.AddCurveElement(MakeSeg(v1a, v2, SignableCurveClass.Acentuada));
                        produced = true; tanLen = 0; curvCount++;
                        continue;
                    }

                    bool sinOk = bulgeOk && (isPeru
                        ? IsSinalizavelPeru(v1a, v2)
                        : IsSinalizavelBrasil(v1a, v2, cfg));
                    if (sinOk)
                    {
                        current.AddCurveElement(MakeSeg(v1a, v2, SignableCurveClass.Sinalizavel));
                        produced = true; tanLen = 0; curvCount++;
                        continue;
                    }

                    // A tangent is kept only after a produced segment and while the accumulated
                    // tangent stays below MinTangent. With MinTangent 60, tangents of 25 then 30
                    // are kept (tanLen 55), and a following 10 gives 65, which closes the group.
                    if ((segLen + tanLen) < cfg.MinTangent && produced)
                    {
                        CurveElement tan = MakeSeg(v1a, v2, SignableCurveClass.Tangente);
                        // In Brasil mode, consecutive tangents merge into the previous tangent
                        // element: its end vertex is dropped and this segment's start and end are
                        // appended with zero bulge. Peru keeps one element per tangent.
                        if (!isPeru && current.Count > 0 &&
                            ClassOf(current.CurveElements[current.Count - 1]) == SignableCurveClass.Tangente)
                        {
                            CurveElement last = current.CurveElements[current.Count - 1];
                            last.RemoveLastVertex();
                            last.AppendCoord(new Point(v1a.X, v1a.Y), 0.0);
                            last.AppendCoord(new Point(v2.X, v2.Y),  0.0);
                        }
                        else
                        {
                            current.AddCurveElement(tan);
                        }
                        produced = true;
                        tanLen  += segLen;
                    }
                    else
                    {
                        produced = false;
                    }

                    if (!produced)
                    {
                        if (CurveHasElement(current))
                        {
                            // Trailing tangents are removed so a closed group ends on a classified
                            // arc. If only tangents remain, the group is discarded.
                            while (current.CurveElements.Count > 0 &&
                                   ClassOf(current.CurveElements.Last()) == SignableCurveClass.Tangente)
                                current.CurveElements.RemoveAt(current.CurveElements.Count - 1);

                            if (CurveHasElement(current))
                            {
                                // curvCount counts the classified arcs in the group, not its
                                // tangents.
                                current.Properties[PropCurvas] = curvCount;
                                result.Groups.AddCurve(current);
                            }
                            tanLen    = 0.0;
                            curvCount = 0;
                        }
                        // A fresh Curve is started whenever nothing was produced, including when
                        // the old one was empty.
                        current = new Curve();
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Builds a two-vertex element with the bulge on the start vertex and a zero bulge at the
        /// end. The class is stored as an int, which ClassOf reads back.
        /// </summary>
        private static CurveElement MakeSeg(Vertex v1, Vertex v2, SignableCurveClass cls)
        {
            var ce = new CurveElement();
            ce.AppendVertXYB(v1.X, v1.Y, v1.B);
            ce.AppendVertXYB(v2.X, v2.Y, 0.0);
            ce.Properties[PropClass] = (int)cls;
            ce.Properties[PropConstWidth] = DefaultWidth;
            if (cls == SignableCurveClass.Sinalizavel)
                ce.Properties[PropSinalizavelFlag] = true;
            return ce;
        }

        public static SignableCurveClass ClassOf(CurveElement ce)
        {
            // The value is parsed through ToString, so it is read whether it was stored as an int
            // or as a string. A missing value, a non-numeric value or an undefined code yields
            // None.
            if (ce != null &&
                ce.Properties.TryGetValue(PropClass, out object val) &&
                val != null &&
                int.TryParse(val.ToString(), out int code) &&
                Enum.IsDefined(typeof(SignableCurveClass), code))
            {
                return (SignableCurveClass)code;
            }
            return SignableCurveClass.None;
        }

        /// <summary>
        /// Counts a curve as non-empty only if at least one of its elements is non-null and valid.
        /// </summary>
        private static bool CurveHasElement(Curve cv)
        {
            if (cv == null) return false;
            foreach (CurveElement ce in cv.CurveElements)
                if (ce != null && ce.IsValid) return true;
            return false;
        }
    }
}
