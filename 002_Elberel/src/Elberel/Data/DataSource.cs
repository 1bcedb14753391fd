using Microsoft.Office.Interop.Excel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace ElbeRel.Data
{
    public class DataSource
    {
        /// <summary>
        /// Invariant culture keeps number parsing and formatting independent of the machine's
        /// locale, so "3.5" always means three and a half.
        /// </summary>
        static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>
        /// Rows need not share the same keys. A column missing from a row reads as null in GetCell
        /// and as an empty string in the exports.
        /// </summary>
        public List<Dictionary<string, object>> Rows { get; } = new List<Dictionary<string, object>>();

        public string Title { get; set; } = "";

        /// <summary>
        /// Optional callbacks that map a header name to an Excel color value. ToExcel applies only
        /// nonzero results, so returning 0 leaves that header's color unchanged.
        /// </summary>
        public Func<string, long> HeaderBackColorOf;
        public Func<string, long> HeaderForeColorOf;

        /// <summary>
        /// Flattens a cell recursively. A DataCell yields its Data, a JValue yields its underlying
        /// value, and any other enumerable is joined with commas, so a list {1, "a"} gives "1,a".
        /// Anything else goes through Convert.ToString with the invariant culture, and a null
        /// result becomes "". The string case is checked before the enumerable case because a
        /// string is itself enumerable.
        /// </summary>
        public static string GetData(object cell)
        {
            switch (cell)
            {
                case DataCell dataCell: return GetData(dataCell.Data);
                case string str: return str;
                case JValue jValue: return GetData(jValue.Value);
                case IEnumerable ea when cell is not string:
                    return string.Join(",", ea.Cast<object>().Select(GetData));
                default:
                    return Convert.ToString(cell, Inv) ?? "";
            }
        }

        /// <summary>
        /// Applies a format only to a DataCell with a nonempty Format whose data parses as a
        /// double. For example, DataCell(5, "0.0") gives "5.0". Every other cell falls back to
        /// GetData. NumberStyles.Any also accepts currency symbols and thousands separators while
        /// parsing.
        /// </summary>
        public static string GetDataFormatted(object cell)
        {
            if (cell is DataCell c && !string.IsNullOrEmpty(c.Format))
                if (double.TryParse(GetData(c.Data), NumberStyles.Any, Inv, out double d))
                    return d.ToString(NetFormat(c.Format), Inv);
            return GetData(cell);
        }

        /// <summary>
        /// Returns the format string unchanged, so Format values are used directly as .NET numeric
        /// format strings.
        /// </summary>
        static string NetFormat(string vbaFormat) => vbaFormat;

        /// <summary>
        /// Returns 0 for empty or unparsable text instead of throwing. Because of this, callers
        /// cannot tell a zero apart from bad data.
        /// </summary>
        public static double ToDouble(object cell)
        {
            string s = GetData(cell).Trim();
            if (s == "") return 0;
            if (double.TryParse(s, NumberStyles.Float, Inv, out double d)) return d;
            // The second attempt reads a decimal comma, so "3,5" gives 3.5. "1,234.5" fails both
            // attempts, since it becomes "1.234.5", and so gives 0.
            if (double.TryParse(s.Replace(',', '.'), NumberStyles.Float, Inv, out d)) return d;
            return 0;
        }

        public int RowsCount() => Rows.Count;

        /// <summary>
        /// Checks only that there is at least one row, not what the rows contain.
        /// </summary>
        public bool IsValid() => Rows.Count > 0;

        /// <summary>
        /// Compares each row's key set with the first row's and ignores key order. An empty table
        /// counts as not jagged.
        /// </summary>
        public bool IsJagged()
        {
            if (Rows.Count == 0) return false;
            var names = new HashSet<string>(Rows[0].Keys);
            foreach (var row in Rows)
                if (row.Count != names.Count || !names.SetEquals(row.Keys)) return true;
            return false;
        }

        /// <summary>
        /// Row numbers are 1-based, and an out-of-range number returns null instead of throwing.
        /// The returned dictionary is the live row, so editing it edits the table.
        /// </summary>
        public Dictionary<string, object> GetRow(int row1Based) =>
            row1Based < 1 || row1Based > Rows.Count ? null : Rows[row1Based - 1];

        public object GetCell(int row1Based, string column)
        {
            var row = GetRow(row1Based);
            return row != null && row.TryGetValue(column, out var v) ? v : null;
        }

        public string GetCellData(int row1Based, string column) => GetData(GetCell(row1Based, column));

        /// <summary>
        /// Writing a column the row lacks adds it to that row only, which can make the table
        /// jagged.
        /// </summary>
        public bool SetCellData(int row1Based, string column, object value)
        {
            var row = GetRow(row1Based);
            if (row == null) return false;
            row[column] = value;
            return true;
        }

        /// <summary>
        /// Builds the union of all column names in order of first appearance, scanning rows from
        /// top to bottom. This list fixes the column order of every text and array export.
        /// </summary>
        public List<string> GetHeaderItems()
        {
            var list = new List<string>();
            var seen = new HashSet<string>();
            foreach (var row in Rows)
                foreach (var k in row.Keys)
                    if (seen.Add(k)) list.Add(k);
            return list;
        }

        public DataSource AddRow(Dictionary<string, object> row)
        {
            if (row != null) Rows.Add(row);
            return this;
        }

        /// <summary>
        /// If a column name repeats among the tuples, the later value overwrites the earlier one.
        /// </summary>
        public DataSource AddRow(params (string Column, object Value)[] cells)
        {
            var row = new Dictionary<string, object>();
            foreach (var (col, val) in cells) row[col] = val;
            return AddRow(row);
        }

        /// <summary>
        /// Item i of data goes into row i. Rows beyond the end of data, or every row when data is
        /// null, get "". Extra data items are ignored, and an existing column with that name is
        /// overwritten.
        /// </summary>
        public DataSource ColumnAdd(string columnName, IList<object> data)
        {
            for (int i = 0; i < Rows.Count; i++)
                Rows[i][columnName] = (data != null && i < data.Count) ? data[i] : "";
            return this;
        }

        public DataSource ColumnAddEmpty(string columnName) => ColumnAdd(columnName, null);

        /// <summary>
        /// Numbers rows 1, 2, 3 and so on in their current order, so the numbering must be added
        /// again after a sort.
        /// </summary>
        public DataSource ColumnAddNumber(string columnName = "Number")
        {
            for (int i = 0; i < Rows.Count; i++) Rows[i][columnName] = i + 1;
            return this;
        }

        /// <summary>
        /// Keeps only the listed columns and does not create listed names that a row lacks.
        /// </summary>
        public DataSource DeleteColumnsKeeping(IEnumerable<string> toKeep)
        {
            var keep = toKeep.ToList();
            var keepSet = new HashSet<string>(keep);
            foreach (var row in Rows)
            {
                // The surviving values are copied out and the row is refilled, so the keys are
                // re-added in toKeep order. This ordering depends on Dictionary enumerating in
                // insertion order for a dictionary that has only been added to since Clear.
                var next = new Dictionary<string, object>();
                foreach (var c in keep)
                    if (row.TryGetValue(c, out var v)) next[c] = v;
                row.Clear();
                foreach (var kv in next) row[kv.Key] = kv.Value;
            }
            return this;
        }

        public DataSource DeleteColumns(IEnumerable<string> toDelete)
        {
            // The set removes duplicate names, so each name is removed once per row.
            var set = new HashSet<string>(toDelete);
            foreach (var row in Rows)
                foreach (var c in set) row.Remove(c);
            return this;
        }

        /// <summary>
        /// Works like DeleteColumnsKeeping, but when createEmptyIfMissing is true a listed column
        /// that a row lacks is added as "". Unlisted columns are dropped, and a name repeated in
        /// order appears once.
        /// </summary>
        public DataSource RearrangeColumns(IEnumerable<string> order, bool createEmptyIfMissing)
        {
            var keep = order.ToList();
            foreach (var row in Rows)
            {
                var next = new Dictionary<string, object>();
                foreach (var c in keep)
                {
                    if (row.TryGetValue(c, out var v)) next[c] = v;
                    else if (createEmptyIfMissing) next[c] = "";
                }
                row.Clear();
                foreach (var kv in next) row[kv.Key] = kv.Value;
            }
            return this;
        }

        /// <summary>
        /// Rows without the source column get "" in the new column, so afterwards every row has
        /// newKey.
        /// </summary>
        public DataSource DuplicateColumn(string key, string newKey)
        {
            foreach (var row in Rows)
                row[newKey] = row.TryGetValue(key, out var v) ? v : "";
            return this;
        }

        public bool DeleteRow(int row1Based)
        {
            if (row1Based < 1 || row1Based > Rows.Count) return false;
            Rows.RemoveAt(row1Based - 1);
            return true;
        }

        /// <summary>
        /// Only rows that already have the column are changed, so the method never adds the column.
        /// </summary>
        public DataSource ReplaceAllColumn(string column, object value)
        {
            foreach (var row in Rows)
                if (row.ContainsKey(column)) row[column] = value;
            return this;
        }

        /// <summary>
        /// Each cell is flattened through GetData first, so after this call the column holds plain
        /// strings, and any DataCell format or layer in it is lost.
        /// </summary>
        public DataSource FindReplaceAllColumn(string column, string find, string replaceWith, bool caseSensitive)
        {
            var cmp = caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
            foreach (var row in Rows)
            {
                if (!row.ContainsKey(column)) continue;
                var s = GetData(row[column]);
                row[column] = ReplaceCase(s, find, replaceWith, cmp);
            }
            return this;
        }

        /// <summary>
        /// Replaces matches left to right without overlap, and resumes searching after each match
        /// so replacement text is never searched again. For example, "aaa" with find "aa" and repl
        /// "b" gives "ba".
        /// </summary>
        static string ReplaceCase(string s, string find, string repl, StringComparison cmp)
        {
            // An empty find would match at the same position forever, so the text is returned
            // unchanged.
            if (string.IsNullOrEmpty(find)) return s;
            var sb = new StringBuilder();
            int i = 0;
            while (true)
            {
                int p = s.IndexOf(find, i, cmp);
                if (p < 0) { sb.Append(s, i, s.Length - i); break; }
                sb.Append(s, i, p - i).Append(repl);
                i = p + find.Length;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Wraps each plain value of the column in a DataCell with no format. An existing DataCell
        /// is replaced by a new one that keeps its data and format but takes the new layer. Rows
        /// without the column are skipped.
        /// </summary>
        public DataSource SetColumnLayer(string column, string layerName)
        {
            foreach (var row in Rows)
            {
                if (!row.TryGetValue(column, out var cell)) continue;
                row[column] = (cell is DataCell dc)
                    ? new DataCell(dc.Data, dc.Format, layerName)
                    : (object)new DataCell(cell, null, layerName);
            }
            return this;
        }

        /// <summary>
        /// Returns the layer of the first DataCell in the column that has one, or "" if no row has
        /// one.
        /// </summary>
        public string GetColumnLayer(string column)
        {
            foreach (var row in Rows)
            {
                if (row.TryGetValue(column, out var cell) && cell is DataCell dc && dc.Layer != null)
                    return dc.Layer;
            }
            return "";
        }

        public DataSource FilterDouble(string prop, double value1, ComparisonType comp, double value2 = 0)
        {
            bool Pass(double x) => comp switch
            {
                ComparisonType.LessThan => x < value1,
                ComparisonType.LessThanOrEqual => x <= value1,
                ComparisonType.EqualTo => x == value1,
                ComparisonType.GreaterThanOrEqual => x >= value1,
                ComparisonType.GreaterThan => x > value1,
                ComparisonType.NotEqualTo => !(x == value1),
                ComparisonType.BetweenInclusive => x >= value1 && x <= value2,
                ComparisonType.BetweenExclusive => x > value1 && x < value2,
                _ => false,
            };
            bool Atb(Dictionary<string, object> r) =>
                r.TryGetValue(prop, out var v) && Pass(ToDouble(v));
            // Where is lazy over Rows, so the result is collected into a list before Rows is
            // cleared and refilled.
            var kept = Rows.Where(Atb).ToList();
            Rows.Clear();
            Rows.AddRange(kept);
            return this;
        }

        /// <summary>
        /// Keeps the rows whose text contains value as a substring. Rows without the column are
        /// dropped, and an empty value keeps every row that has the column.
        /// </summary>
        public DataSource FilterLike(string prop, string value, bool caseInsensitive = false)
        {
            var cmp = caseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            var keep = Rows.Where(r => r.TryGetValue(prop, out var v) && GetData(v).IndexOf(value, cmp) >= 0).ToList();
            Rows.Clear();
            Rows.AddRange(keep);
            return this;
        }

        /// <summary>
        /// Missing or unparsable cells add 0.
        /// </summary>
        public double Sum(string prop) =>
            Rows.Sum(r => r.TryGetValue(prop, out var v) ? ToDouble(v) : 0);

        /// <summary>
        /// Sorts by text, not by number, so "10" sorts before "9". The sort is stable because it
        /// uses OrderBy and ThenBy. An empty key list leaves the order unchanged.
        /// </summary>
        public DataSource Sort(IEnumerable<string> keyColumns, bool caseSensitive = false)
        {
            var keys = keyColumns.ToList();
            var cmp = caseSensitive ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase;
            IOrderedEnumerable<Dictionary<string, object>> ord = null;
            string Key(Dictionary<string, object> r, string k) =>
                r.TryGetValue(k, out var v) ? GetData(v) : "";
            foreach (var k in keys)
            {
                // The foreach variable k is a new variable on each pass, so each ThenBy sorts on
                // its own column rather than all of them sorting on the last one.
                string KeyOf(Dictionary<string, object> r) => Key(r, k);
                ord = ord == null
                    ? Rows.OrderBy(KeyOf, cmp)
                    : ord.ThenBy(KeyOf, cmp);
            }
            if (ord != null)
            {
                // The ordered query is lazy over Rows, so it is collected into a list before Rows
                // is cleared.
                var sorted = ord.ToList();
                Rows.Clear();
                Rows.AddRange(sorted);
            }
            return this;
        }

        /// <summary>
        /// Sorts ascending by numeric value, with missing or unparsable cells treated as 0.
        /// </summary>
        public DataSource SortFloat(string keyColumn)
        {
            double Num(Dictionary<string, object> r) =>
                r.TryGetValue(keyColumn, out var v) ? ToDouble(v) : 0;
            var sorted = Rows.OrderBy(Num).ToList();
            Rows.Clear();
            Rows.AddRange(sorted);
            return this;
        }

        /// <summary>
        /// Merges runs of adjacent rows whose key columns match into one row. That row holds the
        /// key and keep columns from the run's first row, the sum of each sum column, and the run
        /// length under quantityColumnName. Rows with keys (A,2), (A,3), (B,1) and sum column 2
        /// give (A, 5.0, qtd 2) and (B, 1.0, qtd 1). Sorting first reorders this instance's own
        /// Rows. With sortFirst false, only consecutive equal keys merge.
        /// </summary>
        public DataSource ExtractMergeSum(
            IList<string> keyColumns,
            IList<string> sumColumns = null,
            IList<string> keepColumns = null,
            bool caseSensitive = false,
            string quantityColumnName = "qtd",
            bool sortFirst = true,
            IList<string> integerFormatColumns = null)
        {
            sumColumns = sumColumns ?? new List<string>();
            keepColumns = keepColumns ?? new List<string>();
            integerFormatColumns = integerFormatColumns ?? new List<string>();

            if (sortFirst)
                Sort(keyColumns, caseSensitive);

            // Joins the trimmed key values with the unit-separator character, so ("ab","c") and
            // ("a","bc") give different keys. The key is lowercased when matching is
            // case-insensitive.
            string KeyOf(Dictionary<string, object> r)
            {
                var sb = new StringBuilder();
                foreach (var k in keyColumns)
                    sb.Append(r.TryGetValue(k, out var v) ? GetData(v).Trim() : "").Append('\u001F');
                var s = sb.ToString();
                return caseSensitive ? s : s.ToLowerInvariant();
            }

            var outDs = new DataSource { Title = Title };
            int i = 0;
            while (i < Rows.Count)
            {
                var key = KeyOf(Rows[i]);
                int count = 1;
                var sums = new Dictionary<string, double>();
                foreach (var s in sumColumns)
                    sums[s] = ToDouble(Rows[i].GetValueOrDefaultObj(s));
                int j = i + 1;
                while (j < Rows.Count && KeyOf(Rows[j]) == key)
                {
                    foreach (var s in sumColumns)
                        sums[s] += ToDouble(Rows[j].GetValueOrDefaultObj(s));
                    count++;
                    j++;
                }
                var row = new Dictionary<string, object>();
                foreach (var k in keyColumns)
                    row[k] = Rows[i].GetValueOrDefaultObj(k) ?? "";
                foreach (var k in keepColumns)
                    if (!row.ContainsKey(k))
                        row[k] = Rows[i].GetValueOrDefaultObj(k) ?? "";
                foreach (var s in sumColumns)
                {
                    // Sums are stored as DataCells so the exports format them: "0" for columns
                    // listed in integerFormatColumns, one decimal place otherwise.
                    string nf = integerFormatColumns.Contains(s) ? "0" : "0.0";
                    row[s] = new DataCell(sums[s], nf, null);
                }
                // Passing a null or empty name leaves out the count column.
                if (!string.IsNullOrEmpty(quantityColumnName))
                    row[quantityColumnName] = count;
                outDs.Rows.Add(row);
                i = j;
            }
            return outDs;
        }

        /// <summary>
        /// Copies every row dictionary and every DataCell. Other values, such as lists or JSON
        /// tokens, are shared by reference with the original. The header color callbacks are not
        /// copied.
        /// </summary>
        public DataSource Clone()
        {
            var ds = new DataSource { Title = Title };
            foreach (var row in Rows)
            {
                var r = new Dictionary<string, object>();
                foreach (var kv in row)
                    r[kv.Key] = (kv.Value is DataCell dc)
                        ? new DataCell(dc.Data, dc.Format, dc.Layer)
                        : kv.Value;
                ds.Rows.Add(r);
            }
            return ds;
        }

        /// <summary>
        /// Replaces the current rows with copies of the given dictionaries, so later changes to
        /// either side do not affect the other. A null argument leaves the table empty.
        /// </summary>
        public DataSource FromCollection(IEnumerable<Dictionary<string, object>> rows)
        {
            Rows.Clear();
            if (rows != null)
                foreach (var r in rows)
                    Rows.Add(new Dictionary<string, object>(r));
            return this;
        }

        /// <summary>
        /// Converts CRLF to LF, and treats a CRLF lineSep as LF, then splits into lines and drops
        /// blank ones. Headers come from the first line, or are named col0, col1 and so on from the
        /// first line's field count. Extra fields in a line are ignored and missing ones become "".
        /// If a header name repeats, the later field wins. All values are loaded as strings.
        /// </summary>
        public DataSource FromText(string text, string columnSep, string lineSep = "\n", bool firstRowAsHeader = true)
        {
            Rows.Clear();
            if (string.IsNullOrEmpty(text)) return this;
            var lines = text.Replace("\r\n", "\n").Split(new[] { lineSep == "\r\n" ? "\n" : lineSep }, StringSplitOptions.None)
                            .Where(l => l.Trim().Length > 0)
                            .ToList();
            if (lines.Count == 0) return this;
            string[] header;
            int start;
            if (firstRowAsHeader)
            {
                header = SplitFields(lines[0], columnSep);
                start = 1;
            }
            else
            {
                int n = SplitFields(lines[0], columnSep).Length;
                header = Enumerable.Range(0, n).Select(k => "col" + k).ToArray();
                start = 0;
            }
            for (int i = start; i < lines.Count; i++)
            {
                var fields = SplitFields(lines[i], columnSep);
                var row = new Dictionary<string, object>();
                for (int c = 0; c < header.Length; c++)
                    row[header[c]] = (c < fields.Length) ? fields[c] : "";
                Rows.Add(row);
            }
            return this;
        }

        public DataSource FromCsv(string csv, bool firstRowAsHeader = true) => FromText(csv, ",", "\n", firstRowAsHeader);
        public DataSource FromTabbed(string text, bool firstRowAsHeader = true) => FromText(text, "\t", "\n", firstRowAsHeader);

        /// <summary>
        /// Quotes open only when the field so far is empty or whitespace, so a quote inside a field
        /// stays literal. Fields are trimmed. The line a, "b,c" ,d gives a, b,c and d, and a
        /// trailing separator adds a final empty field.
        /// </summary>
        static string[] SplitFields(string line, string sep)
        {
            // A field in double quotes may hold the separator; "" inside it is one quote.
            var fields = new List<string>();
            var sb = new StringBuilder();
            bool inQ = false;
            for (int i = 0; i < line.Length; i++)
            {
                char ch = line[i];
                if (ch == '"' && (inQ || sb.ToString().Trim().Length == 0))
                {
                    if (inQ && i + 1 < line.Length && line[i + 1] == '"') { sb.Append('"'); i++; }
                    else { if (!inQ) sb.Clear(); inQ = !inQ; }
                }
                else if (!inQ && string.CompareOrdinal(line, i, sep, 0, sep.Length) == 0)
                {
                    // Moves past the rest of a separator that is longer than one character.
                    fields.Add(sb.ToString().Trim()); sb.Clear(); i += sep.Length - 1;
                }
                else sb.Append(ch);
            }
            fields.Add(sb.ToString().Trim());
            return fields.ToArray();
        }

        /// <summary>
        /// Quotes a field only when it contains the separator, a double quote or a line feed. Inner
        /// quotes are doubled, so He said "hi" becomes "He said ""hi""".
        /// </summary>
        static string Quote(string field, string sep) =>
            field.Contains(sep) || field.Contains("\"") || field.Contains("\n")
                ? "\"" + field.Replace("\"", "\"\"") + "\"" : field;

        /// <summary>
        /// Expects a top-level JSON array and skips any element that is not an object. Primitive
        /// property values are stored as their plain values, while nested objects and arrays stay
        /// as JSON tokens. On a parse error it returns false, and Rows has already been cleared.
        /// </summary>
        public bool FromJsonString(string json)
        {
            Rows.Clear();
            try
            {
                var arr = JArray.Parse(json);
                foreach (var token in arr)
                {
                    if (token is not JObject obj) continue;
                    var dict = new Dictionary<string, object>();
                    foreach (var prop in obj.Properties())
                        dict[prop.Name] = prop.Value is JValue jv ? jv.Value : (object)prop.Value;
                    Rows.Add(dict);
                }
                return true;
            }
            catch (JsonException)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes every value as a JSON string through GetData, so numbers become strings and
        /// DataCell formats are not applied. Keys come from each row itself rather than from the
        /// header list.
        /// </summary>
        public string ToJsonString(bool formatted = true)
        {
            var arr = new JArray();
            foreach (var row in Rows)
            {
                var obj = new JObject();
                foreach (var kv in row)
                    obj[kv.Key] = GetData(kv.Value);
                arr.Add(obj);
            }
            return arr.ToString(formatted ? Formatting.Indented : Formatting.None);
        }

        /// <summary>
        /// Missing cells export as empty fields and values pass through GetDataFormatted. Each
        /// line, including the last, ends with lineSep.
        /// </summary>
        public string ToText(string columnSep = ",", string lineSep = "\r\n", bool includeHeader = true)
        {
            var header = GetHeaderItems();
            var sb = new StringBuilder();
            if (includeHeader)
                sb.Append(string.Join(columnSep, header.Select(h => Quote(h, columnSep)))).Append(lineSep);
            foreach (var row in Rows)
            {
                sb.Append(string.Join(columnSep, header.Select(h =>
                {
                    return Quote(GetDataFormatted(row.TryGetValue(h, out var v) ? v : ""), columnSep);
                }))).Append(lineSep);
            }
            return sb.ToString();
        }

        public string ToTextCsv(bool includeHeader = true) => ToText(",", "\r\n", includeHeader);
        public string ToTextTabbed(bool includeHeader = true) => ToText("\t", "\r\n", includeHeader);

        /// <summary>
        /// Produces a grid of strings sized to the header list, with an optional header in row 0.
        /// Missing cells become "".
        /// </summary>
        public string[,] ToArray(bool includeHeader = true)
        {
            var header = GetHeaderItems();
            int cols = header.Count;
            int rows = Rows.Count + (includeHeader ? 1 : 0);
            var a = new string[rows, cols];
            int offset = 0;
            if (includeHeader)
            {
                for (int c = 0; c < cols; c++) a[0, c] = header[c];
                offset = 1;
            }
            for (int r = 0; r < Rows.Count; r++)
            {
                for (int c = 0; c < cols; c++)
                    a[r + offset, c] = GetDataFormatted(Rows[r].TryGetValue(header[c], out var v) ? v : "");
            }
            return a;
        }

        /// <summary>
        /// Writes the whole ToArray grid into a new workbook in one assignment, then applies the
        /// header style, colors, filter and column widths. It saves the workbook when a path is
        /// given, or otherwise shows it in Excel. The result reports success or failure instead of
        /// throwing.
        /// </summary>
        public ExcelExportResult ToExcel(
            string filePath = null,
            bool includeHeader = true,
            bool boldHeader = true,
            bool autoFit = true,
            bool autoFilter = false,
            string sheetName = null,
            bool visibleIfNoSave = true)
        {
            // Returns early so that Excel is never started for an empty table.
            if (Rows.Count == 0) return ExcelExportResult.Fail("No rows to export.");

            string[,] data = ToArray(includeHeader);
            int rowCount = data.GetLength(0);
            int colCount = data.GetLength(1);
            if (rowCount == 0 || colCount == 0) return ExcelExportResult.Fail("Nothing to export.");

            // The grid is copied into an object array of the same size, and that array is what
            // gets assigned to the range's Value2.
            var objData = new object[rowCount, colCount];
            for (int r = 0; r < rowCount; r++)
                for (int c = 0; c < colCount; c++)
                    objData[r, c] = data[r, c];

            // Counts only data rows, leaving out the header, for the result message.
            int exportedDataRows = rowCount - (includeHeader ? 1 : 0);
            Microsoft.Office.Interop.Excel.Application app = null;
            Workbook wb = null;
            bool keepOpen = false;

            try
            {
                app = new Microsoft.Office.Interop.Excel.Application();
                app.Visible = false;
                app.DisplayAlerts = false;

                wb = app.Workbooks.Add(Type.Missing);
                // Turning off redraw, events and automatic calculation is optional tuning, so a
                // failure here is ignored.
                TrySet(() => app.ScreenUpdating = false);
                TrySet(() => app.EnableEvents = false);
                TrySet(() => app.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationManual);
                Microsoft.Office.Interop.Excel.Worksheet sheet = (Microsoft.Office.Interop.Excel.Worksheet)wb.Sheets[1];
                if (!string.IsNullOrWhiteSpace(sheetName))
                {
                    // An invalid name leaves the default sheet name in place.
                    try { sheet.Name = SafeSheetName(sheetName); } catch { /* ignore invalid name */ }
                }

                Microsoft.Office.Interop.Excel.Range topLeft = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[1, 1];
                // Excel cells are 1-based, so Cells[rowCount, colCount] makes the range exactly
                // the size of objData.
                Microsoft.Office.Interop.Excel.Range bottomRight = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[rowCount, colCount];
                Microsoft.Office.Interop.Excel.Range block = sheet.Range[topLeft, bottomRight];
                block.Value2 = objData;

                if (includeHeader && boldHeader)
                    sheet.Range[sheet.Cells[1, 1], sheet.Cells[1, colCount]].Font.Bold = true;

                if (includeHeader && (HeaderBackColorOf != null || HeaderForeColorOf != null))
                {
                    for (int c = 0; c < colCount; c++)
                    {
                        string hdr = data[0, c];
                        Microsoft.Office.Interop.Excel.Range cell = (Microsoft.Office.Interop.Excel.Range)sheet.Cells[1, c + 1];
                        // A missing callback gives 0, which means no color is applied.
                        long back = HeaderBackColorOf?.Invoke(hdr) ?? 0;
                        long fore = HeaderForeColorOf?.Invoke(hdr) ?? 0;
                        if (back != 0) TrySet(() => cell.Interior.Color = back);
                        if (fore != 0) TrySet(() => cell.Font.Color = fore);
                    }
                }

                if (autoFilter)
                {
                    // Filtering on field 1 with no criteria only turns on the filter dropdowns for
                    // the block.
                    try { block.AutoFilter(1, Type.Missing, Microsoft.Office.Interop.Excel.XlAutoFilterOperator.xlAnd, Type.Missing, Type.Missing); }
                    catch { /* ignore */ }
                }

                if (autoFit)
                {
                    try { block.Columns.AutoFit(); }
                    catch { /* ignore */ }
                }

                // The application settings are restored before saving or showing, so the user gets
                // Excel back with normal calculation and events.
                TrySet(() => app.Calculation = Microsoft.Office.Interop.Excel.XlCalculation.xlCalculationAutomatic);
                TrySet(() => app.EnableEvents = true);
                TrySet(() => app.ScreenUpdating = true);

                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    // The file format is chosen from the extension by FileFormatFor.
                    wb.SaveAs(filePath, FileFormatFor(filePath), Type.Missing,
                        Type.Missing, false, false,
                        Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange,
                        Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                    return ExcelExportResult.Ok(filePath, $"Saved {exportedDataRows} row(s) to {System.IO.Path.GetFileName(filePath)}.");
                }

                // When visibleIfNoSave is true, the unsaved workbook stays open for the user.
                // Otherwise the finally block closes it without saving.
                app.Visible = visibleIfNoSave;
                keepOpen = visibleIfNoSave;
                return ExcelExportResult.Ok(null, $"Opened {exportedDataRows} row(s) in Excel.");
            }
            catch (Exception ex)
            {
                return ExcelExportResult.Fail("Excel export failed: " + ex.Message + " (is Microsoft Excel installed?)");
            }
            finally
            {
                // Runs after every return and after failures. It closes the workbook and quits
                // Excel unless the workbook was left open for the user, and in both cases releases
                // the COM references.
                if (wb != null)
                {
                    if (!keepOpen) { try { wb.Close(false, Type.Missing, Type.Missing); } catch { } }
                    if (Marshal.IsComObject(wb)) Marshal.ReleaseComObject(wb);
                }
                if (app != null)
                {
                    if (!keepOpen) { try { app.Quit(); } catch { } }
                    if (Marshal.IsComObject(app)) Marshal.ReleaseComObject(app);
                }
            }
        }

        /// <summary>
        /// Runs the setter and ignores any exception.
        /// </summary>
        static void TrySet(Action set) { try { set(); } catch { /* ignore */ } }

        /// <summary>
        /// The extension is compared case-insensitively: ".xls" is saved in the Excel 97–2003
        /// format, and any other extension in the .xlsx format.
        /// </summary>
        internal static int FileFormatFor(string path)
        {
            string ext = (System.IO.Path.GetExtension(path) ?? "").ToLowerInvariant();
            return ext == ".xls"
                ? (int)Microsoft.Office.Interop.Excel.XlFileFormat.xlExcel8
                : (int)Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook;
        }

        /// <summary>
        /// Replaces the characters Excel forbids in sheet names with spaces, trims the result, and
        /// cuts it to Excel's 31-character limit. A name left empty becomes "Sheet1".
        /// </summary>
        static string SafeSheetName(string name)
        {
            foreach (char bad in new[] { ':', '\\', '/', '?', '*', '[', ']' })
                name = name.Replace(bad, ' ');
            name = name.Trim();
            if (name.Length > 31) name = name.Substring(0, 31);
            return name.Length == 0 ? "Sheet1" : name;
        }
    }
}
