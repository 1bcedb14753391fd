/*
 * Translates between pavement-marking layer names and their parts. Parse strips an optional prefix
 * and one trailing action suffix. It then splits the rest on underscores and reads code, colour,
 * cadence, device and material by token position into a FaixaLayerInfo. Build goes the other way,
 * from colour, cadence, code, material and device text, and Rebuild chains the two, so it inherits
 * every rule of both. The colour and device helpers map both ways between two-letter codes and
 * Portuguese words, returning an empty string for anything unknown, and the private number helpers
 * read and print numbers with a dot as decimal separator whatever the current culture.
 */
using System;
using System.Globalization;
using System.Text;

namespace ElbeRel.Core.Styles
{
    // =====================================================================
    //  FaixaLayer — monta e interpreta nomes de layer de faixa.
    //
    //  Padrão: SINA_HOR_<COR2>_<cadencia><TACHA2>[_+]_<CODIGO>
    //    ex.: SINA_HOR_BR_20x05TA_+_FX001
    // =====================================================================
    public static class FaixaLayer
    {
        /// <summary>
        /// Parse compares this prefix case-insensitively to set IsSinaHor, and Rebuild refuses
        /// names without it.
        /// </summary>
        public const string Prefix = "SINA_HOR";
        private const string Sep = "_";

        /// <summary>
        /// Parse checks these suffixes case-sensitively in remove, keep, revitalise order and
        /// stores the matched one, leading underscore included, in Acao.
        /// </summary>
        public const string SufixoRemover    = "_REM";
        public const string SufixoManter     = "_MAN";
        public const string SufixoRevitalizar = "_REV";

        // dispositivos
        public const string DispTacha = "TA";
        public const string DispTachao = "TO";
        public const string DispBalizador = "BA";
        public const string DispCone = "CO";
        public const string DispSupercone = "SC";

        /// <summary>
        /// Text forms returned by DispositivoToText and accepted, in any case, by
        /// DispositivoToCodigo; TextSemTacha is only set by Parse, when a cadence token carries no
        /// device code.
        /// </summary>
        public const string TextTacha = "tacha";
        public const string TextTachao = "tachao";
        public const string TextBalizador = "balizador";
        public const string TextCone = "cone";
        public const string TextSupercone = "supercone";
        public const string TextSemTacha = "sem dispositivos";

        // ------------------------------------------------------------------ dispositivos
        public static bool IsDispositivo(string s)
        {
            // Null or empty gives false.
            if (string.IsNullOrEmpty(s)) return false;
            // Prefix test, ordinal and case-sensitive, so "TA20" and "TAX" count as devices but
            // "ta20" does not.
            return  s.StartsWith(DispTacha,     StringComparison.Ordinal)
                ||  s.StartsWith(DispTachao,    StringComparison.Ordinal)
                ||  s.StartsWith(DispBalizador, StringComparison.Ordinal)
                ||  s.StartsWith(DispCone,      StringComparison.Ordinal)
                ||  s.StartsWith(DispSupercone, StringComparison.Ordinal);
        }

        public static string DispositivoToText(string code)
        {
            // Upper-cased first, so "ta" gives "tacha"; null or an unknown code gives "".
            switch ((code ?? "").ToUpperInvariant())
            {
                case DispTacha:     return TextTacha;
                case DispTachao:    return TextTachao;
                case DispBalizador: return TextBalizador;
                case DispCone:      return TextCone;
                case DispSupercone: return TextSupercone;
                default:            return "";
            }
        }

        public static string DispositivoToCodigo(string text)
        {
            // Lower-cased first, so "Tacha" gives "TA"; null or unknown text gives "".
            switch ((text ?? "").ToLowerInvariant())
            {
                case TextTacha:     return DispTacha;
                case TextTachao:    return DispTachao;
                case TextBalizador: return DispBalizador;
                case TextCone:      return DispCone;
                case TextSupercone: return DispSupercone;
                default:            return "";
            }
        }

