/*
 * Holds one road access on an alignment and converts it to and from a two-vertex CurveElement
 * whose Properties carry every field under the K_ keys. ToCurveElement orders the vertices by
 * direction, with the junction first for Out and last for In, and FromCurveElement uses the stored
 * direction to tell junction from tip again. Flip changes the instance itself and returns it.
 */
using System;
using System.Collections.Generic;

namespace Geometry.Alignment
{
    /// <summary>
    /// Um acesso num eixo: junção, rumo da perna saindo do eixo, sentido (saída/entrada) e dados da via OSM.
    /// Desenhado como um traço de <see cref="LegLength"/>: na saída começa na junção, na entrada termina nela.
    /// </summary>
    public class AcessoFlow
    {
        /// <summary>
        /// These property keys are shared by ToCurveElement and FromCurveElement, so renaming one
        /// stops traces written earlier from being read.
        /// </summary>
        internal const string K_DIRECTION = "acesso.direction";
        internal const string K_ANGLE = "acesso.angle";
        internal const string K_LEG = "acesso.legLength";
        internal const string K_STATION = "acesso.station";
        internal const string K_NAME = "name";
        internal const string K_ROAD = "road";
        internal const string K_HIGHWAY = "highway";
        internal const string K_ONEWAY = "oneway";

        public Point Junction { get; set; }
        /// <summary>Rumo (rad) da perna, da junção para fora do eixo.</summary>
        public double Angle { get; set; }
        public AcessoDirection Direction { get; set; }
        public double LegLength { get; set; }
        public string Name { get; set; } = "";
        public string Road { get; set; } = "";
        public string Highway { get; set; } = "";
        public string Oneway { get; set; } = "";
        /// <summary>Estação da junção no eixo hospedeiro.</summary>
        public double Station { get; set; }

        /// <summary>
        /// A null junction becomes the origin, so Junction is not null after construction.
        /// </summary>
        public AcessoFlow(Point junction, double angle, AcessoDirection direction, double legLength)
        {
            Junction = junction ?? new Point(0, 0);
            Angle = angle;
            Direction = direction;
            LegLength = legLength;
        }

        /// <summary>Inverte o sentido.</summary>
        public AcessoFlow Flip()
        {
            Direction = Direction == AcessoDirection.Out ? AcessoDirection.In : AcessoDirection.Out;
            return this;
        }

        /// <summary>Traço junção→ponta (saída) ou ponta→junção (entrada), com todos os campos nas Properties.</summary>
        public CurveElement ToCurveElement()
        {
            // The tip lies LegLength along Angle from the junction. For example, junction (0,0),
            // angle π/2 and leg 15 give a tip of about (0, 15).
            double tipX = Junction.x + Math.Cos(Angle) * LegLength;
            double tipY = Junction.y + Math.Sin(Angle) * LegLength;
            var ce = new CurveElement();
            if (Direction == AcessoDirection.Out)
            {
                ce.AppendVertXYB(Junction.x, Junction.y);
                ce.AppendVertXYB(tipX, tipY);
            }
            else
            {
                ce.AppendVertXYB(tipX, tipY);
                ce.AppendVertXYB(Junction.x, Junction.y);
            }
            ce.Tipo = AlignmentType.Acesso;
            // Direction is stored as its enum name so FromCurveElement can parse it back
            // case-insensitively, while angle, leg and station are stored as numbers.
            ce.Properties[K_DIRECTION] = Direction.ToString();
            ce.Properties[K_ANGLE] = Angle;
            ce.Properties[K_LEG] = LegLength;
            ce.Properties[K_STATION] = Station;
            ce.Properties[K_NAME] = Name ?? "";
            ce.Properties[K_ROAD] = Road ?? "";
            ce.Properties[K_HIGHWAY] = Highway ?? "";
            ce.Properties[K_ONEWAY] = Oneway ?? "";
            return ce;
        }

        /// <summary>Lê um traço gravado por <see cref="ToCurveElement"/>; null quando não é um acesso.</summary>
        public static AcessoFlow FromCurveElement(CurveElement ce)
        {
            if (ce == null || !ce.IsValid || ce.Properties == null) return null;
            // The direction key is what marks a trace as an access, so without it, or with an
            // unparseable value, the result is null.
            if (!ce.Properties.TryGetValue(K_DIRECTION, out object d)
                || !Enum.TryParse(Convert.ToString(d), true, out AcessoDirection dir)) return null;

            // Uses the same vertex order as ToCurveElement: Out starts at the junction and In ends
            // at it.
            Vertex j = dir == AcessoDirection.Out ? ce.FirstVertex : ce.LastVertex;
            Vertex tip = dir == AcessoDirection.Out ? ce.LastVertex : ce.FirstVertex;
            double dx = tip.X - j.X, dy = tip.Y - j.Y;
            // Stored angle and leg take precedence, and without them both are rebuilt from the
            // vertices. For example, junction (0,0) and tip (3,4) give leg 5 and angle atan2(4,3).
            double angle = ce.Properties.ContainsKey(K_ANGLE) ? Num(ce.Properties, K_ANGLE) : Math.Atan2(dy, dx);
            double leg = ce.Properties.ContainsKey(K_LEG) ? Num(ce.Properties, K_LEG) : Math.Sqrt(dx * dx + dy * dy);
            return new AcessoFlow(new Point(j.X, j.Y), angle, dir, leg)
            {
                Station = Num(ce.Properties, K_STATION),
                Name = Str(ce.Properties, K_NAME),
                Road = Str(ce.Properties, K_ROAD),
                Highway = Str(ce.Properties, K_HIGHWAY),
                Oneway = Str(ce.Properties, K_ONEWAY),
            };
        }

        /// <summary>
        /// Unwraps a Json.NET JValue to its raw value before converting with the invariant culture,
        /// and a missing or null entry reads as 0.
        /// </summary>
        private static double Num(Dictionary<string, object> p, string key)
            => p.TryGetValue(key, out object v) && v != null
                ? Convert.ToDouble(v is Newtonsoft.Json.Linq.JValue jv ? jv.Value : v, System.Globalization.CultureInfo.InvariantCulture)
                : 0.0;

        /// <summary>
        /// A missing key or a null value reads as "".
        /// </summary>
        private static string Str(Dictionary<string, object> p, string key)
            => p.TryGetValue(key, out object v) ? Convert.ToString(v) ?? "" : "";
    }
}
