/*
 * Reads linetype names for marking patterns into a FaixaLinetypePattern. TryParse lowercases the
 * token and branches on whether it holds an 'x'. Without one it reads a device-only or
 * continuous-with-device form. With one it reads mark and gap, then either an
 * intermittent-with-device form, if a device code follows the 'x', or a plain dash pattern with a
 * signed dash array. Device codes are checked through FaixaLayer.IsDispositivo, and each result
 * gets a canonical Name built from upper-case device codes and numbers without trailing zeros.
 */
using System;
using System.Globalization;
using FxLayer = ElbeRel.Core.Styles.FaixaLayer;

namespace ElbeRel.Core.Styles
{
    // =====================================================================
    //  FaixaLinetype — interpreta nomes de linetype de faixa.
    //
    //  Um linetype de faixa de posicionamento codifica a cadencia:
    //      <esticadaMm>x<vazioMm>[<dispositivo>] , ex.: 20x05TA, 20x05SC
    //  e, para faixa CONTINUA com dispositivo: C<dispositivo><cadencia>.
    // =====================================================================
    public sealed class FaixaLinetypePattern
    {
        /// <summary>
        /// Canonical form written by TryParse, e.g. "20x05ta" gives "20x5TA".
        /// </summary>
        public string Name { get; set; } = "";

        /// <summary>Comprimento da marca esticada (mm).</summary>
        public double Mark { get; set; }

        /// <summary>Comprimento do vazio (mm). 0 para padroes continuos.</summary>
        public double Gap { get; set; }

        /// <summary>Codigo de dispositivo (TA, TO, SC, BA, CO...) ou "".</summary>
        public string DeviceCode { get; set; } = "";

        /// <summary>true quando o padrao tem dispositivo (tacha/supercone/...).</summary>
        public bool HasDevice { get; set; }

        /// <summary>C + dispositivo (faixa continua). Nao usa dash array.</summary>
        public bool ContinuousWithDevice { get; set; }

        /// <summary>Padrao tracejado classico (ex.: 20x05 sem dispositivo), descrito por Dashes.</summary>
        public bool SupportsDashArray { get; set; }

        /// <summary>Array de dashes em mm assinado [+mark, -gap] quando SupportsDashArray.
        /// Positivo = traco desenhado, negativo = vazio. Null caso contrario.</summary>
        public double[] Dashes { get; set; }

        /// <summary>Comprimento total do padrao (mark + gap).</summary>
        public double PatternLength { get; set; }
    }

    public static class FaixaLinetype
    {
        /// <summary>
        /// Lowercase only, but TryParse lowercases the token first, so "20X05" also splits here.
        /// </summary>
        public const char Separator = 'x';