        // ------------------------------------------------------------------ cores
        public static string CorToSigla(string corOrSigla)
        {
            // Trims and upper-cases, then accepts either the two-letter code or the masculine or
            // feminine word, e.g. " Amarelo " gives "AM". Anything else gives "", which Build then
            // writes as an empty colour token.
            string s = (corOrSigla ?? "").Trim();
            string u = s.ToUpperInvariant();
            switch (u)
            {
                case "BR": case "BRANCA": case "BRANCO": return "BR";
                case "AM": case "AMARELA": case "AMARELO": return "AM";
                case "PR": case "PRETA": case "PRETO": return "PR";
                case "VM": case "VERMELHA": case "VERMELHO": return "VM";
                case "AZ": case "AZUL": return "AZ";
                case "LA": case "LARANJA": return "LA";
                case "VD": case "VERDE": return "VD";
            }
            return "";
        }

        /// <summary>
        /// Returns the feminine lower-case name; Parse uses it to fill Cor, and Rebuild feeds that
        /// name back through CorToSigla.
        /// </summary>
        public static string SiglaToCor(string sigla)
        {
            switch ((sigla ?? "").ToUpperInvariant())
            {
                case "BR": return "branca";
                case "AM": return "amarela";
                case "PR": return "preta";
                case "VM": return "vermelha";
                case "AZ": return "azul";
                case "LA": return "laranja";
                case "VD": return "verde";
                default:   return "";
            }
        }

        /// <summary>„Redimensionar": reduz a aresta interna e acrescenta à externa.</summary>
        public static string TransformSize(string cadencia, double value)
        {
            // Needs exactly one lowercase 'x' and two numbers, e.g. "20x05" with value 2 gives ext
            // 22 and inner 3, so "22x3"; "20X05", "20" or non-numeric parts give "Invalid input".
            // A negative value moves length the other way.
            string[] partes = (cadencia ?? "").Split('x');
            if (partes.Length != 2) return "Invalid input";

            double ext, inner;
            if (!TryDouble(partes[0], out ext)  ||  !TryDouble(partes[1], out inner))
                return "Invalid input";

            ext   += value;   // externa
            inner -= value;   // interna

            return Num(ext) + "x" + Num(inner);
        }

