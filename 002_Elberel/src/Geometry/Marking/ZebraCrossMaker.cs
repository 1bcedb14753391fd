using System;
using System.Collections.Generic;

namespace Geometry.Marking
{
    /// <summary>
    /// Travessia de Zebra. Produz FAIXAS transversais, alternadas branco/preto,
    /// ao longo do eixo, com linhas de cessão e estudos opcionais.
    /// </summary>
    public static class ZebraCrossMaker
    {
        // Layers/propriedades usadas pela travessia de zebra.
        public const string PropLayer  = "Zebra.Layer";
        public const string PropFilled = "Zebra.Filled";
        /// <summary>Chave "TIPO" gravada em cada faixa (BRANCO/PRETO).</summary>
        public const string PropTipo = "TIPO";
        public const string LayerWhite  = "SINA_HOR_BR_FTP";        // ROADMARK white (preenchida)
        public const string LayerBlack  = "SINA_HOR_PR_FTP";        // ROADMARK preto (preenchida)
        public const string LayerGiveWay = "ROADMARK_WHITE_GIVEWAY"; // gives linha (branca)
        public const string LayerStuds  = "ROADMARK_WHITE_GIVEWAY_STUDS";
        public const string LayerPlain  = "SINA_HOR_BRANCA";        // gives linha (contraste)
        public const double StudLineWidth = 0.10; // largura fixa do estudo da way

        /// <summary>Clone da curva (vértices+props).</summary>
        private static CurveElement Clone(CurveElement ce)
            => new CurveElement {
                Vertices = new List<Vertex>(ce.Vertices),
                Properties = ce.Properties == null
                    ? new Dictionary<string, object>()
                    : new Dictionary<string, object>(ce.Properties)
            };

        #region parametrosZebraCross

        public enum RoundOption { Inferior, Superior, Nearest }

        /// <summary>Ajusta o comprimento de teste ao padrão faixa+gap.</summary>
        public static double GetSpacingPattern(double strip, double gap, double test, RoundOption round)
        {
            // resto de Test em relação ao espaçamento de repetição.
            double mod = Mod(test, strip + gap);
            if (Math.Abs(mod - strip) < 0.0001) return test;

            if (mod < strip) mod = test - mod - gap;
            else mod = test - mod + strip;

            if (Math.Abs(mod - test) < 1e-12) return mod;

            double alt1 = mod;
            double alt2 = mod + strip + gap;

            switch (round)
            {
                case RoundOption.Superior: return alt2;
                case RoundOption.Nearest:  return (alt2 - test) <= (test - alt1) ? alt2 : alt1;
                default:                   return alt1;
            }
        }

        /// <summary>Resto com Floor (sinal do divisor).</summary>
        private static double Mod(double a, double b)
        {
            double q = Math.Floor(a / b);
            return a - q * b;
        }

        #endregion

        #region newLengthenCurveLines / newPeriodicCross

        /// <summary>Alonga a PL até newLength, metade de cada lado.
        /// Devolve null se a PL for inválida ou o alongamento falhar.</summary>
        public static CurveElement LengthenMid(CurveElement ce, double newLength)
        {
            if (ce == null || !ce.IsValid || newLength <= 0) return null;
            double extra = (newLength - ce.Length()) / 2.0;
            // a primeira perna força a faixa extra
            CurveElement a = ce.Lengthen(ce.Length() + extra, false);
            if (a == null) return null;
            // na 2ª perna vai de novo, desta vez o que sobrou do tamanho
            return a.Lengthen(newLength, true);
        }

