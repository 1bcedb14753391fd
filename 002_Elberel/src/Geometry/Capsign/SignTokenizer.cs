using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Geometry.Capsign
{
    /// <summary>
    /// One word-like token with its character span in the original text.
    /// </summary>
    internal struct SignToken
    {
        public readonly string Text;
        public readonly int Start;

        public SignToken(string text, int start)
        {
            Text = text;
            Start = start;
        }

        public override string ToString() => Text;
    }

    /// <summary>
    /// Word / number tokenizer for sign wording. Keeps interior apostrophes, hyphens and
    /// slashes (<c>PARA-CHOQUE</c>) inside a single token.
    /// </summary>
    internal static class SignTokenizer
    {
        private static readonly Regex Rx = new Regex(
            @"[\p{L}\p{N}]+(?:['’\-/][\p{L}\p{N}]+)*",
            RegexOptions.Compiled | RegexOptions.CultureInvariant);

        public static List<SignToken> Split(string text)
        {
            List<SignToken> out_ = new List<SignToken>();
            if (string.IsNullOrEmpty(text)) return out_;
            foreach (Match m in Rx.Matches(text))
            {
                if (m.Length > 0)
                    out_.Add(new SignToken(m.Value, m.Index));
            }
            return out_;
        }
    }
}
