/*
 * Parses a JSON object whose "abreviaturas" property maps full terms to abbreviated forms, and
 * keeps both that map and a set of normalized abbreviation word tokens. Load returns an empty
 * instance for blank JSON or when that property is missing or is not an object, and LoadDefault
 * reads the embedded abreviaturas_contran.json.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Geometry.Capsign
{
    /// <summary>
    /// Official CONTRAN sign abbreviations (full term → abbreviated form).
    /// Every word of an abbreviated form (dots removed, normalized) is also indexed as an
    /// abbreviation token.
    /// </summary>
    public sealed class ContranAbbreviations
    {
        private readonly Dictionary<string, string> _map = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly HashSet<string> _tokens = new HashSet<string>(StringComparer.Ordinal);

        public IReadOnlyDictionary<string, string> Map => _map;
        public int Count => _map.Count;

        public bool IsAbbreviationToken(string norm)
            => !string.IsNullOrEmpty(norm) && _tokens.Contains(norm);

        public IEnumerable<string> FullTerms => _map.Keys;

        public static ContranAbbreviations LoadDefault()
            => Load(CapsignResources.ReadText("abreviaturas_contran.json"));

        public static ContranAbbreviations Load(string json)
        {
            ContranAbbreviations res = new ContranAbbreviations();
            if (string.IsNullOrWhiteSpace(json)) return res;
            JObject root = JObject.Parse(json);
            JObject groups = root["abreviaturas"] as JObject;
            if (groups == null) return res;

            foreach (JProperty prop in groups.Properties())
            {
                string full = prop.Name;
                // A JSON null value yields an empty abbreviation, so the term is still mapped (to
                // "") but adds no tokens.
                string abbr = (string)prop.Value ?? "";
                if (string.IsNullOrWhiteSpace(full)) continue;
                if (!res._map.ContainsKey(full)) res._map[full] = abbr;
                foreach (string part in abbr.Split(' '))
                {
                    // Each space-separated word has its dots removed and is normalized, so "AV."
                    // becomes the token "av". Empty parts produced by double spaces are dropped by
                    // the length check.
                    string nk = SignNormalizer.Key(part.Replace(".", ""));
                    if (nk.Length > 0) res._tokens.Add(nk);
                }
            }
            return res;
        }
    }
}
