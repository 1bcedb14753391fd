/*
 * Picks a display colour index for a layer name by testing ordered glob rules and returning the
 * first match. Patterns allow only '*' as a wildcard, must match the whole name and ignore case.
 * The caller may pass its own rule list; otherwise DefaultRules is used, where suffix-specific
 * rules come before the catch-all rule for the same colour.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;

namespace ElbeRel.Core.Styles
{
    // =====================================================================
    //  FaixaColorResolver — cor de RENDERIZAÇÃO (ACI) por padrão glob
    //  sobre o nome do layer.
    // =====================================================================
    public sealed class FaixaColorRule
    {
        public string Pattern { get; }
        public int    Aci     { get; }
        public FaixaColorRule(string pattern, int aci) { Pattern = pattern; Aci = aci; }
    }

    public static class FaixaColorResolver
    {
        /// <summary>
        /// A null or empty name, or a name no rule matches, gives null; ResolveOr turns that into
        /// its fallback.
        /// </summary>
        public static int? Resolve(string layerName, IEnumerable<FaixaColorRule> rules = null)
        {
            if (string.IsNullOrEmpty(layerName)) return null;
            var list = rules ?? DefaultRules;
            // Order decides: "SINA_HOR_BR_20x05_FX001_REM" gives 10 because the "*REM" rule is
            // reached before "SINA_HOR_BR*", which would give 255.
            foreach (var r in list)
                if (GlobMatch(layerName, r.Pattern)) return r.Aci;
            return null;
        }

        // fallback amigável
        public static int ResolveOr(string layerName, int fallback = 7, IEnumerable<FaixaColorRule> rules = null)
            => Resolve(layerName, rules) ?? fallback;

        private static bool GlobMatch(string text, string pattern)
        {
            // "SINA_HOR_BR*REM" becomes ^SINA_HOR_BR.*REM$, so "sina_hor_br_20x05_rem" matches.
            // '?' and '.' are escaped and match only themselves, and the regex is rebuilt on every
            // call.
            var re = new StringBuilder("^");
            string p = pattern ?? "";
            for (int i = 0; i < p.Length; i++)
            {
                char c = p[i];
                if (c == '*') re.Append(".*");
                else re.Append(Regex.Escape(c.ToString()));
            }
            re.Append("$");
            return Regex.IsMatch(text, re.ToString(), RegexOptions.IgnoreCase);
        }

        /// <summary>Regras de render padrão.
        /// Ordem importa: faixas com “*IMP*”/sufixos primeiro, depois as base.</summary>
        public static readonly IReadOnlyList<FaixaColorRule> DefaultRules =
            new List<FaixaColorRule>
            {
                new FaixaColorRule("SINA_HOR_BR*IMP*", 255),
                new FaixaColorRule("SINA_HOR_BR*MAN", 253),
                new FaixaColorRule("SINA_HOR_BR*REM", 10),
                new FaixaColorRule("SINA_HOR_BR*REV", 3),
                new FaixaColorRule("SINA_HOR_BR*", 255),           // BR branca

                new FaixaColorRule("SINA_HOR_AM*IMP*", 40),
                new FaixaColorRule("SINA_HOR_AM*MAN", 253),
                new FaixaColorRule("SINA_HOR_AM*REM", 6),
                new FaixaColorRule("SINA_HOR_AM*REV", 4),
                new FaixaColorRule("SINA_HOR_AM*", 40),            // AM amarela

                new FaixaColorRule("SINA_HOR_PR*", 250),           // preta
                new FaixaColorRule("SINA_HOR_VM*", 1),             // vermelha
                new FaixaColorRule("SINA_HOR_AZ*", 5),             // azul
                new FaixaColorRule("SINA_HOR_LA*", 30),            // laranja
                new FaixaColorRule("SINA_HOR_VD*", 3),             // verde
            };
    }
}
