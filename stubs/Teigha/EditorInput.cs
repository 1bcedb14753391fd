// Stand-in for the ARES (Teigha) .NET API: Teigha.EditorInput. Prompts are answered from the input lines the
// host hands in through Editor.Input: a point "x,y[,z]", a number, a keyword, an entity by handle or "last",
// a selection ("all" or handles), an empty line for Enter, "ESC" to cancel.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Teigha.ApplicationServices;
using Teigha.DatabaseServices;
using Teigha.Geometry;

namespace Teigha.EditorInput
{
    /// <summary>
    /// Answers each prompt by taking one line from the static Input hook and parsing it. ESC or the
    /// end of input cancels, and an empty line counts as Enter. In point, number and keyword
    /// prompts, a whole or unique-prefix keyword match wins over the value. A wrong answer in those
    /// prompts and in entity prompts prints a message and asks again. Points are "x,y[,z]", where
    /// "@" adds the base point; entities are model-space handles in hexadecimal or "last"; a
    /// selection is "all" or a list of handles, filtered by type name, layer or colour. Messages go
    /// to the static Output writer, and every editor shares one static current view.
    /// </summary>
    public enum PromptStatus { OK, Cancel, None, Error, Keyword }

    public class PromptResult
    {
        internal PromptResult(PromptStatus s, string text = "") { Status = s; StringResult = text; }
        public PromptStatus Status { get; }
        public string StringResult { get; }
    }

    public sealed class PromptPointResult : PromptResult
    {
        internal PromptPointResult(PromptStatus s, Point3d p = default, string text = "") : base(s, text) { Value = p; }
        public Point3d Value { get; }
    }

    public sealed class PromptEntityResult : PromptResult
    {
        internal PromptEntityResult(PromptStatus s, ObjectId id = default) : base(s) { ObjectId = id; }
        public ObjectId ObjectId { get; }
        /// <summary>
        /// Gives the start point of a curve, or the origin for any other entity, not the point that
        /// was actually picked as the library reports it.
        /// </summary>
        public Point3d PickedPoint => (ObjectId.Object as Curve)?.StartPoint ?? Point3d.Origin;
    }

    public sealed class PromptDoubleResult : PromptResult
    {
        internal PromptDoubleResult(PromptStatus s, double v = 0, string text = "") : base(s, text) { Value = v; }
        public double Value { get; }
    }

    public sealed class PromptIntegerResult : PromptResult
    {
        internal PromptIntegerResult(PromptStatus s, int v = 0, string text = "") : base(s, text) { Value = v; }
        public int Value { get; }
    }

    public sealed class PromptSelectionResult : PromptResult
    {
        internal PromptSelectionResult(PromptStatus s, SelectionSet set = null) : base(s) { Value = set; }
        public SelectionSet Value { get; }
    }

    public sealed class SelectionSet
    {
        private readonly ObjectId[] _ids;
        internal SelectionSet(ObjectId[] ids) { _ids = ids; }
        public int Count => _ids.Length;
        public ObjectId[] GetObjectIds() => (ObjectId[])_ids.Clone();
    }

    public sealed class KeywordCollection : List<string>
    {
        public string Default { get; set; }
        public new void Add(string globalName) => base.Add(globalName);
        /// <summary>
        /// The local and display names are dropped; only the global name is kept and matched.
        /// </summary>
        public void Add(string globalName, string localName, string displayName) => base.Add(globalName);
    }

    public abstract class PromptOptions
    {
        protected PromptOptions(string message) { Message = message; }
        public string Message { get; set; }
        public bool AllowNone { get; set; }
        public KeywordCollection Keywords { get; } = new KeywordCollection();
        public bool AppendKeywordsToMessage { get; set; } = true;
    }

    public sealed class PromptPointOptions : PromptOptions
    {
        public PromptPointOptions(string message) : base(message) { }
        public Point3d BasePoint { get; set; }
        public bool UseBasePoint { get; set; }
        public bool UseDashedLine { get; set; }
    }

    public sealed class PromptCornerOptions : PromptOptions
    {
        public PromptCornerOptions(string message, Point3d basePoint) : base(message) { BasePoint = basePoint; }
        public Point3d BasePoint { get; set; }
    }

    public sealed class PromptEntityOptions : PromptOptions
    {
        internal readonly List<Type> Allowed = new List<Type>();
        internal string Reject = "Invalid object.";
        public PromptEntityOptions(string message) : base(message) { }
        public void SetRejectMessage(string message) => Reject = message;
        /// <summary>
        /// exactMatch is ignored, so a subclass of an allowed type is always accepted, even where
        /// the library would reject it with exactMatch true.
        /// </summary>
        public void AddAllowedClass(Type type, bool exactMatch) => Allowed.Add(type);
    }

