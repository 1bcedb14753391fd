using System;
using System.Collections.Generic;
using Geometry.Analytics;

namespace Geometry.ThreeD
{
    /// <summary>
    /// Pedido de defensa/barreira 3D: perfil, espaçamento e a elevação por defeito.
    /// </summary>
    public sealed class Defensa3DRequest
    {
        /// <summary>Elevação devolvida quando não há função de elevação.</summary>
        public double ElevationDefault = 0.0;
        /// <summary>Desvio dos suportes até ao traçado de corrimão (0,07 m).</summary>
        public const double OffsetSuportes = 0.07;
        /// <summary>Altura do suporte (0,7 m).</summary>
        public const double AlturaSuporte = 0.7;
        /// <summary>Parte do suporte enterrada no terreno (1,15 m).</summary>
        public const double SuporteEnterrado = 1.15;
        /// <summary>
        /// Espaçamento-alvo dos postes ao longo do corrimão (4 m).
        /// </summary>
        public const double LinearStepPostes = 4;
        /// <summary>Altura do perfil (0,5 m).</summary>
        public const double AlturaPerfil = 0.5;

        /// <summary>Defensa dupla (usado quando DetectFromLayer está desligado).</summary>
        public bool Dupla = true;
        /// <summary>Inserir catadióptricos.</summary>
        public bool CatadioptricoInserir = true;
        /// <summary>
        /// True: a dupla é detetada no layer (sem "tripla" no nome).
        /// False: usa-se o valor de <see cref="Dupla"/>.
        /// </summary>
        public bool DetectFromLayer = true;
        /// <summary>
        /// Distância-alvo entre vértices do percurso do corrimão; 0 usa os vértices do eixo.
        /// </summary>
        public double LinearStep = 1;
    }

    /// <summary>Um poste na planta: colocação e geometria, em metros.</summary>
    public sealed class PostPlacement
    {
        public double X, Y;
        /// <summary>Elevação da base do poste (1,15 m abaixo do terreno).</summary>
        public double ZBase;
        /// <summary>Rotação do poste em torno de Z (ângulo do eixo).</summary>
        public double Angle;
        /// <summary>Largura e profundidade locais (0,05 × 0,025 m).</summary>
        public double Width = 0.05;
        public double Depth = 0.025;
        /// <summary>Altura (alturaSuporte + suporteEnterrado = 1,85 m).</summary>
        public double Height = Defensa3DRequest.AlturaSuporte + Defensa3DRequest.SuporteEnterrado;
    }

    /// <summary>Um catadióptrico na planta.</summary>
    public sealed class CataPlacement
    {
        public double X, Y, Z, Angle;
        /// <summary>Elevação do catadióptrico acima de Z.</summary>
        public double ElevationAboveZ;
        /// <summary>Deslocamento lateral do ponto do eixo em metros.</summary>
        public double LateralShift;
        /// <summary>Lado do bloco: 50 mm.</summary>
        public double Lado = 0.05;
        public double Espessura = 0.005;
    }

    /// <summary>Plano da defensa/barreira 3D: o que colocar na planta e que perfil.</summary>
    public sealed class Defensa3DPlan
    {
        /// <summary>Barreira se o layer contém "BARREIRA"; senão defensa.</summary>
        public bool IsBarreira;
        public bool Dupla;

        /// <summary>
        /// Perfil a dar sweep ao longo do eixo.
        /// </summary>
        public CurveElement Profile;
        /// <summary>Elevação somada ao eixo ao dar sweep: alturaPerfil 0,5 m na defensa, 0 na barreira.</summary>
        public double ProfileRaise;
        /// <summary>Layer de saída: "ELBEREL_3D_BARREIRA" na barreira, senão "ELBEREL_3D_DEFENSA".</summary>
        public string SuggestedLayer;

        public List<PostPlacement> Posts = new List<PostPlacement>();
        public List<CataPlacement> Catadioptricos = new List<CataPlacement>();

        /// <summary>
        /// Percurso do eixo com a elevação do terreno em cada vértice.
        /// </summary>
        public Points RailPath = new Points();
    }

