/*
 * Looks up a value in two-column comma-separated text, unwrapping that text from a plain string, a
 * JSON string token, or the "Data" member of a JSON object or dictionary. IsCsvText checks the
 * shape first. ProcvFromCsv then either matches the first column as text, ignoring case, or treats
 * it as ascending numeric break points and returns the second column of the interval that contains
 * the probe.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Geometry
{
    /// <summary>CSV lookup helpers. Pure C# — no UI.</summary>
    public static class CsvLookup
    {
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Multi-line text passes only if every line has a comma and, when the flag is set, every
        /// first field parses as a number strictly greater than the one before it; a single line
        /// needs only a comma.
        /// </summary>
        public static bool IsCsvText(object value, bool firstColumnNumericAscending = true)
        {
            string raw = ExtractDataString(value);
            if (raw == null) return false;

            string text = raw.Trim();
            if (text.Length == 0) return false;
            if (!text.Contains("\n")) return text.Contains(",");

            string[] lines = SplitLines(text);
            double prev = double.NegativeInfinity;
            for (int i = 0; i < lines.Length; i++)
            {
                int comma = lines[i].IndexOf(',');
                if (comma < 0) return false;

                if (firstColumnNumericAscending)
                {
                    string x = lines[i].Substring(0, comma).Trim();
                    if (!double.TryParse(x, NumberStyles.Float, Inv, out double val)) return false;
                    if (i > 0 && val <= prev) return false;
                    prev = val;
                }
            }
            return true;
        }

        public static string ProcvFromCsv(object probe, object csv, out bool success, bool firstColumnNumericAscending = true)
        {
            success = false;
            string raw = ExtractDataString(csv);
            if (raw == null) return "";

            string text = raw.Trim();
            if (!IsCsvText(text, firstColumnNumericAscending)) return "";

            string[] lines = SplitLines(text);
            if (lines.Length == 0) return "";

            string firstKey = FieldAt(lines[0], 0);
            bool numeric = double.TryParse(firstKey, NumberStyles.Float, Inv, out _);
            // Text keys are reachable only when the caller passes false, because the default
            // validation rejects any first field that is not numeric.
            if (!numeric)
            {
                string key = Convert.ToString(probe, Inv) ?? "";
                foreach (string line in lines)
                {
                    if (string.Equals(FieldAt(line, 0), key, StringComparison.OrdinalIgnoreCase))
                    { success = true; return FieldAt(line, 1); }
                }
                return "";
            }

            double p = ToDouble(probe);
            double lastKey = ToDouble(FieldAt(lines[lines.Length - 1], 0));
            success = true;
            // With rows 0,a / 10,b / 20,c: probe 15 falls in [10,20) and yields b, probe 25 yields
            // c from the last row, and probe -1 matches no interval.
            if (p >= lastKey) return FieldAt(lines[lines.Length - 1], 1);

            for (int i = 0; i < lines.Length - 1; i++)
            {
                double lo = ToDouble(FieldAt(lines[i], 0));
                double hi = ToDouble(FieldAt(lines[i + 1], 0));
                if (p >= lo && p < hi) return FieldAt(lines[i], 1);
            }

            // Reached when the probe is below the first key or is NaN, since every comparison with
            // NaN is false.
            success = false;
            return "";
        }

        public static string ProcvFromCsv(object probe, object csv, bool firstColumnNumericAscending = true)
            => ProcvFromCsv(probe, csv, out _, firstColumnNumericAscending);

        /// <summary>
        /// A JObject whose Data is not a string yields that token's JSON text; a dictionary is
        /// unwrapped recursively through its Data entry.
        /// </summary>
        internal static string ExtractDataString(object value)
        {
            switch (value)
            {
                case null:
                    return null;
                case string s:
                    return s;
                case Newtonsoft.Json.Linq.JValue jv when jv.Type == Newtonsoft.Json.Linq.JTokenType.String:
                    return (string)jv.Value;
                case Newtonsoft.Json.Linq.JObject jo:
                {
                    var data = jo["Data"];
                    return (data as Newtonsoft.Json.Linq.JValue)?.Type == Newtonsoft.Json.Linq.JTokenType.String
                        ? (string)((Newtonsoft.Json.Linq.JValue)data).Value
                        : data?.ToString();
                }
                case Dictionary<string, object> dict:
                    return dict.TryGetValue("Data", out var dval) ? ExtractDataString(dval) : null;
                default:
                    return null;
            }
        }

        static string[] SplitLines(string s)
            => s.Replace("\r\n", "\n").Trim().Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>
        /// An index past the last field yields an empty string rather than throwing.
        /// </summary>
        static string FieldAt(string line, int index)
        {
            var parts = line.Split(',');
            return index < parts.Length ? parts[index].Trim() : "";
        }

        /// <summary>
        /// Unparsable input becomes NaN instead of an exception, and the range search never matches
        /// NaN.
        /// </summary>
        static double ToDouble(object v) { try { return Convert.ToDouble(v, Inv); } catch { return double.NaN; } }
    }
}