        // ------------------------------------------------------------------ parse / build
        public static FaixaLayerInfo Parse(string layer)
        {
            var info = new FaixaLayerInfo();
            // Removes "ELBEREL_" wherever it occurs, not only at the start, and Original keeps the
            // name after that removal.
            string work = (layer ?? "").Replace("ELBEREL_", ""); // prefixo ACAD, se vier
            info.Original = work;

            info.IsSinaHor = work.StartsWith(Prefix, StringComparison.OrdinalIgnoreCase);

            // sem separador -> fallback "código"
            if (work.IndexOf(Sep, StringComparison.Ordinal) < 0)
            {
                // With no underscore at all, the whole name becomes Codigo and every other field
                // keeps its default.
                info.Codigo = work;
                return info;
            }

            // sufixo de ação
            if (work.EndsWith(SufixoRemover, StringComparison.Ordinal))
            {
                // Only one suffix is removed, e.g. "SINA_HOR_BR_20x05_FX001_REM" leaves
                // "SINA_HOR_BR_20x05_FX001" with Acao "_REM", so the code below is read from the
                // token before the suffix.
                work = work.Substring(0, work.Length - SufixoRemover.Length);
                info.Acao = SufixoRemover;
            }
            else if (work.EndsWith(SufixoManter, StringComparison.Ordinal))
            {
                work = work.Substring(0, work.Length - SufixoManter.Length);
                info.Acao = SufixoManter;
            }
            else if (work.EndsWith(SufixoRevitalizar, StringComparison.Ordinal))
            {
                work = work.Substring(0, work.Length - SufixoRevitalizar.Length);
                info.Acao = SufixoRevitalizar;
            }

            // Token positions: 0 and 1 hold the prefix words, 2 the colour, 3 the cadence or
            // device token, then material and code.
            var parts = work.Split('_');
            int last = parts.Length - 1;

            // código (último token)
            info.Codigo = parts[last];
            // The last token is always taken as the code, but it is blanked when it holds '+' or
            // starts with a device code, so a name ending in a material or device token yields no
            // code.
            if (info.Codigo.IndexOf('+') >= 0) info.Codigo = "";
            else if (IsDispositivo(info.Codigo)) info.Codigo = "";

            // A name such as "SINA_HOR" stops here with Codigo "HOR" and no colour.
            if (last < 2) return info;

            // cor (terceiro token)
            info.CorSigla = parts[2];
            // CorSigla keeps the token as written, while Cor is empty when the code is not one of
            // the known colours.
            info.Cor = SiglaToCor(parts[2]);

            if (last < 3) return info;

            // quarto token: cadência+tacha OU só tacha
            string quarto = parts[3];
            if (quarto.IndexOf('x') >= 0 || quarto.IndexOf('X') >= 0)
            {
                string[] dims = quarto.Split(new char[]{'x','X'}, 2);
                // For "20x05TA" the split gives "20" and "05TA"; LeadingDouble reads 20 and 5, so
                // Cadencia is "20x5" with leading zeros dropped. The device is then searched
                // anywhere in the whole token in TA, TO, SC, BA, CO order, giving "tacha".
                info.Cadencia = Num(LeadingDouble(dims[0])) + "x" + Num(LeadingDouble(dims.Length>1?dims[1]:"0"));
                // tacha dentro do token de cadência: <cad><TA|TO|SC|BA|CO>
                if      (quarto.IndexOf(DispTacha, StringComparison.Ordinal)  >= 0) info.Tacha = TextTacha;
                else if (quarto.IndexOf(DispTachao, StringComparison.Ordinal) >= 0) info.Tacha = TextTachao;
                else if (quarto.IndexOf(DispSupercone, StringComparison.Ordinal) >= 0) info.Tacha = TextSupercone;
                else if (quarto.IndexOf(DispBalizador, StringComparison.Ordinal) >= 0) info.Tacha = TextBalizador;
                else if (quarto.IndexOf(DispCone, StringComparison.Ordinal) >= 0) info.Tacha = TextCone;
                else info.Tacha = TextSemTacha;
            }
            // formato "faixa contínua com dispositivo": C + dev + cad
            else if (quarto.Length >= 3 && quarto[0] == 'C' && IsDispositivo(quarto.Substring(1,2)))
            {
                info.CadenciaTacha = ((int)LeadingDouble(quarto.Substring(3))).ToString(CultureInfo.InvariantCulture);
                info.Tacha = DispositivoToText(quarto.Substring(1,2));
            }
            // formato "só tacha": dev + cad
            else if (quarto.Length >= 2 && IsDispositivo(quarto.Substring(0,2)))
            {
                // For "TA20" this gives Tacha "tacha" and SoTacha true, with CadenciaTacha "20"
                // kept as written and Cadencia left empty. A fourth token matching no branch
                // leaves cadence and device empty.
                info.Tacha = DispositivoToText(quarto.Substring(0,2));
                info.CadenciaTacha = quarto.Substring(2);
                info.SoTacha = true;
            }

            // material: quarto ou quinto token contém '+'
            if (last >= 5)
            {
                // With six or more tokens the fifth is checked, with exactly five the fifth then the fourth,
                // with four the fourth, and only a token holding '+' is taken; in
                // "SINA_HOR_BR_20x05TA_+_FX001" this gives Material "+".
                if (parts[4].IndexOf('+') >= 0) info.Material = parts[4];
            }
            else if (last >= 4)
            {
                if (parts[4].IndexOf('+') >= 0) info.Material = parts[4];
                else if (parts[3].IndexOf('+') >= 0) info.Material = parts[3];
            }
            else if (parts[3].IndexOf('+') >= 0) info.Material = parts[3];

            return info;
        }

