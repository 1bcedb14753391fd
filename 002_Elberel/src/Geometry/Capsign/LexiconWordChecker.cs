namespace Geometry.Capsign
{
    /// <summary>
    /// Checks a word against the curated lexicon, then against the toponym name tokens.
    /// A hit whose spelling differs only by accents = MissingAccent with the canonical
    /// form; any other hit = Known. Otherwise the word is Unknown, with a bounded-
    /// Levenshtein suggestion over lexicon + toponyms when one is close enough.
    /// Nothing is ever replaced automatically.
    /// </summary>
    public sealed class LexiconWordChecker : IWordChecker
    {
        private readonly SignLexicon _lex;
        private readonly ToponymGazetteer _gaz;
        private readonly FuzzySuggester _fuzzy;

        public LexiconWordChecker(SignLexicon lex, ToponymGazetteer gaz)
        {
            _lex = lex;
            _gaz = gaz;
            _fuzzy = new FuzzySuggester(lex, gaz);
        }

        public WordResult Check(string token)
        {
            string norm = SignNormalizer.Key(token);
            if (norm.Length == 0) return WordResult.OK;

            if (_lex != null && _lex.TryGet(norm, out string canonical))
                return Accentify(token, canonical);

            if (_gaz != null && _gaz.TryGetToken(norm, out string tokCanon))
                return Accentify(token, tokCanon);

            bool isTopo;
            int dist;
            string sugg = _fuzzy.Best(norm, out isTopo, out dist);
            return new WordResult
            {
                Status = WordStatus.Unknown,
                Suggestion = sugg,
                SuggestionIsToponym = isTopo,
                SuggestionDistance = sugg != null ? dist : 0,
            };
        }

        private static WordResult Accentify(string token, string canonical)
        {
            return SignNormalizer.DiffersByAccentOnly(token, canonical)
                ? new WordResult { Status = WordStatus.MissingAccent, Canonical = canonical }
                : WordResult.OK;
        }
    }
}
