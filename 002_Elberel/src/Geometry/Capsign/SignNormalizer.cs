using System;
using System.Text;
using System.Globalization;

namespace Geometry.Capsign
{
    internal static class SignNormalizer
    {
        /// <summary>
        /// Accent- and case-insensitive key. Uppercase accented forms (TERESÓPOLIS) collapse to
        /// the same canonical key as lowercase (Teresópolis) so gazetteer hits are stable.
        /// </summary>
        public static string Key(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            string lower = s.ToLowerInvariant();
            string d = lower.Normalize(NormalizationForm.FormD);
            StringBuilder sb = new StringBuilder(d.Length);
            foreach (char c in d)
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark) continue;
                sb.Append(c);
            }
            return sb.ToString().Normalize(NormalizationForm.FormC);
        }

        public static bool DiffersByAccentOnly(string actual, string canonical)
            => !string.Equals(actual.ToLowerInvariant(), canonical.ToLowerInvariant(), StringComparison.Ordinal);
    }
}
