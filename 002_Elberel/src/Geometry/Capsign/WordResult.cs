/*
 * Carries one word check's outcome: status, canonical form, and an optional suggestion with its
 * distance and toponym flag.
 */
using Newtonsoft.Json.Linq;

namespace Geometry.Capsign
{
    public sealed class WordResult
    {
        public static readonly WordResult OK = new WordResult { Status = WordStatus.Known };
        public WordStatus Status;
        public string Canonical;
        public string Suggestion;
        public bool SuggestionIsToponym;
        public int SuggestionDistance;
    }
}
