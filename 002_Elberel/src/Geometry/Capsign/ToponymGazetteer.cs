/*
 * Indexes place names from the JSON arrays "ufs" (name "n", abbreviation "s") and "municipios"
 * (name "n") for accent- and case-insensitive lookup. AddName tokenizes each name and records
 * every normalized token with its first-seen original spelling. It also records the space-joined
 * normalized phrase, with the whole name as its canonical form. MaxWindow tracks the longest name
 * in tokens, which bounds the phrase length a caller needs to try. Abbreviations go into the token
 * index only.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace Geometry.Capsign
{
    /// <summary>
    /// Real-world proper names (federal units + municipalities).
    /// Unlike <see cref="SignLexicon"/> (Portuguese signage words), these are place names.
    /// Indexes single tokens plus short phrases (<c>Rio de Janeiro</c>).
    /// </summary>
    public sealed class ToponymGazetteer
    {
        private readonly Dictionary<string, string> _phrases = new Dictionary<string, string>(StringComparer.Ordinal);
        private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>(StringComparer.Ordinal);

        /// <summary>Longest n-gram (in tokens) indexed as a proper-name phrase.</summary>
        public int MaxWindow { get; private set; } = 1;

        public int PhraseCount => _phrases.Count;
        public int TokenCount => _tokens.Count;

        public IEnumerable<KeyValuePair<string, string>> NameTokens => _tokens;

        public bool TryGetPhrase(string normPhrase, out string canonical)
            => _phrases.TryGetValue(normPhrase ?? "", out canonical);

        public bool TryGetToken(string normToken, out string canonical)
            => _tokens.TryGetValue(normToken ?? "", out canonical);

        public void AddName(string canonical)
        {
            if (string.IsNullOrWhiteSpace(canonical)) return;
            // Tokenizing drops separators such as spaces, so "Rio de Janeiro" gives three tokens
            // and the phrase key "rio de janeiro", while hyphenated parts stay a single token.
            List<SignToken> parts = SignTokenizer.Split(canonical);
            if (parts.Count == 0) return;

            string[] norms = new string[parts.Count];
            for (int i = 0; i < parts.Count; i++)
            {
                string nk = SignNormalizer.Key(parts[i].Text);
                norms[i] = nk;
                // The first name that introduces a token fixes its canonical spelling, so a token
                // shared by many places, such as "de", keeps the first one seen.
                if (nk.Length > 0 && !_tokens.ContainsKey(nk))
                    _tokens[nk] = parts[i].Text;
            }

            string phrase = string.Join(" ", norms);
            if (phrase.Length == 0) return;
            if (!_phrases.ContainsKey(phrase))
                _phrases[phrase] = canonical;
            // MaxWindow only grows; one-word names leave it at its starting value of 1.
            if (parts.Count > MaxWindow) MaxWindow = parts.Count;
        }

        public static ToponymGazetteer LoadDefault()
            => Load(CapsignResources.ReadText("toponimos_br.json"));

        public static ToponymGazetteer LoadFile(string path)
            => Load(System.IO.File.ReadAllText(path));

        public static ToponymGazetteer Load(string json)
        {
            ToponymGazetteer gz = new ToponymGazetteer();
            // Blank JSON gives an empty gazetteer, and a missing array is simply skipped, so
            // either section is optional.
            if (string.IsNullOrWhiteSpace(json)) return gz;

            JObject root = JObject.Parse(json);

            JArray ufs = root["ufs"] as JArray;
            if (ufs != null)
            {
                foreach (JToken tok in ufs)
                {
                    JObject o = tok as JObject;
                    if (o == null) continue;
                    string nome = (string)o["n"];
                    string sigla = (string)o["s"];
                    if (!string.IsNullOrWhiteSpace(nome)) gz.AddName(nome);
                    if (!string.IsNullOrWhiteSpace(sigla))
                    {
                        // Abbreviations are added as tokens only, not as phrases, and never change
                        // MaxWindow. A name token with the same key, added earlier, keeps its
                        // spelling.
                        string nk = SignNormalizer.Key(sigla);
                        if (nk.Length > 0 && !gz._tokens.ContainsKey(nk))
                            gz._tokens[nk] = sigla;
                    }
                }
            }

            JArray muns = root["municipios"] as JArray;
            if (muns != null)
            {
                foreach (JToken tok in muns)
                {
                    JObject o = tok as JObject;
                    if (o == null) continue;
                    string nome = (string)o["n"];
                    if (!string.IsNullOrWhiteSpace(nome)) gz.AddName(nome);
                }
            }

            return gz;
        }
    }
}