    /// <summary>
    /// Defensa/barreira 3D por extrusão do perfil lateral ao longo do eixo. O perfil
    /// (secção transversal) é uma polilinha em (deslocamento perpendicular ao eixo,
    /// elevação), que dá sweep ao longo do eixo.
    /// </summary>
    public static class Defensa3DPlanner
    {
        public static Defensa3DPlan Plan(CurveElement path, string layerName, Defensa3DRequest req,
            Func<double, double, double> elevationAt)
        {
            var plan = new Defensa3DPlan();
            if (path == null || !path.IsValid || req == null) return plan;
            elevationAt = elevationAt ?? delegate (double A, double B) { return req.ElevationDefault; };

            string layer = layerName ?? "";
            plan.IsBarreira = ContainsCI(layer, "BARREIRA");
            plan.Dupla = req.DetectFromLayer ? !ContainsCI(layer, "tripla") : req.Dupla;
            plan.SuggestedLayer = plan.IsBarreira ? "ELBEREL_3D_BARREIRA" : "ELBEREL_3D_DEFENSA";

            // defensa: corrimão a 0,07 m do eixo; barreira: no eixo.
            CurveElement rail = plan.IsBarreira ? path : (path.Offset(Defensa3DRequest.OffsetSuportes) ?? path);

            // Postes da defensa a cada linearStep (4 m) ao longo do corrimão.
            double total = rail.Length();
            int steps = (int)Math.Round(total / Defensa3DRequest.LinearStepPostes);
            if (steps < 1) steps = 1;
            double spacing = total / steps;
            int angInicial = 4;
            CurvesCriteria crit = CurvesCriteria.Contran();

            for (int j = 0; j <= steps; j++)
            {
                double mm = Math.Min(j * spacing, total);
                Point pt = rail.GetPointAtMeasure(mm, true);
                if (pt == null) continue;
                double ang = rail.TangentAngleAtMeasure(mm);
                double z = elevationAt(pt.x, pt.y);
                if (!plan.IsBarreira)
                    plan.Posts.Add(new PostPlacement
                    {
                        X = pt.x, Y = pt.y, Angle = ang,
                        ZBase = z - Defensa3DRequest.SuporteEnterrado
                    });

                // catadióptricos: a cada posição tal que j+1 é múltiplo do intervalo
                // calculado pela curvatura do segmento (1, 2 ou 4).
                if (!req.CatadioptricoInserir) continue;
                int seg = rail.SegmentIndexAtMeasure(mm);
                if (seg >= 0 && seg + 1 < rail.Vertices.Count)
                {
                    Vertex a = rail.Vertices[seg], b = rail.Vertices[seg + 1];
                    if (CurvesAnalysis.IsAcentuadaBrasil(a, b, crit)) angInicial = 1;
                    else if (CurvesAnalysis.IsSinalizavelBrasil(a, b, crit)) angInicial = 2;
                    else angInicial = 4;
                }
                int count = j + 1;
                if (count % angInicial != 0) continue;

                if (plan.IsBarreira)
                {
                    plan.Catadioptricos.Add(Cata(pt, ang, z, 0.480, 0.120));
                    if (ContainsCI(layer, "DUPLA"))
                        plan.Catadioptricos.Add(Cata(pt, ang, z, 0.480, -0.120));
                }
                else if (plan.Dupla)
                {
                    plan.Catadioptricos.Add(Cata(pt, ang, z, 0.480, 0.040));
                }
                else
                {
                    plan.Catadioptricos.Add(Cata(pt, ang, z, 0.567, 0.040));
                    plan.Catadioptricos.Add(Cata(pt, ang,
                        z, 0.38299999999999995, 0.040));
                }
            }

            // Percurso do eixo com a elevação em cada ponto: com LinearStep > 0, pontos
            // regularmente espaçados; com 0, vértices do eixo.
            plan.RailPath = DrapePath(path, req.LinearStep, elevationAt);

            plan.Profile = plan.IsBarreira
                ? NewJerseyProfile(ContainsCI(layer, "ALTA"))
                : OndaProfile(plan.Dupla);
            plan.ProfileRaise = plan.IsBarreira ? 0.0 : Defensa3DRequest.AlturaPerfil;
            return plan;
        }

        /// <summary>
        /// Z drape do eixo: com linearStep &gt; 0, amostragem à distância-alvo ao longo do
        /// eixo, com a elevação em cada ponto; senão vértices originais com a elevação.
        /// </summary>
        public static Points DrapePath(CurveElement path, double linearStep,
            Func<double, double, double> elevationAt)
        {
            var outPts = new Points();
            if (path == null || !path.IsValid) return outPts;
            if (linearStep > 0)
            {
                double length = path.Length();
                int steps = (int)Math.Round(length / linearStep);
                if (steps < 1) steps = 1;
                double spacing = length / steps;
                for (int j = 0; j <= steps; j++)
                {
                    double m = Math.Min(j * spacing, length);
                    Point pt = path.GetPointAtMeasure(m, true);
                    if (pt == null) continue;
                    pt.z = elevationAt(pt.x, pt.y);
                    outPts.Add(pt, -1);
                }
            }
            else
                foreach (Vertex v in path.Vertices)
                    outPts.Add(new Point(v.X, v.Y, elevationAt(v.X, v.Y)), -1);
            return outPts;
        }

        /// <summary>
        /// Perfil da defensa: retângulo fechado de 0,04 m de largura centrado no eixo,
        /// com 0,31 m de altura na dupla e 0,48 m na simples.
        /// </summary>
        public static CurveElement OndaProfile(bool dupla)
        {
            double hb = dupla ? 0.31 : 0.48;
            var profile = new CurveElement();
            profile.FromXYList(new[] { -0.02, 0, 0.02, 0, 0.02, hb, -0.02, hb });
            profile.AppendVertXYB(-0.02, 0, 0);
            return profile;
        }

        /// <summary>
        /// Perfil New Jersey fechado: base de 0,61 m, degrau a 0,075 m, quebra a 0,33 m e
        /// topo de 0,19 m de largura a 1,17 m (alta) ou 0,81 m (normal).
        /// </summary>
        public static CurveElement NewJerseyProfile(bool alta)
        {
            double h = alta ? 1.17 : 0.81;
            var profile = new CurveElement();
            profile.FromXYList(new[]
            {
                -0.305, 0, 0.305, 0, 0.305, 0.075,
                0.115, 0.33, 0.095, h,
                -0.095, h, -0.115, 0.33, -0.305, 0.075
            });
            profile.AppendVertXYB(-0.305, 0, 0);
            return profile;
        }

        private static CataPlacement Cata(Point pt, double ang, double z, double elevation, double lateral) =>
            new CataPlacement { X = pt.x, Y = pt.y, Z = z, Angle = ang, ElevationAboveZ = elevation, LateralShift = lateral };
        private static bool ContainsCI(string s, string what) =>
            !string.IsNullOrEmpty(s) && s.IndexOf(what, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