        /// <summary>Tenta interpretar o nome do linetype como padrao de faixa.
        /// Aceita:
        ///   "20x05sc", "20x05ta"                 -> INTERMITENTE COM DISPOSITIVO
        ///   "20x05"                              -> TRACEJADO (dash array)
        ///   "cta20", "csc20"                     -> CONTINUO COM DISPOSITIVO
        ///   "ta20", "to50", "sc30", "ba20", "co10" -> SO DISPOSITIVO
        /// Retorna true se for algo tratavel; preenche <paramref name="p"/>.</summary>
        public static bool TryParse(string token, out FaixaLinetypePattern p)
        {
            // p stays null whenever false is returned.
            p = null;
            string s = (token ?? "").Trim().ToLowerInvariant();
            if (s.Length == 0) return false;

            int idx = s.IndexOf(Separator);

            // ------------------------------------------------------ SO dispositivo
            // ta20, to50, sc30, ba20, co10, ta, sc ...
            // OU faixa CONTINUA COM DISPOSITIVO: cta20 (C + dispositivo + cadencia)
            if (idx < 0)
            {
                var np = new FaixaLinetypePattern { HasDevice = true, SupportsDashArray = false };

                // "cta20" gives DeviceCode "TA", Mark 20 and Name "CTA20". For "co10" the letters
                // after 'c' are "O1", not a device, so it falls to the next branch with DeviceCode
                // "CO" and Mark 10.
                if (s[0] == 'c' && s.Length >= 3 && FxLayer.IsDispositivo(s.Substring(1, 2).ToUpperInvariant()))
                {
                    // cta20, csc20, cba20, cco20, cto20
                    np.ContinuousWithDevice = true;
                    np.DeviceCode = s.Substring(1, 2).ToUpperInvariant();
                    np.Mark = LeadingDouble(s.Substring(3));
                    np.Name = "C" + np.DeviceCode + Num(Math.Abs(np.Mark));
                }
                else if (s.Length >= 2)
                {
                    // ta20, to50, sc30
                    np.DeviceCode = s.Substring(0, 2).ToUpperInvariant();
                    // "to50" gives "TO", 50 and "TO50"; with no number Mark is 0, so "ta" gives
                    // "TA0". Mark keeps its sign while Name uses the absolute value.
                    if (!IsPlainNumber(s.Substring(2))) return false;
                    np.Mark = LeadingDouble(s.Substring(2));
                    np.Name = np.DeviceCode + Num(Math.Abs(np.Mark));
                }
                else return false;

                // An unknown two-letter start such as "zz10" is rejected here; a single character
                // is rejected above.
                if (!FxLayer.IsDispositivo(np.DeviceCode)) return false;
                p = np; return true;
            }

            // ------------------------------------------------------ padrao x-separado
            double mark = LeadingDouble(s.Substring(0, idx));
            string rest = s.Substring(idx + 1);
            double gap  = LeadingDouble(rest);
            // Rejects a zero or missing number on either side, e.g. "0x5", "x5" or "20x"; negative
            // values pass.
            if (mark == 0 || gap == 0) return false;

            // The device is looked for anywhere after the 'x', not only at the end.
            string device = TrailingDevice(rest);

            string markStr = Num(Math.Abs(mark));
            string gapStr  = Num(Math.Abs(gap));

            var pp = new FaixaLinetypePattern { Mark = mark, Gap = gap };

            if (device != "")
            {
                // intermitente com dispositivo -> sempre forma "20x05TA"/"10x02SC" (gruda o código colado)
                pp.HasDevice = true;
                pp.DeviceCode = device;
                pp.SupportsDashArray = false;
                // "20x05TA" gives Name "20x5TA", with Dashes left null and PatternLength 0.
                pp.Name = markStr + "x" + gapStr + device;
            }
            else
            {
                // padrao puro "20x05" -> descrito por dash array
                pp.SupportsDashArray = true;
                pp.Name = markStr + "x" + gapStr;
                // "20x05" gives [20, -5] and PatternLength 25; the signs are forced, so "-20x5"
                // gives the same array while Mark stays -20.
                pp.Dashes = new[] { Math.Abs(mark), -Math.Abs(gap) };
                pp.PatternLength = Math.Abs(mark) + Math.Abs(gap);
            }
            p = pp;
            return true;
        }

        // aceita 20x05TA, 20x05sc, 20x05SC...
        private static string TrailingDevice(string s)
        {
            string u = (s ?? "").ToUpperInvariant();
            // The first code in this order found anywhere wins, so text holding both TA and SC
            // reports TA.
            foreach (string d in new[]{"TA","TO","SC","BA","CO"})
                if (u.IndexOf(d, StringComparison.Ordinal) >= 0) return d;
            return "";
        }

        // extrai prefixo numerico (mesma logica de FaixaLayer.LeadingDouble)
        private static double LeadingDouble(string s)
        {
            s = (s ?? "").Trim().Replace(",", ".");
            int i = 0; bool dot = false;
            if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
            while (i < s.Length && (char.IsDigit(s[i]) || (s[i] == '.' && !dot)))
            {
                if (s[i] == '.') dot = true;
                i++;
            }
            double v;
            return double.TryParse(s.Substring(0, i), NumberStyles.Any, CultureInfo.InvariantCulture, out v) ? v : 0;
        }

        // vazio ou apenas um numero (sinal, digitos, um separador decimal)
        private static bool IsPlainNumber(string s)
        {
            s = (s ?? "").Trim().Replace(",", ".");
            double v;
            return s.Length == 0 || double.TryParse(s, NumberStyles.AllowLeadingSign | NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out v);
        }

        private static string Num(double v)
            => v.ToString("0.############", CultureInfo.InvariantCulture);
    }
}
