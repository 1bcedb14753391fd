using System;
using System.Collections.Generic;

namespace Geometry.Tangency
{
    /// <summary>
    /// Operações de tangência sobre polilinhas com bulge: concordância num vértice,
    /// remoção de arcos, verificação e correção de tangência.
    /// </summary>
    public static class TangencyEngine
    {
        public const double Eps = 1e-9;
        public const double AngularPrecision = 0.001; // precisão angular (rad)

        /// <summary>Ângulo em B entre BA e BC.</summary>
        private static double InnerAngle(double ax, double ay, double bx, double by, double cx, double cy)
        {
            double ux = ax - bx, uy = ay - by;
            double vx = cx - bx, vy = cy - by;
            double ul = Math.Sqrt(ux * ux + uy * uy);
            double vl = Math.Sqrt(vx * vx + vy * vy);
            if (ul < Eps || vl < Eps) return 0.0;
            double c = (ux * vx + uy * vy) / (ul * vl);
            if (c > 1) c = 1; else if (c < -1) c = -1;
            return Math.Acos(c);
        }

        private static CurveElement Clone(CurveElement ce)
            => new CurveElement
            {
                Vertices = new List<Vertex>(ce.Vertices),
                Properties = ce.Properties == null
                    ? new Dictionary<string, object>()
                    : new Dictionary<string, object>(ce.Properties)
            };

        /// <summary>Concordância no vértice <paramref name="i"/>: se o vértice já tiver arco,
        /// este é removido primeiro; depois o vértice é substituído por dois pontos de
        /// tangência, com o bulge do arco no primeiro (0 em chanfro).</summary>
        public static CurveElement FilletAtVertex(
            CurveElement ce, double radius, int i, bool chamfer, out bool didntHaveArcBefore)
        {
            didntHaveArcBefore = true;

            if (ce == null || radius <= 0) return null;

            var work = Clone(ce);
            if (i < 1 || i > work.VertsUbound - 1) return null;
            if (work.Vertices[i].B != 0.0)
            {
                didntHaveArcBefore = false;
                work = RemoveArc(work, i, out bool arcRemoved);
                if (work == null || !arcRemoved) return null;
                if (i < 1 || i > work.VertsUbound - 1) return null;
            }

            Vertex v = work.Vertices[i];
            Vertex p = work.Vertices[i - 1];
            Vertex q = work.Vertices[i + 1];

            double u1 = p.X - v.X, u2 = p.Y - v.Y;   // dir vértice → anterior
            double u3 = q.X - v.X, u4 = q.Y - v.Y;   // dir vértice → próximo
            double l1 = Math.Sqrt(u1 * u1 + u2 * u2);
            double l2 = Math.Sqrt(u3 * u3 + u4 * u4);
            if (l1 < Eps || l2 < Eps) return null;

            double n1 = u1 / l1, n2 = u2 / l1;
            double n3 = u3 / l2, n4 = u4 / l2;
            double dot = n1 * n3 + n2 * n4;
            if (dot > 1) dot = 1; else if (dot < -1) dot = -1;

            double alpha = Math.Acos(dot);
            if (alpha < Eps || alpha > Math.PI - Eps) return null; // recuo ou co-linear

            double half = alpha / 2.0;
            double now = radius / Math.Tan(half);

            if (now > l1 + Eps || now > l2 + Eps) return null; // tangência fora dos segmentos

            double t1x = v.X + n1 * now, t1y = v.Y + n2 * now;   // ponto de tangência 1
            double t2x = v.X + n3 * now, t2y = v.Y + n4 * now;   // ponto de tangência 2

            double bx = n1 + n3, by = n2 + n4;
            double bl = Math.Sqrt(bx * bx + by * by);
            if (bl < Eps) return null;

            // bulge = tan(ângulo do arco / 4), com sinal conforme o lado.
            double t = Math.Tan((Math.PI - alpha) / 4.0);
            double bulge;
            if (chamfer)
            {
                bulge = 0.0;                                   // cantoneira reta
            }
            else
            {
                double side = (t2x - t1x) * (v.Y - t1y) - (t2y - t1y) * (v.X - t1x);
                double dir = side > 0 ? -1 : +1;
                bulge = dir * t;
            }

            work.AddVertex(t1x, t1y, i, 0.0);                 // insere t1 no índice i
            work.RemoveVertex(i + 1);                   // descarta o vértice original (deslocado +1)
            work.AddVertex(t2x, t2y, i + 1, 0.0);             // insere t2 no índice i + 1

            Vertex center = work.Vertices[i];
            work.Vertices[i] = new Vertex(center.X, center.Y, bulge);

            return work;
        }

