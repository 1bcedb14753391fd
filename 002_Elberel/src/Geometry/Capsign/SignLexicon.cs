/*
 * Holds a word list loaded one entry per line, indexed by SignNormalizer.Key. Lookups therefore
 * ignore case and accents and return the first spelling added for that key. Load skips blank lines
 * and lines starting with '#', and LoadDefault reads the embedded sign_lexicon_ptbr.txt.
 */
using System;
using System.Collections.Generic;

namespace Geometry.Capsign
{
    /// <summary>
    /// Closed-class sign vocabulary (PT-BR). Accent-insensitive membership; canonical form keeps
    /// the first listed spelling.
    /// </summary>
    public sealed class SignLexicon
    {
        private readonly Dictionary<string, string> _words = new Dictionary<string, string>(StringComparer.Ordinal);

        public int Count => _words.Count;

        /// <summary>All canonical forms registered (normalized key → canonical).</summary>
        public IEnumerable<KeyValuePair<string, string>> Words => _words;

        /// <summary>Accent-insensitive exact match against registered vocabulary.</summary>
        public bool TryGet(string norm, out string canonical)
            => _words.TryGetValue(norm ?? "", out canonical);

        public void Add(string word)
        {
            if (string.IsNullOrWhiteSpace(word)) return;
            word = word.Trim();
            string key = SignNormalizer.Key(word);
            // A later word with the same normalized key, such as "ATENÇÃO" after "Atenção", is
            // ignored, so the first spelling stays canonical.
            if (key.Length > 0 && !_words.ContainsKey(key))
                _words[key] = word;
        }

        public static SignLexicon LoadDefault()
            => Load(CapsignResources.ReadText("sign_lexicon_ptbr.txt"));

        public static SignLexicon LoadFile(string path)
            => Load(System.IO.File.ReadAllText(path));

        public static SignLexicon Load(string text)
        {
            SignLexicon lex = new SignLexicon();
            if (string.IsNullOrEmpty(text)) return lex;

            // Splitting on '\n' and then trimming also removes the trailing '\r' left by Windows
            // line endings.
            foreach (string raw in text.Split('\n'))
            {
                string line = raw.Trim();
                if (line.Length == 0 || line[0] == '#') continue;
                lex.Add(line);
            }
            return lex;
        }
    }
}
