using System;
using System.Collections.Generic;

namespace Geometry.Capsign
{
    /// <summary>
    /// Bounded Levenshtein suggester over a candidate list built from the lexicon words
    /// followed by the toponym name tokens.
    ///
    /// Cutoff: 1 edit for keys of up to 4 characters, otherwise 2. When nothing is within
    /// the cutoff, the suggestion is null.
    /// </summary>
    internal sealed class FuzzySuggester
    {
        private readonly List<Cand> _cands = new List<Cand>();

        public FuzzySuggester(SignLexicon lex, ToponymGazetteer gaz)
        {
            if (lex != null)
                foreach (var kv in lex.Words) _cands.Add(new Cand { Norm = kv.Key, Canonical = kv.Value, IsToponym = false });
            if (gaz != null)
                foreach (var kv in gaz.NameTokens) _cands.Add(new Cand { Norm = kv.Key, Canonical = kv.Value, IsToponym = true });
        }

        /// <summary>
        /// Best canonical form for a normalized token, or null. Tie-break: lowest
        /// distance; at equal distance a lexicon word beats a toponym token; remaining
        /// ties keep candidate-list order (lexicon added first).
        /// </summary>
        public string Best(string norm, out bool isToponym, out int distance)
        {
            isToponym = false;
            distance = 0;
            if (string.IsNullOrEmpty(norm) || norm.Length < 2) return null;
            int cap = norm.Length <= 4 ? 1 : 2;
            string best = null;
            int bestDist = cap + 1;
            bool bestToponym = false;

            foreach (var c in _cands)
            {
                if (Math.Abs(c.Norm.Length - norm.Length) > cap) continue;
                int d = Bounded(norm, c.Norm, cap);
                if (d > cap) continue;
                if (d < bestDist || (d == bestDist && bestToponym && !c.IsToponym))
                {
                    best = c.Canonical;
                    bestDist = d;
                    bestToponym = c.IsToponym;
                    if (d == 0) break;
                }
            }
            if (best == null) return null;
            isToponym = bestToponym;
            distance = bestDist;
            return best;
        }

        /// <summary>
        /// Levenshtein with an early exit once the row minimum exceeds <paramref name="cap"/>
        /// (O(m) memory). Returns cap+1 on overflow.
        /// </summary>
        private static int Bounded(string a, string b, int cap)
        {
            int n = a.Length, m = b.Length;
            if (Math.Abs(n - m) > cap) return cap + 1;
            var prev = new int[m + 1];
            var cur = new int[m + 1];
            for (int j = 0; j <= m; j++) prev[j] = j;
            for (int i = 1; i <= n; i++)
            {
                cur[0] = i;
                int colMin = cur[0];
                char ca = a[i - 1];
                for (int j = 1; j <= m; j++)
                {
                    int cost = ca == b[j - 1] ? 0 : 1;
                    int v = Math.Min(Math.Min(prev[j] + 1, cur[j - 1] + 1), prev[j - 1] + cost);
                    cur[j] = v;
                    if (v < colMin) colMin = v;
                }
                if (colMin > cap) return cap + 1;
                int[] t = prev; prev = cur; cur = t;
            }
            return prev[m];
        }

        private struct Cand { public string Norm, Canonical; public bool IsToponym; }
    }
}