        /// <summary>Remove o arco no índice <paramref name="i"/>: substitui os vértices
        /// i e i + 1 pela interseção das retas vizinhas.</summary>
        public static CurveElement RemoveArc(CurveElement ce, int i, out bool ok)
        {
            ok = false;
            if (ce == null) return ce;
            var work = Clone(ce);
            if (i < 1 || i + 2 > work.VertsUbound) return work;
            if (work.Vertices[i].B == 0.0) return work;   // nada a fazer

            Vertex v = work.Vertices[i - 1];
            Vertex p = work.Vertices[i];
            Vertex q = work.Vertices[i + 1];
            Vertex w = work.Vertices[i + 2];

            if (!LineLineIntersect(v.X, v.Y, p.X - v.X, p.Y - v.Y,
                                   q.X, q.Y, w.X - q.X, w.Y - q.Y,
                                   out double nx, out double ny))
                return work; // paralelas

            work.AddVertex(nx, ny, i + 1, 0.0);
            work.RemoveVertex(i);
            work.RemoveVertex(i + 1);

            ok = true;
            return work;
        }

        /// <summary>Verifica se o arco no vértice <paramref name="i"/> é tangente às
        /// retas vizinhas, dentro de <paramref name="precision"/> (rad).</summary>
        public static bool IsTangentAtVertex(CurveElement ce, int i, double precision = AngularPrecision)
        {
            if (ce == null) return false;
            if (i < 1 || i + 2 > ce.VertsUbound) return false;
            if (ce.Vertices[i].B == 0.0) return false;   // riscos por definição não tangente

            Vertex v = ce.Vertices[i - 1];
            Vertex c = ce.Vertices[i];
            Vertex q = ce.Vertices[i + 1];
            Vertex w = ce.Vertices[i + 2];

            if (!LineLineIntersect(v.X, v.Y, c.X - v.X, c.Y - v.Y,
                                   q.X, q.Y, w.X - q.X, w.Y - q.Y,
                                   out double qx1, out double qy1))
                return false;

            if (!CurveElement.ComputeArcGeometry(
                    ce.Vertices[i], ce.Vertices[i + 1],
                    out double radius2, out double cx, out double cy, out double tqx1, out double tqy1, out double d1))
                return false;

            double a1 = InnerAngle(c.X, c.Y, tqx1, tqy1, q.X, q.Y);
            double a2 = InnerAngle(c.X, c.Y, qx1, qy1, q.X, q.Y);

            return Math.Abs(Math.PI - (a1 + a2)) < precision;
        }

        /// <summary>Corrige a tangência mantendo o raio do arco existente.
        /// Sem bulge → devolve o original.</summary>
        public static CurveElement FixTangencyKeepRadius(
            CurveElement ce, int i, out bool wasFixed)
        {
            wasFixed = false;
            if (ce == null) return ce;
            if (i < 0 || i + 1 > ce.VertsUbound) return ce;
            if (ce.Vertices[i].B == 0.0) return ce;   // linha reta → nada
            double currentRad = CurveElement.RadiusFromBulge(ce.Vertices[i], ce.Vertices[i + 1]);
            if (currentRad <= 0) return ce;

            CurveElement filleted;
            bool didntHaveArcBefore;
            filleted = FilletAtVertex(ce, currentRad, i, false, out didntHaveArcBefore);
            if (filleted != null) { wasFixed = true; return filleted; }
            return ce;
        }

        /// <summary>Corrige a tangência em todos os vértices.</summary>
        public static CurveElement MakeAllTangent(CurveElement ce, out List<bool> results)
        {
            results = new List<bool>();
            if (ce == null) return ce;
            var work = Clone(ce);
            work.RemoveDuplicateVertices(Eps);

            for (int i = 0; i < work.VertsUbound; i++)
            {
                work = FixTangencyKeepRadius(work, i, out bool fixedOk);
                results.Add(fixedOk);
            }
            return work;
        }