        /// <summary>Estações alternadas (faixa/intervalo) ao longo da PL.</summary>
        public static List<double> StripeStations(CurveElement pl, double v, double v2, double initialMin)
        {
            var stations = new List<double>();
            if (pl == null || !pl.IsValid || v <= 0) return stations;
            if (v2 <= 0) return stations;       // intervalo nulo — devolve vazio.

            double Len = pl.Length();

            if (Math.Abs(initialMin) < 1e-9)
            {
                // Preenche o zebra do tamanho total
                stations = ZigzagMaker.AlternatingStations(v2, v, Len, 0, 0);
                if (stations.Count == 0) return stations;
                stations.Insert(0, 0);
            }
            else
            {
                double add = (Len - GetSpacingPattern(v, v2, Len, RoundOption.Inferior)) / 2.0;
                if (add > 1e-12)
                {
                    // O primeiro passo sai centralizado, respeitando o mínimo inicial
                    while (add < initialMin - (v + v2) / 2.0)
                        add += (v + v2) / 2.0;
                }
                stations = ZigzagMaker.AlternatingStations(v, v2, Len - add, add, 0);
                if (stations.Count == 0) return stations;
                // a linha começa no início da PL.
                stations[0] = 0;
            }

            // Trata o último passo incompleto.
            int lastInd = stations.Count;
            if (lastInd >= 2)
            {
                double lastStep = stations[lastInd - 1] - stations[lastInd - 2];
                if (lastStep >= v2 - 1e-9)
                { /* ok, o último passo cabe inteiro */ }
                else if (lastStep < 1e-4)
                {
                    // último passo desprezável — remove ambos.
                    stations.RemoveAt(lastInd - 1);
                    stations.RemoveAt(lastInd - 2);
                }
                else
                {
                    // acerta o fim na PL.
                    stations[lastInd - 1] = Len;
                }
            }
            return stations;
        }

        /// <summary>Monta um retângulo entre cada par de estações consecutivas,
        /// com largura transversal transv: par=branco, ímpar=preto.</summary>
        public static Curve StripeRectangles(CurveElement pl, List<double> stations, double transv, bool whitesOnly)
        {
            var result = new Curve();
            if (pl == null || stations == null || stations.Count < 2) return result;

            double half = transv / 2.0;
            int count = stations.Count;
            var angle = new double[count];
            for (int i = 0; i < count; i++)
                angle[i] = pl.TangentAngleAtMeasure(stations[i]);
            if (count >= 2) angle[0] = angle[1]; // ajusta o ângulo do 1º item para evitar desalinhamento

            int j = 1;
            while (j < count)
            {
                bool isWhite = (j % 2) == 0;        // branco em PAR
                if (whitesOnly && !isWhite) { j++; continue; }

                Point p1 = pl.GetPointAtMeasure(stations[j - 1], true);
                Point p2 = pl.GetPointAtMeasure(stations[j],     true);
                if (p1 == null || p2 == null) { j++; continue; }

                double a1 = angle[j - 1] + Math.PI / 2.0;
                double a2 = angle[j]     + Math.PI / 2.0;

                var rectangle = new CurveElement();
                rectangle.AppendVertXYB(p1.x + Math.Cos(a1) * half, p1.y + Math.Sin(a1) * half, 0);
                rectangle.AppendVertXYB(p1.x - Math.Cos(a1) * half, p1.y - Math.Sin(a1) * half, 0);
                rectangle.AppendVertXYB(p2.x - Math.Cos(a2) * half, p2.y - Math.Sin(a2) * half, 0);
                rectangle.AppendVertXYB(p2.x + Math.Cos(a2) * half, p2.y + Math.Sin(a2) * half, 0);
                rectangle.CloseWithStraightLine(true);

                rectangle.Properties[PropTipo]   = isWhite ? "BRANCO" : "PRETO";
                rectangle.Properties[PropLayer]  = isWhite ? LayerWhite : LayerBlack;
                rectangle.Properties[PropFilled] = true;

                result.AddCurveElement(rectangle);
                j++;
            }
            return result;
        }

        #endregion

        #region ZebraRun — o preenchimento da travessia

        /// <summary>ZebraRun — faixas alternadas ao longo da PL. Com contraste preto,
        /// uma cópia do primeiro retângulo é posta no fim: acrescentada se a contagem
        /// for par, substituindo o último se for ímpar.</summary>
        public static Curve ZebraRun(
            CurveElement pl, double width, double transv, double initialMin, bool blackContrast)
        {
            width      = Math.Abs(width);
            initialMin = Math.Abs(initialMin);

            var whiteStations = StripeStations(pl, width, width, initialMin);

            Curve whites = StripeRectangles(pl, whiteStations, transv, !blackContrast);

            if (blackContrast && whites.Count > 0)
            {
                CurveElement last = whites.CurveElements[whites.Count - 1];
                CurveElement back = Clone(whites.CurveElements[0]);
                bool even = (whites.Count % 2) == 0;
                if (even)
                {
                    var p = last.Vertices[last.Vertices.Count - 2];
                    TranslateTo(back, p.X, p.Y);
                    whites.AddCurveElement(back);
                }
                else
                {
                    var p = last.Vertices[0];
                    TranslateTo(back, p.X, p.Y);
                    whites.CurveElements[whites.Count - 1] = back;
                }
            }
            return whites;
        }