    public sealed class PromptSelectionOptions
    {
        public string MessageForAdding { get; set; } = "Select objects:";
        /// <summary>
        /// Neither MessageForRemoval nor SingleOnly is read by GetSelection, which always takes one
        /// line of handles, unlike the library, where SingleOnly ends selection after one pick.
        /// </summary>
        public string MessageForRemoval { get; set; }
        public bool SingleOnly { get; set; }
    }

    public sealed class SelectionFilter
    {
        public SelectionFilter(TypedValue[] values) { Values = values; }
        internal TypedValue[] Values { get; }
    }

    public sealed class PromptDoubleOptions : PromptOptions
    {
        public PromptDoubleOptions(string message) : base(message) { }
        public double DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
    }

    public sealed class PromptIntegerOptions : PromptOptions
    {
        public PromptIntegerOptions(string message) : base(message) { }
        public int DefaultValue { get; set; }
        public bool UseDefaultValue { get; set; }
        public bool AllowNegative { get; set; } = true;
        public bool AllowZero { get; set; } = true;
    }

    public sealed class PromptKeywordOptions : PromptOptions
    {
        public PromptKeywordOptions(string message) : base(message) { }
    }

    public sealed class PromptStringOptions : PromptOptions
    {
        public PromptStringOptions(string message) : base(message) { }
        /// <summary>
        /// AllowSpaces is never read: GetString keeps the whole trimmed line, spaces included,
        /// while the library ends the answer at a space when it is false.
        /// </summary>
        public bool AllowSpaces { get; set; } = true;
        public string DefaultValue { get; set; } = "";
        public bool UseDefaultValue { get; set; }
    }

    /// <summary>The command line of one document: messages out, prompt answers in.</summary>
    public sealed class Editor
    {
        private readonly Document _doc;
        internal Editor(Document doc) { _doc = doc; }

        /// <summary>Stand-in hook: where messages go (the host's transcript).</summary>
        public static TextWriter Output { get; set; } = Console.Out;

        /// <summary>Stand-in hook: returns the next input line for a prompt, or null when the input has ended.</summary>
        public static Func<string, string> Input { get; set; } = prompt => null;

        /// <summary>Stand-in: the fixed current view.</summary>
        public static ViewTableRecord CurrentView = new ViewTableRecord { CenterPoint = new Point2d(0, 0), Width = 1000, Height = 600 };

        public void WriteMessage(string message) => Output.Write(message);
        public void WriteMessage(string format, params object[] args) => Output.Write(string.Format(format, args));
        /// <summary>
        /// Both do nothing here, while the library redraws the screen and regenerates the drawing.
        /// </summary>
        public void UpdateScreen() { }
        public void Regen() { }

        public ViewTableRecord GetCurrentView() =>
            new ViewTableRecord { CenterPoint = CurrentView.CenterPoint, Width = CurrentView.Width, Height = CurrentView.Height };

        public void SetCurrentView(ViewTableRecord v) =>
            CurrentView = new ViewTableRecord { CenterPoint = v.CenterPoint, Width = v.Width, Height = v.Height };

        /// <summary>Asks for one line; null = Cancel (ESC or end of input), "" = Enter. A keyword match sets kw.</summary>
        private string Ask(string message, KeywordCollection keywords, bool append, out string keyword)
        {
            keyword = null;
            string prompt = (message ?? "").TrimStart('\n');
            if (append && keywords.Count > 0 && !prompt.Contains("["))
            {
                var kw = " [" + string.Join("/", keywords) + "]";
                prompt = prompt.TrimEnd().EndsWith(":") ? prompt.TrimEnd().TrimEnd(':') + kw + ":" : prompt + kw;
            }
            string line = Input(prompt);
            if (line == null || line.Trim().Equals("ESC", StringComparison.OrdinalIgnoreCase)) return null;
            line = line.Trim();
            if (line.Length > 0)
            {
                var hits = keywords.Where(k => k.Equals(line, StringComparison.OrdinalIgnoreCase)).ToList();
                if (hits.Count == 0) hits = keywords.Where(k => k.StartsWith(line, StringComparison.OrdinalIgnoreCase)).ToList();
                if (hits.Count == 1) keyword = hits[0];
            }
            return line;
        }

        private void Invalid(string what) => WriteMessage("\n" + what + "\n");

        public PromptPointResult GetPoint(string message) => GetPoint(new PromptPointOptions(message));

