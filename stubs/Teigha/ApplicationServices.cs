// Stand-in for the ARES (Teigha) .NET API: Teigha.ApplicationServices (documents, system variables, dialogs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using Teigha.DatabaseServices;
using Teigha.EditorInput;

namespace Teigha.ApplicationServices
{
    /// <summary>An open drawing: its database and command line.</summary>
    public sealed class Document
    {
        internal Document(string name) { Name = name; Database = new Database(); Editor = new Editor(this); }
        public string Name { get; }
        public Database Database { get; }
        public Editor Editor { get; }
        public DocumentLock LockDocument() => new DocumentLock();

        /// <summary>Stand-in hook: the host runs the queued string as typed input after the current command.</summary>
        public static Action<string> Executor { get; set; }

        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            if (Executor != null) Executor(command);
            else Editor.WriteMessage("\n[queued] " + command + "\n");
        }
    }

    public sealed class DocumentLock : IDisposable { public void Dispose() { } }

    public sealed class DocumentCollection : IEnumerable<Document>
    {
        private readonly List<Document> _docs = new List<Document>();
        public Document MdiActiveDocument { get; set; }
        public int Count => _docs.Count;

        /// <summary>Opens a new, empty drawing and makes it the active one.</summary>
        public Document Add(string templateFileName)
        {
            var d = new Document("Drawing" + (_docs.Count + 1) + ".dwg");
            _docs.Add(d);
            MdiActiveDocument = d;
            return d;
        }

        public IEnumerator<Document> GetEnumerator() => _docs.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>The application: its documents, system variables and dialog display.</summary>
    public static class Application
    {
        private static Dictionary<string, object> _vars;

        static Application() { Reset(); }

        public static DocumentCollection DocumentManager { get; private set; }

        /// <summary>Stand-in: one new empty drawing and the default system variables (a fresh session).</summary>
        public static void Reset()
        {
            DocumentManager = new DocumentCollection();
            DocumentManager.Add("");
            _vars = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase)
            {
                ["USERS1"] = "", ["USERS2"] = "", ["USERS3"] = "", ["USERS4"] = "", ["USERS5"] = "",
                ["INSUNITS"] = 6, ["INSUNITSDEFSOURCE"] = 6, ["INSUNITSDEFTARGET"] = 6,
                ["PROXYNOTICE"] = 1, ["PROXYSHOW"] = 1,
                ["LOGINNAME"] = Environment.UserName, ["ACADVER"] = "25.0", ["TRUSTEDPATHS"] = "",
                ["DWGNAME"] = "Drawing1.dwg", ["OSMODE"] = 0, ["PICKFIRST"] = 1,
            };
        }

        /// <summary>The names of every system variable (stand-in, for the host).</summary>
        public static IEnumerable<string> SystemVariableNames => _vars.Keys.Concat(new[] { "CLAYER" }).OrderBy(n => n);

        public static object GetSystemVariable(string name)
        {
            if (string.Equals(name, "CLAYER", StringComparison.OrdinalIgnoreCase))
                return (DocumentManager.MdiActiveDocument?.Database.Clayer.Object as LayerTableRecord)?.Name;
            if (_vars.TryGetValue(name, out var v)) return v;
            throw new ArgumentException("eInvalidInput: unknown system variable " + name);
        }

        /// <summary>Sets a known variable; a number is kept as a number when the variable holds one.</summary>
        public static void SetSystemVariable(string name, object value)
        {
            if (string.Equals(name, "CLAYER", StringComparison.OrdinalIgnoreCase))
            {
                var db = DocumentManager.MdiActiveDocument.Database;
                var lt = (LayerTable)db.LayerTableId.Object;
                if (!lt.Has(Convert.ToString(value))) throw new ArgumentException("eInvalidInput: no layer " + value);
                db.Clayer = lt[Convert.ToString(value)];
                return;
            }
            if (!_vars.TryGetValue(name, out var old)) throw new ArgumentException("eInvalidInput: unknown system variable " + name);
            if (old is int && !(value is int))
                value = Convert.ToInt32(value, CultureInfo.InvariantCulture);
            _vars[name] = value;
        }

        public static void UpdateScreen() { }

        /// <summary>The application's options; the stand-in keeps Files.SupportPath (a ';'-separated folder list).</summary>
        public static object Preferences { get; } = new PreferencesStandIn();

        public static DialogResult ShowModalDialog(Form form) => form.ShowDialog();
        public static DialogResult ShowModalDialog(IWin32Window owner, Form form) => form.ShowDialog(owner);
        public static void ShowModelessDialog(Form form) => form.Show();
        public static void ShowModelessDialog(IWin32Window owner, Form form, bool persistSizeAndPosition)
        {
            if (owner != null) form.Show(owner); else form.Show();
        }
    }
}

namespace Teigha.ApplicationServices.Core
{
    /// <summary>The same application services under the Core namespace.</summary>
    public static class Application
    {
        public static DocumentCollection DocumentManager => Teigha.ApplicationServices.Application.DocumentManager;
        public static object GetSystemVariable(string name) => Teigha.ApplicationServices.Application.GetSystemVariable(name);
        public static void SetSystemVariable(string name, object value) => Teigha.ApplicationServices.Application.SetSystemVariable(name, value);
        public static void UpdateScreen() { }
    }
}