        private static void TranslateTo(CurveElement ce, double x, double y)
        {
            double dx = x - ce.Vertices[0].X;
            double dy = y - ce.Vertices[0].Y;
            ce.Translate(dx, dy);
        }

        #endregion

        /// <summary>
        /// Monta a travessia: desloca o eixo conforme a âncora, gera as faixas e,
        /// opcionalmente, as linhas de cessão e os estudos em ambos os lados.
        /// </summary>
        public static Curve Make(CurveElement linha, ZebraCrossRequest req)
        {
            var result = new Curve();
            if (linha == null || !linha.IsValid || req == null) return result;
            if (req.StripeWidth <= 0 || req.CrossingLength <= 0) return result;

            double crossing = req.CrossingLength;
            double cw   = req.IncludeGiveWay ? req.GiveWayWidth : 0.0;
            double d   = req.GiveWayDistance;

            // Direção perpendicular ao primeiro segmento do eixo.
            var angle = Math.Atan2(linha.Vertices[1].Y - linha.Vertices[0].Y,
                                   linha.Vertices[1].X - linha.Vertices[0].X) + Math.PI / 2.0;

            double riverDisplacement;
            switch (req.Anchor)
            {
                case ZebraAnchor.GiveWayEntry:    riverDisplacement = d + cw / 2.0 + crossing / 2.0; break;
                case ZebraAnchor.GiveWayEntryMid:  riverDisplacement = d + crossing / 2.0; break;
                case ZebraAnchor.GiveWayExit:    riverDisplacement = -(d + cw / 2.0 + crossing / 2.0); break;
                case ZebraAnchor.GiveWayExitMid:    riverDisplacement = -(d + crossing / 2.0); break;
                case ZebraAnchor.ZebraEntry:   riverDisplacement = crossing / 2.0; break;
                case ZebraAnchor.ZebraExit:  riverDisplacement = -(crossing / 2.0); break;
                default:                     riverDisplacement = 0.0; break; // usa as coordenadas do eixo
            }

            var baseLine = Clone(linha);
            if (Math.Abs(riverDisplacement) > 1e-12)
            {
                baseLine.Translate(Math.Cos(angle) * riverDisplacement,
                                Math.Sin(angle) * riverDisplacement);
            }

            // ── faixas ──
            if (req.IncludeZebra)
            {
                Curve strip = ZebraRun(baseLine, req.StripeWidth, crossing,
                                       req.InitialMin, req.BlackContrast);
                foreach (CurveElement ce in strip.CurveElements)
                    result.AddCurveElement(ce);
            }

            // ── linhas de cessão (duas linhas a ±(d+comprimento/2)) ──
            if (req.IncludeGiveWay)
            {
                AddOffsetLine(result, baseLine, angle, d + crossing / 2.0,
                              req.GiveWayWidth,
                              req.GiveWayFormat ? LayerGiveWay : LayerPlain,
                              req.GiveWayFormat ? req.GiveWayFromKerb : 0.0);
                AddOffsetLine(result, baseLine, angle, -(d + crossing / 2.0),
                              req.GiveWayWidth,
                              req.GiveWayFormat ? LayerGiveWay : LayerPlain,
                              req.GiveWayFormat ? req.GiveWayFromKerb : 0.0);
            }

            // ── estudos ──
            if (req.IncludeStuds)
            {
                AddOffsetLine(result, baseLine, angle, req.StudGap + crossing / 2.0,
                              StudLineWidth, LayerStuds, 0.0);
                AddOffsetLine(result, baseLine, angle, -(req.StudGap + crossing / 2.0),
                              StudLineWidth, LayerStuds, 0.0);
            }

            return result;
        }

        private static void AddOffsetLine(Curve result, CurveElement baseLine, double perp,
                                          double offset, double width, string layer, double fromKerb)
        {
            var ln = Clone(baseLine);
            ln.Translate(Math.Cos(perp) * offset, Math.Sin(perp) * offset);

            // Encurta a linha em fromKerb de cada lado.
            if (Math.Abs(fromKerb) > 1e-12)
            {
                CurveElement stretched = LengthenMid(ln, ln.Length() - fromKerb * 2.0);
                if (stretched != null) ln = stretched;
            }

            ln.Properties["Acad.ConstantWidth"] = width;
            ln.Properties[PropLayer] = layer;
            result.AddCurveElement(ln);
        }
    }
}