        public static string Build(string corOrSigla, string cadencia,
                                   string codigo = "", string material = "", string tacha = "")
        {
            // e.g. ("branca", "20X05", "fx001", "", "tacha") gives "SINA_HOR_BR_20x05TA_FX001"; no
            // action suffix is ever written.
            string sigla = CorToSigla(corOrSigla);
            cadencia = (cadencia ?? "").Trim();
            material = (material ?? "").Trim();
            codigo   = (codigo ?? "").Trim();

            // Lower-cased only when it holds an 'x', so "20X05" becomes "20x05", while cadence
            // text without an 'x' is kept as given.
            if (cadencia.IndexOf('x') >= 0 || cadencia.IndexOf('X') >= 0) cadencia = cadencia.ToLowerInvariant();

            // Expects the text form such as "tacha"; text that DispositivoToCodigo does not know
            // maps to "", so no device code is appended.
            string tachaCod = string.IsNullOrEmpty(tacha) ? "" : DispositivoToCodigo(tacha);

            var sb = new StringBuilder("SINA_HOR_" + sigla);
            // Empty parts are skipped together with their separator, and the device code is only
            // written glued to a non-empty cadence, never on its own.
            if (cadencia != "")
            {
                sb.Append(Sep).Append(cadencia).Append(tachaCod);
            }
            if (material != "")
            {
                sb.Append(Sep).Append(material);
            }
            if (codigo != "")
            {
                sb.Append(Sep).Append(codigo.ToUpperInvariant());
            }

            return sb.ToString();
        }

        /// <summary>„Redesenhar": reaplica cor/cadencia/material preservando o resto.
        /// noCode=true zera o código; noMaterial=true zera o material.
        /// Se corOrSigla estiver vazia, conserva a cor existente.</summary>
        public static string Rebuild(string layer, string corOrSigla = "",
                                     bool noCode = false, bool noMaterial = false)
        {
            // Names that Parse does not flag as SINA_HOR give "" rather than a rebuilt name.
            var info = Parse(layer);
            if (!info.IsSinaHor) return "";

            // Cor holds the colour name, which CorToSigla accepts. When the original colour code
            // was unknown, Cor is "" and the rebuilt colour token stays empty unless corOrSigla is
            // given.
            string sigla = info.Cor;
            if (!string.IsNullOrEmpty(corOrSigla)) sigla = corOrSigla; // sigla ou nome

            // Since an empty device is passed and the action is not, the result carries the
            // normalised cadence (e.g. "20x5") with neither device code nor action suffix.
            string cod = noCode ? "" : info.Codigo;
            string mat = noMaterial ? "" : info.Material;

            // sigla não é revertida: Build recebe sigla/nome e aceita ambos
            return Build(sigla, info.Cadencia, cod, mat, "");
        }

        // ------------------------------------------------------------------ util
        private static bool TryDouble(string s, out double v)
            => double.TryParse((s ?? "").Trim().Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out v);

        // extrai o prefixo numérico de uma string
        private static double LeadingDouble(string s)
        {
            // Scans an optional sign, digits and at most one dot, e.g. "05TA" gives 5, "2,5x"
            // gives 2.5 and "1.2.3" gives 1.2; a string with no leading digits gives 0.
            s = (s ?? "").Trim().Replace(",", ".");
            int i = 0; bool dot = false;
            if (i < s.Length && (s[i] == '+' || s[i] == '-')) i++;
            while (i < s.Length && (char.IsDigit(s[i]) || (s[i] == '.' && !dot)))
            {
                if (s[i] == '.') dot = true;
                i++;
            }
            double v;
            return TryDouble(s.Substring(0, i), out v) ? v : 0;
        }

        /// <summary>Numero sem zeros a direita (20.00 -> "20", 1.50 -> "1.5").</summary>
        private static string Num(double v)
            => v.ToString("0.############", CultureInfo.InvariantCulture);
    }
}