        public PromptPointResult GetPoint(PromptPointOptions o)
        {
            while (true)
            {
                var line = Ask(o.Message, o.Keywords, o.AppendKeywordsToMessage, out var kw);
                if (line == null) return new PromptPointResult(PromptStatus.Cancel);
                if (kw != null) return new PromptPointResult(PromptStatus.Keyword, default, kw);
                if (line.Length == 0)
                {
                    if (o.AllowNone) return new PromptPointResult(PromptStatus.None);
                    Invalid("Point or option keyword required."); continue;
                }
                bool rel = line.StartsWith("@");
                if (TryPoint(rel ? line.Substring(1) : line, out var p))
                    return new PromptPointResult(PromptStatus.OK, rel ? o.BasePoint + (p - Point3d.Origin) : p);
                Invalid("Invalid point.");
            }
        }

        public PromptPointResult GetCorner(PromptCornerOptions o)
        {
            var po = new PromptPointOptions(o.Message) { AllowNone = o.AllowNone, BasePoint = o.BasePoint, UseBasePoint = true };
            foreach (var k in o.Keywords) po.Keywords.Add(k);
            return GetPoint(po);
        }

        public PromptEntityResult GetEntity(string message) => GetEntity(new PromptEntityOptions(message));

        public PromptEntityResult GetEntity(PromptEntityOptions o)
        {
            while (true)
            {
                var line = Ask(o.Message, o.Keywords, o.AppendKeywordsToMessage, out var kw);
                if (line == null) return new PromptEntityResult(PromptStatus.Cancel);
                if (line.Length == 0)
                {
                    if (o.AllowNone) return new PromptEntityResult(PromptStatus.None);
                    Invalid("Select an object (handle or last)."); continue;
                }
                var id = FindEntity(line);
                if (id.IsNull) { Invalid("No object with handle " + line + "."); continue; }
                if (o.Allowed.Count > 0 && !o.Allowed.Any(t => t.IsInstanceOfType(id.Object))) { Invalid(o.Reject); continue; }
                return new PromptEntityResult(PromptStatus.OK, id);
            }
        }

        public PromptSelectionResult GetSelection() => GetSelection(new PromptSelectionOptions(), null);
        public PromptSelectionResult GetSelection(SelectionFilter filter) => GetSelection(new PromptSelectionOptions(), filter);
        public PromptSelectionResult GetSelection(PromptSelectionOptions o) => GetSelection(o, null);

        public PromptSelectionResult GetSelection(PromptSelectionOptions o, SelectionFilter filter)
        {
            var line = Ask(o.MessageForAdding, new KeywordCollection(), false, out _);
            if (line == null) return new PromptSelectionResult(PromptStatus.Cancel);
            var ids = new List<ObjectId>();
            if (line.Equals("all", StringComparison.OrdinalIgnoreCase)) ids.AddRange(ModelSpace());
            else foreach (var tok in line.Split(new[] { ' ', ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    var id = FindEntity(tok);
                    if (id.IsNull) Invalid("No object with handle " + tok + "."); else if (!ids.Contains(id)) ids.Add(id);
                }
            ids = ids.Where(i => Matches(i.Object as Entity, filter)).ToList();
            WriteMessage("\n" + ids.Count + " found\n");
            return ids.Count == 0 ? new PromptSelectionResult(PromptStatus.Error)
                                  : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids.ToArray()));
        }

        public PromptSelectionResult SelectAll(SelectionFilter filter)
        {
            var ids = ModelSpace().Where(i => Matches(i.Object as Entity, filter)).ToArray();
            return ids.Length == 0 ? new PromptSelectionResult(PromptStatus.Error) : new PromptSelectionResult(PromptStatus.OK, new SelectionSet(ids));
        }

        public PromptDoubleResult GetDouble(string message) => GetDouble(new PromptDoubleOptions(message));

        public PromptDoubleResult GetDouble(PromptDoubleOptions o)
        {
            while (true)
            {
                var msg = o.Message + (o.UseDefaultValue ? " <" + o.DefaultValue.ToString(CultureInfo.InvariantCulture) + ">" : "");
                var line = Ask(msg, o.Keywords, o.AppendKeywordsToMessage, out var kw);
                if (line == null) return new PromptDoubleResult(PromptStatus.Cancel);
                if (kw != null) return new PromptDoubleResult(PromptStatus.Keyword, 0, kw);
                if (line.Length == 0)
                {
                    if (o.UseDefaultValue) return new PromptDoubleResult(PromptStatus.OK, o.DefaultValue);
                    if (o.AllowNone) return new PromptDoubleResult(PromptStatus.None);
                    Invalid("Requires a number."); continue;
                }
                if (!double.TryParse(line, NumberStyles.Float, CultureInfo.InvariantCulture, out var v)) { Invalid("Requires a number."); continue; }
                if (v < 0 && !o.AllowNegative) { Invalid("Value must be positive."); continue; }
                if (v == 0 && !o.AllowZero) { Invalid("Value must not be zero."); continue; }
                return new PromptDoubleResult(PromptStatus.OK, v);
            }
        }