        /// <summary>Adiciona arcos em todos os vértices sem arco; em curva fechada
        /// trata também o vértice de fecho.</summary>
        public static CurveElement AddArcsAll(
        CurveElement ce, double radius, bool chamfer, out List<bool> results)
        {
            results = new List<bool>();
            if (ce == null || radius <= 0) return ce;
            var work = Clone(ce);

            int i = 1;
            while (i < work.VertsUbound)
            {
                if (work.Vertices[i].B == 0.0)
                {
                    var candidate = FilletAtVertex(work, radius, i, chamfer, out bool ok);
                    // a concordância acrescenta um vértice: salta-o.
                    if (candidate != null && candidate.VertsUbound == work.VertsUbound + 1)
                    {
                        work = candidate;
                        results.Add(true);
                        i++;
                    }
                    else
                    {
                        results.Add(false);
                    }
                }
                i++;
            }

            if (work.IsClosed(Eps))
            {
                if (work.CycleVerticesClosedCurve(1, false))
                {
                    int last = work.VertsUbound - 1;
                    if (last >= 1 && work.Vertices[last].B == 0.0)
                    {
                        var candidate = FilletAtVertex(work, radius, last, chamfer, out bool ok);
                        if (candidate != null && candidate.VertsUbound == work.VertsUbound + 1)
                        {
                            work = candidate;
                            results.Add(true);
                        }
                        else results.Add(false);
                    }
                }
            }

            return work;
        }

        /// <summary>Remove todos os arcos interiores com <see cref="RemoveArc"/>.</summary>
        public static CurveElement RemoveAllArcs(CurveElement ce, out List<bool> results)
        {
            results = new List<bool>();
            if (ce == null) return ce;
            var work = Clone(ce);

            int i = 1;
            while (i <= work.VertsUbound - 2)
            {
                if (work.Vertices[i].B != 0.0)
                {
                    var candidate = RemoveArc(work, i, out bool ok);
                    if (ok)
                    {
                        work = candidate;
                        results.Add(true);
                    }
                    else results.Add(false);
                }
                i++;
            }

            return work;
        }

        /// <summary>Zera o bulge em todos os vértices. count: bulges zerados.</summary>
        public static CurveElement RemoveAllBulges(CurveElement ce, out int count)
        {
            count = 0;
            if (ce == null) return ce;
            var work = Clone(ce);

            for (int i = 0; i < work.Vertices.Count; i++)
            {
                Vertex v = work.Vertices[i];
                if (v.B != 0.0)
                {
                    work.Vertices[i] = new Vertex(v.X, v.Y, 0.0);
                    count++;
                }
            }
            return work;
        }

        /// <summary>Remove vértices consecutivos coincidentes (tolerância <see cref="Eps"/>).</summary>
        public static CurveElement RemoveCoincident(CurveElement ce, out int removed)
        {
            removed = 0;
            if (ce == null) return ce;
            var work = Clone(ce);
            removed = work.RemoveDuplicateVertices(Eps);
            return work;
        }

        /// <summary>Inverte o sentido da curva.</summary>
        public static CurveElement Reverse(CurveElement ce)
        {
            if (ce == null) return ce;
            var work = Clone(ce);
            work.Reverse();
            return work;
        }

        /// <summary>Raio do segmento <paramref name="i"/> (0 se inválido).</summary>
        public static double SegmentRadius(CurveElement ce, int i)
        {
            if (ce == null || i < 0 || i + 1 > ce.VertsUbound) return 0.0;
            return CurveElement.RadiusFromBulge(ce.Vertices[i], ce.Vertices[i + 1]);
        }

        /// <summary>Comprimento do segmento <paramref name="i"/> (0 se inválido).</summary>
        public static double SegmentLength(CurveElement ce, int i)
        {
            if (ce == null || i < 0 || i + 1 > ce.VertsUbound) return 0.0;
            return CurveElement.SegmentLength(ce.Vertices[i], ce.Vertices[i + 1]);
        }

        private static bool LineLineIntersect(
            double px1, double py1, double dx1, double dy1,
            double px2, double py2, double dx2, double dy2,
            out double x, out double y)
        {
            x = 0; y = 0;
            double det = dx1 * dy2 - dy1 * dx2;
            if (Math.Abs(det) < 1e-12) return false;           // paralelas
            double t = ((px2 - px1) * dy2 - (py2 - py1) * dx2) / det;
            x = px1 + t * dx1;
            y = py1 + t * dy1;
            return true;
        }
    }
}
