using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace Geometry.Capsign
{
    public enum SignIssueKind { MissingAccent, Misspelling, PossibleToponym, UnknownWord }
    public enum SignIssueSeverity { Advisory, Warning }

    public sealed class SignIssue
    {
        public int LineIndex;
        public string Token;
        public SignIssueKind Kind;
        public SignIssueSeverity Severity;
        public string Suggestion;
        public string Message;
        public override string ToString() => $"L{LineIndex} [{Severity}] {Kind}: {Message}";
    }

    public sealed class SignLintResult
    {
        public readonly List<SignIssue> Issues = new List<SignIssue>();
        public bool HasWarnings
        {
            get { foreach (var i in Issues) if (i.Severity == SignIssueSeverity.Warning) return true; return false; }
        }
        public int WarningCount
        {
            get { int n = 0; foreach (var i in Issues) if (i.Severity == SignIssueSeverity.Warning) n++; return n; }
        }
        public int AdvisoryCount => Issues.Count - WarningCount;
    }

    /// <summary>
    /// Semantic checks for CAPSIGN sign text. Multi-token toponym phrases are matched
    /// first; numbers, units, highway codes, dates, ordinals, stopwords and CONTRAN
    /// abbreviations are skipped; every other token goes through the word checker.
    /// Unknown words without a suggestion are advisory; PossibleToponym/Misspelling
    /// suggestions are warnings; missing accents are advisory unless AccentSensitive is set.
    /// </summary>
    public sealed class SignLint
    {
        private static readonly ContranAbbreviations DefaultAbbrev = LoadAbbrevSafe();

        /// <summary>
        /// Tiny articles/connectives skipped by LintLine. "de"/"da"/"e"/"a" are not in the
        /// lexicon and not in the toponym gazetteer, so without this every
        /// "DE ALFÂNDEGA" / "ÁGUA E SAÚDE" would be reported.
        /// </summary>
        private static readonly HashSet<string> Stopwords = new HashSet<string>(new[]
        {
            "de", "da", "do", "dos", "das", "e", "com", "a", "o", "em", "na", "no",
            "nas", "nos", "para", "por", "ao", "aos"
        }, StringComparer.Ordinal);

        private static readonly Regex RxHighway = new Regex(@"^[A-Za-z]{2}-?\d{2,3}[A-Za-z]?$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex RxNumber = new Regex(@"^\d+([.,]\d+)*$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex RxNumberUnit = new Regex(@"^\d+([.,]\d+)?(km/h|km|cm|mm|kg|t|m|h|min|%)$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex RxUnit = new Regex(@"^(km/h|km|cm|mm|kg|t|m|h|min|%)$", RegexOptions.Compiled | RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
        private static readonly Regex RxDateNum = new Regex(@"^\d+([/]\d+)+$", RegexOptions.Compiled | RegexOptions.CultureInvariant);
        private static readonly Regex RxOrdinal = new Regex(@"^\d+[ºª°]$", RegexOptions.Compiled | RegexOptions.CultureInvariant);

        private readonly IWordChecker _checker;
        private readonly ToponymGazetteer _gaz;
        private readonly ContranAbbreviations _abbrev = DefaultAbbrev;

        /// <summary>Missing-accent on toponyms/words: advisory by default; true → warnings.</summary>
        public bool AccentSensitive { get; set; }

        public SignLint(IWordChecker checker, ToponymGazetteer gaz, bool accentSensitive = false)
        {
            _checker = checker ?? throw new ArgumentNullException(nameof(checker));
            _gaz = gaz ?? throw new ArgumentNullException(nameof(gaz));
            AccentSensitive = accentSensitive;
        }

        /// <summary>Default setup: curated gazetteer + lexicon-backed checker.</summary>
        public static SignLint CreateDefault()
        {
            var gaz = ToponymGazetteer.LoadDefault();
            var lex = SignLexicon.LoadDefault();
            // CONTRAN full terms are split like LintLine does, so their words count as known.
            if (DefaultAbbrev != null)
                foreach (var term in DefaultAbbrev.FullTerms)
                    foreach (var tok in SignTokenizer.Split(term))
                        lex.Add(tok.Text);
            return new SignLint(new LexiconWordChecker(lex, gaz), gaz);
        }

        private static ContranAbbreviations LoadAbbrevSafe()
        {
            try { return ContranAbbreviations.LoadDefault(); }
            catch { return null; }
        }

        private static bool IsNonWord(string t)
        {
            return RxNumber.IsMatch(t) || RxNumberUnit.IsMatch(t) || RxUnit.IsMatch(t) || RxHighway.IsMatch(t) || RxDateNum.IsMatch(t) || RxOrdinal.IsMatch(t);
        }

        public SignLintResult LintLines(IEnumerable<string> lines)
        {
            var res = new SignLintResult();
            if (lines == null) return res;
            int li = 0;
            foreach (var l in lines) { LintLine(li, l, res.Issues); li++; }
            return res;
        }

        public SignLintResult LintSignJson(string json)
        {
            var res = new SignLintResult();
            if (string.IsNullOrWhiteSpace(json)) return res;
            JObject root;
            try { root = JObject.Parse(json); } catch { return res; }
            var sign = root["sign"] as JObject ?? root;
            if (!(sign["modules"] is JArray mods)) return res;
            int li = 0;
            foreach (JToken m in mods)
            {
                if (!(m is JObject mo) || !(mo["lines"] is JArray lines)) continue;
                foreach (JToken ln in lines)
                {
                    if (!(ln is JObject lo)) continue;
                    string text = (string)lo["text"] ?? "";
                    LintLine(li, text, res.Issues);
                    li++;
                }
            }
            return res;
        }

        private void LintLine(int lineIndex, string text, List<SignIssue> issues)
        {
            var toks = SignTokenizer.Split(text);
            int i = 0;
            while (i < toks.Count)
            {
                // Longest toponym phrase first: a gazetteer window of ≥2 tokens
                // is greedily consumed before considering individual tokens.
                if (TryConsumeToponymPhrase(lineIndex, toks, ref i, issues)) continue;

                string token = toks[i].Text;
                string norm = SignNormalizer.Key(token);
                if (IsNonWord(token) || Stopwords.Contains(norm) || (_abbrev != null && _abbrev.IsAbbreviationToken(norm)))
                {
                    i++;
                    continue;
                }

                var res = _checker.Check(token);
                switch (res.Status)
                {
                    case WordStatus.Known:
                        break;
                    case WordStatus.MissingAccent:
                        issues.Add(new SignIssue
                        {
                            LineIndex = lineIndex,
                            Token = token,
                            Kind = SignIssueKind.MissingAccent,
                            Severity = AccentSensitive ? SignIssueSeverity.Warning : SignIssueSeverity.Advisory,
                            Suggestion = res.Canonical,
                            Message = $"Acentuação: \"{token}\" → \"{res.Canonical}\""
                        });
                        break;
                    default:
                        if (res.Suggestion != null)
                            issues.Add(new SignIssue
                            {
                                LineIndex = lineIndex,
                                Token = token,
                                Kind = res.SuggestionIsToponym ? SignIssueKind.PossibleToponym : SignIssueKind.Misspelling,
                                Severity = SignIssueSeverity.Warning,
                                Suggestion = res.Suggestion,
                                Message = res.SuggestionIsToponym
                                    ? $"Topônimo? \"{token}\" → \"{res.Suggestion}\"?"
                                    : $"Possível erro: \"{token}\" → \"{res.Suggestion}\"?"
                            });
                        else
                            issues.Add(new SignIssue
                            {
                                LineIndex = lineIndex,
                                Token = token,
                                Kind = SignIssueKind.UnknownWord,
                                Severity = SignIssueSeverity.Advisory,
                                Suggestion = null,
                                Message = "Palavra não reconhecida: \"" + token + "\""
                            });
                        break;
                }
                i++;
            }
        }

        /// <summary>
        /// Greedy longest-phrase consumption: tries windows MaxWindow..2 from position i.
        /// On a gazetteer phrase hit, checks whether the joined raw text differs only by
        /// accent → MissingAccent issue.
        /// Returns false if no multi-token phrase starts here (single-token fallback runs).
        /// (Single-word place names — CAMPECHE, PALHOÇA — are handled by the per-token
        /// TryGetToken fallback in LexiconWordChecker.Check, which already accentifies.)
        /// </summary>
        private bool TryConsumeToponymPhrase(int lineIndex, List<SignToken> toks, ref int i, List<SignIssue> issues)
        {
            int maxWin = Math.Min(_gaz.MaxWindow, toks.Count - i);
            for (int win = maxWin; win >= 1; win--)
            {
                if (win < 2) break; // single-token phrases are the per-token fallback's job
                var sb = new StringBuilder();
                for (int k = 0; k < win; k++)
                {
                    if (k > 0) sb.Append(' ');
                    sb.Append(SignNormalizer.Key(toks[i + k].Text));
                }
                string phrase = sb.ToString();
                if (_gaz.TryGetPhrase(phrase, out string canonical))
                {
                    // Join raw text: toks[i] through toks[i+win-1]
                    var rawSb = new StringBuilder();
                    for (int k = 0; k < win; k++)
                    {
                        if (k > 0) rawSb.Append(' ');
                        rawSb.Append(toks[i + k].Text);
                    }
                    string raw = rawSb.ToString();
                    if (SignNormalizer.DiffersByAccentOnly(raw, canonical))
                    {
                        issues.Add(new SignIssue
                        {
                            LineIndex = lineIndex,
                            Token = raw,
                            Kind = SignIssueKind.MissingAccent,
                            Severity = AccentSensitive ? SignIssueSeverity.Warning : SignIssueSeverity.Advisory,
                            Suggestion = canonical,
                            Message = $"Acentuação: \"{raw}\" → \"{canonical}\""
                        });
                    }
                    i += win; // consume the whole phrase regardless of accent match
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Debug self-test battery: inline assertions covering every issue kind via
    /// SignLint.LintLines and LintSignJson, using the real default data.
    /// <c>allPassed</c> is false if any fail.
    /// </summary>
    public static class SignLintSelfTest
    {
        public static IReadOnlyList<string> Run(out bool allPassed)
        {
            var lines = new List<string>();
            int pass = 0, fail = 0;
            SignLint lint;
            try { lint = SignLint.CreateDefault(); }
            catch (Exception ex)
            {
                allPassed = false;
                lines.Add("[FAIL] CreateDefault threw: " + ex.Message);
                return lines;
            }

            void Check(string name, bool ok, string detail = null)
            {
                if (ok) { pass++; lines.Add("[PASS] " + name); }
                else { fail++; lines.Add("[FAIL] " + name + (detail != null ? "  -- " + detail : "")); }
            }
            SignLintResult LintOne(params string[] ls) => lint.LintLines(ls);

            var r = LintOne("SÃO PAULO");
            Check("correct toponym: no issues", r.Issues.Count == 0,
                string.Join("; ", r.Issues.Select(i => i.Message)));

            r = LintOne("SAO PAULO");
            var ma = FirstOf(r, SignIssueKind.MissingAccent);
            Check("toponym accent: flagged", ma != null);
            Check("toponym accent: suggests São Paulo", ma != null && ma.Suggestion == "São Paulo", ma != null ? ma.Suggestion : null);
            Check("toponym accent: advisory only", !r.HasWarnings);

            r = LintOne("SAIDA");
            ma = FirstOf(r, SignIssueKind.MissingAccent);
            Check("word accent: SAIDA → saída", ma != null && ma.Suggestion == "saída", ma != null ? ma.Suggestion : null);
            Check("word accent: advisory only", !r.HasWarnings);

            r = LintOne("RDOVIA");
            var mi = FirstOf(r, SignIssueKind.Misspelling);
            Check("misspelling: RDOVIA → rodovia", mi != null && mi.Suggestion == "rodovia", mi != null ? mi.Suggestion : null);
            Check("misspelling: is a warning", r.HasWarnings);

            r = LintOne("FLORIANOPOLES");
            var pt = FirstOf(r, SignIssueKind.PossibleToponym);
            Check("toponym typo: → Florianópolis", pt != null && pt.Suggestion == "Florianópolis", pt != null ? pt.Suggestion : null);
            Check("toponym typo: is a warning", pt != null && pt.Severity == SignIssueSeverity.Warning);

            // Highway + KM marker + number must be skipped: "BR-101" is a highway (RxHighway),
            // "KM" matches RxUnit and "12" RxNumber — none should be flagged.
            r = LintOne("BR-101 KM 12");
            Check("highway+unit+number skipped", r.Issues.Count == 0,
                string.Join("; ", r.Issues.Select(i => i.Token)));

            // "SAÍDA A 200 M": SAÍDA is in the lexicon, "A" is a stopword, "200" matches RxNumber
            // and "M" RxUnit — must produce zero issues.
            r = LintOne("SAÍDA A 200 M");
            Check("distance phrase skipped", r.Issues.Count == 0,
                string.Join("; ", r.Issues.Select(i => i.Token)));

            // CONTRAN abbreviations (*AV*), including multi-token entries (*N. SRª*) —
            // must not flag as missing-accent / unknown words.
            r = LintOne("AV PÇA TRAV CEL DR PROF MAL");
            Check("contran abbrevs skipped", r.Issues.Count == 0,
                string.Join("; ", r.Issues.Select(i => i.Token)));
            r = LintOne("CAP CORV N SRª");
            Check("contran abbrevs (multi-token) skipped", r.Issues.Count == 0,
                string.Join("; ", r.Issues.Select(i => i.Token)));
            r = LintOne("AUTÓDROMO");
            Check("contran full term accepted (AUTÓDROMO)", r.Issues.Count == 0,
                string.Join("; ", r.Issues.Select(i => i.Message)));

            r = LintOne("OBEDEÇA", "A SINALIZAÇÃO");
            Check("clean instruction sign: no issues", r.Issues.Count == 0,
                string.Join("; ", r.Issues.Select(i => i.Message)));

            // Garbage word with no accent fold and no fuzzy candidate → advisory.
            r = LintOne("ZZQWX");
            var uw = FirstOf(r, SignIssueKind.UnknownWord);
            Check("unknown word: flagged advisory", uw != null && uw.Severity == SignIssueSeverity.Advisory);
            Check("unknown word: no suggestion", uw != null && uw.Suggestion == null);

            r = LintOne("CENTRO", "SAO PAULO");
            var l2 = FirstOf(r, SignIssueKind.MissingAccent);
            Check("line index: second line reported as 1", l2 != null && l2.LineIndex == 1, l2 != null ? l2.LineIndex.ToString() : null);

            // AccentSensitive escalation: advisory → warning.
            lint.AccentSensitive = true;
            r = LintOne("SAO PAULO");
            Check("accent-sensitive: now a warning", r.HasWarnings);
            lint.AccentSensitive = false;

            // Integration: a CAPSIGN sign-JSON document goes through the same path as LintLines.
            r = lint.LintSignJson(
                "{ \"sign\": { \"modules\": [\n" +
                "                    { \"lines\": [ { \"text\": \"SAO PAULO\" } ] } ] } }");
            Check("sign json: toponym flagged", r.Issues.Any(i => i.Kind == SignIssueKind.MissingAccent && i.Suggestion == "São Paulo"));

            allPassed = fail == 0;
            lines.Add("---- " + pass + " passed, " + fail + " failed ----");
            return lines;
        }

        internal static SignIssue FirstOf(SignLintResult r, SignIssueKind k) => r.Issues.FirstOrDefault(x => x.Kind == k);
    }
}