        public PromptIntegerResult GetInteger(PromptIntegerOptions o)
        {
            // Reads a number and rounds it to even, so "2.5" gives 2 rather than being rejected as
            // a non-integer, as the library does.
            var d = GetDouble(new PromptDoubleOptions(o.Message)
            { AllowNone = o.AllowNone, UseDefaultValue = o.UseDefaultValue, DefaultValue = o.DefaultValue, AllowNegative = o.AllowNegative, AllowZero = o.AllowZero });
            return new PromptIntegerResult(d.Status, (int)Math.Round(d.Value), d.StringResult);
        }

        public PromptResult GetKeywords(string message, params string[] keywords)
        {
            var o = new PromptKeywordOptions(message);
            foreach (var k in keywords) o.Keywords.Add(k);
            return GetKeywords(o);
        }

        public PromptResult GetKeywords(PromptKeywordOptions o)
        {
            while (true)
            {
                var msg = o.Message + (o.Keywords.Default != null ? " <" + o.Keywords.Default + ">" : "");
                var line = Ask(msg, o.Keywords, o.AppendKeywordsToMessage, out var kw);
                if (line == null) return new PromptResult(PromptStatus.Cancel);
                if (kw != null) return new PromptResult(PromptStatus.OK, kw);
                if (line.Length == 0)
                {
                    if (o.Keywords.Default != null) return new PromptResult(PromptStatus.OK, o.Keywords.Default);
                    if (o.AllowNone) return new PromptResult(PromptStatus.None);
                }
                Invalid("Invalid option keyword.");
            }
        }

        public PromptResult GetString(string message) => GetString(new PromptStringOptions(message));

        public PromptResult GetString(PromptStringOptions o)
        {
            var line = Ask(o.Message, new KeywordCollection(), false, out _);
            if (line == null) return new PromptResult(PromptStatus.Cancel);
            if (line.Length == 0 && o.UseDefaultValue) line = o.DefaultValue;
            return new PromptResult(PromptStatus.OK, line);
        }

        /// <summary>"x,y[,z]" with an invariant decimal point.</summary>
        public static bool TryPoint(string s, out Point3d p)
        {
            p = default;
            var parts = s.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;
            var v = new double[3];
            for (int i = 0; i < parts.Length; i++)
                if (!double.TryParse(parts[i].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v[i])) return false;
            p = new Point3d(v[0], v[1], v[2]);
            return true;
        }

        private IEnumerable<ObjectId> ModelSpace()
        {
            var db = _doc.Database;
            var ms = (BlockTableRecord)((BlockTable)db.BlockTableId.Object)[BlockTableRecord.ModelSpace].Object;
            return ms.ToList();
        }

        /// <summary>An entity of model space by hexadecimal handle, or "last" (the newest).</summary>
        private ObjectId FindEntity(string text)
        {
            var ms = ModelSpace().ToList();
            if (text.Equals("last", StringComparison.OrdinalIgnoreCase)) return ms.LastOrDefault();
            if (!long.TryParse(text, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var h)) return ObjectId.Null;
            return ms.FirstOrDefault(i => i.Handle.Value == h);
        }

        /// <summary>The filter the code uses: (DxfCode.Start, "A,B,C"); other codes: layer name and colour.</summary>
        private static bool Matches(Entity e, SelectionFilter f)
        {
            if (e == null) return false;
            if (f == null) return true;
            foreach (var tv in f.Values)
            {
                var want = Convert.ToString(tv.Value, CultureInfo.InvariantCulture).Split(',').Select(x => x.Trim());
                // Only codes 0, 8 and 62 are compared, as exact comma-separated names without
                // wildcards; any other code lets every entity through, while the library filters
                // on all codes and supports wildcards.
                string have = tv.TypeCode == (short)DxfCode.Start ? e.DxfName
                            : tv.TypeCode == (short)DxfCode.LayerName ? e.Layer
                            : tv.TypeCode == (short)DxfCode.Color ? e.ColorIndex.ToString(CultureInfo.InvariantCulture) : null;
                if (have != null && !want.Any(w => string.Equals(w, have, StringComparison.OrdinalIgnoreCase))) return false;
            }
            return true;
        }
    }
}
