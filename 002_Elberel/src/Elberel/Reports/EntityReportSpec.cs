/*
 * Holds the settings for an entity report: which entity types and spaces to include, layer and
 * block filter lists, which columns to add, and the column lists used for grouping, summing and
 * keep/delete. ParseColumnList turns text such as a, "b c" as d into column references by
 * splitting on commas outside double quotes, finding an " as " outside quotes, and stripping one
 * pair of surrounding quotes from each part. EntityReportColors maps header names to background
 * and foreground colour values, where 0 means no colour.
 */
using System.Collections.Generic;
using System.Text;
using NetTopologySuite.Geometries;

namespace ElbeRel.Reports
{
    // ---- Column references (with optional alias after "as") ------------------
    public sealed class ReportColumnRef
    {
        public string Column;
        public string Alias;                  // null/empty -> use the column name
        /// <summary>
        /// Falls back to Column when Alias is null or empty, so "Layer as L" gives L and plain
        /// "Layer" gives Layer.
        /// </summary>
        public string Effective => string.IsNullOrEmpty(Alias) ? Column : Alias;
    }

    public sealed class EntityReportSpec
    {
        // Entity types
        public bool Blocks = true, Texts = true, Lines = true, Polylines = true;
        public bool PolylinesClosed = true, PolylinesOpen = true;
        public bool Arcs = true, Circles = true, AllOther = true;
        public bool Hatches = true, Solids = true, Points = true;

        // Include / exclude lists
        public List<string> LayerFilters = new List<string>();
        public List<string> BlockFilters = new List<string>();

        // Columns
        public bool IncludeId = true, IncludeLayer = true, IncludeObjectName = true, IncludeCommon = false,
                    IncludeXData = true, IncludeBlockAttributes = true, IncludeBlockDynamics = true,
                    IncludeTextContent = true, IncludeInsertionPoint = false,
                    AddNumberColumn = false;
        public string NumberFormat = "0.000000";
        public bool ModelSpace = true, PaperSpace = true;

        // Grouping / sorting / summation
        public List<ReportColumnRef> GroupRefs = new List<ReportColumnRef>();   // group/sort by columns
        public List<ReportColumnRef> SumColumns = new List<ReportColumnRef>();  // numeric columns to sum per group

        // Keep / Delete
        public bool KeepOtherwiseDelete = true;
        public List<ReportColumnRef> KeepDeleteColumns = new List<ReportColumnRef>();

        /// <summary>Parse a comma-separated column list where each item may be "column as alias".</summary>
        public static List<ReportColumnRef> ParseColumnList(string text)
        {
            var refs = new List<ReportColumnRef>();
            // Null or blank input yields an empty list, never null.
            if (string.IsNullOrWhiteSpace(text)) return refs;
            foreach (string raw in SplitOutsideQuotes(text, ','))
            {
                string s = raw.Trim();
                // Skips empty items from doubled or trailing commas.
                if (s.Length == 0) continue;
                string col, alias = null;
                int asIdx = IndexOfAsOutsideQuotes(s);
                // asIdx points at the whitespace before "as", so +4 skips that char, "as" and the
                // next whitespace. Example: "Area CAD" as Area gives asIdx 10, column Area CAD,
                // alias Area; the space inside the quotes is ignored.
                if (asIdx >= 0) { col = Unquote(s.Substring(0, asIdx)); alias = Unquote(s.Substring(asIdx + 4)); }
                else col = Unquote(s);
                // Items whose column is empty after unquoting are dropped; an empty alias is kept
                // but Effective then uses the column.
                if (col.Length > 0) refs.Add(new ReportColumnRef { Column = col, Alias = alias });
            }
            return refs;
        }

        /// <summary>
        /// Quote characters stay in each piece for Unquote to strip; an unmatched quote makes the
        /// rest of the text one piece.
        /// </summary>
        static IEnumerable<string> SplitOutsideQuotes(string s, char sep)
        {
            var list = new List<string>();
            var sb = new StringBuilder();
            bool inQ = false;
            foreach (char c in s)
            {
                if (c == '"') { inQ = !inQ; sb.Append(c); continue; }
                if (c == sep && !inQ) { list.Add(sb.ToString()); sb.Clear(); continue; }
                sb.Append(c);
            }
            // The last piece is always added, so "a," yields "a" and an empty string.
            list.Add(sb.ToString());
            return list;
        }

        static int IndexOfAsOutsideQuotes(string s)
        {
            bool inQ = false;
            // The bound keeps a four-char window in range; "as" needs whitespace on both sides,
            // and only the first match counts, so a as b as c gives alias b as c.
            for (int i = 0; i + 3 < s.Length; i++)
            {
                if (s[i] == '"') { inQ = !inQ; continue; }
                if (inQ) continue;
                if (char.IsWhiteSpace(s[i]) && (s[i + 1] == 'a' || s[i + 1] == 'A')
                    && (s[i + 2] == 's' || s[i + 2] == 'S') && char.IsWhiteSpace(s[i + 3])) return i;
            }
            return -1;
        }

        static string Unquote(string s)
        {
            s = s.Trim();
            // Strips only one pair, and only when both ends are quotes; inner quotes remain.
            if (s.Length >= 2 && s[0] == '"' && s[s.Length - 1] == '"') s = s.Substring(1, s.Length - 2);
            return s.Trim();
        }
    }

    // Header colours (ElbeRel-like scheme). 0 = no colour (default).
    public static class EntityReportColors
    {
        const long ElberelBlue = 0xEB3D5A;
        const long PapayaWhip = 0xD5EFFF;
        const long White = 0xFFFFFF;
        const long LightGray = 0xD3D3D3;
        const long Green = 0x008000;
        const long DeepPink = 0x9314FF;

        /// <summary>
        /// Names match exactly and case-sensitively; any column starting with "att " or "dyn " also
        /// gets LightGray.
        /// </summary>
        public static long Back(string column)
        {
            switch (column)
            {
                case "ObjectName": case "ObjectID": case "CAD Space": return ElberelBlue;
                case "Layer": return PapayaWhip;
                case "PolylineClosed": case "Area CAD": case "Length": case "ConstantWidth":
                case "OpenPolylineStart": case "OpenPolylineEnd": case "TextContent":
                case "BlockName": case "InsertionX": case "InsertionY": return LightGray;
                case "OpenPolylineStartLatLon": case "OpenPolylineEndLatLon": case "InsertionPointLatLon": return Green;
            }
            // The null check matters because a null column matches no case above.
            if (column != null && (column.StartsWith("att ") || column.StartsWith("dyn "))) return LightGray;
            return 0;
        }
        /// <summary>
        /// Only these six names get White text; every other name gets 0.
        /// </summary>
        public static long Fore(string column)
        {
            switch (column)
            {
                case "ObjectName": case "ObjectID": case "CAD Space":
                case "OpenPolylineStartLatLon": case "OpenPolylineEndLatLon": case "InsertionPointLatLon":
                    return White;
            }
            return 0;
        }
    }
}
