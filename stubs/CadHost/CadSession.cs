// Stand-in CAD host (not the real CAD): one session of the command line over the Teigha stand-in (ARES), or over the
// Autodesk stand-in (AutoCAD mode) when the first plug-in is an AutoCAD one.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Teigha.EditorInput;
using Teigha.GraphicsInterface;
using Teigha.Runtime;
using Acad = Autodesk.AutoCAD.Runtime;
using CadApp = Teigha.ApplicationServices.Application;
using Document = Teigha.ApplicationServices.Document;

namespace CadHost
{
    /// <summary>
    /// The CAD's part: loads plug-ins, registers their [CommandMethod]s, and on one WinForms UI thread runs the input
    /// lines as commands; while a command prompts, the following lines answer it; "@" lines drive the open dialog.
    /// </summary>
    public sealed class CadSession
    {
        private readonly TextWriter _out;
        private readonly bool _echo;
        private readonly object _lock = new object();
        private readonly LinkedList<string> _lines = new LinkedList<string>();
        private readonly Queue<string> _args = new Queue<string>();
        private readonly Queue<string> _exec = new Queue<string>();
        private readonly Dictionary<string, Action> _commands = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
        private readonly List<Assembly> _plugins = new List<Assembly>();
        private readonly List<string> _dirs = new List<string>();
        private readonly List<Form> _seen = new List<Form>();
        private readonly List<object> _apps = new List<object>();
        private readonly Queue<Action> _inits = new Queue<Action>();
        private bool? _acad;                // fixed by the first plug-in that declares commands: AutoCAD or ARES, never both
        private bool _ended, _waiting, _quit, _promptShown;
        private int _busy;
        private DateTime _dialogWait = DateTime.MaxValue;
        private ApplicationContext _context;

        public CadSession(TextWriter output, bool echoInput)
        {
            _out = output;
            _echo = echoInput;
            CadApp.Reset();
            TransientManager.CurrentTransientManager.Transients.Clear();
            Editor.Output = output;
            Autodesk.AutoCAD.EditorInput.Editor.Output = output;
            Editor.Input = Prompt;
            Document.Executor = s => _exec.Enqueue(s);
            AppDomain.CurrentDomain.AssemblyResolve += Resolve;
            BuiltIns.Register(_commands, this);
        }

        /// <summary>Names of every registered command (built-in and plug-in).</summary>
        public IEnumerable<string> Commands => _commands.Keys;

        internal TextWriter Out => _out;
        internal void Quit() => _quit = true;
        internal string Ask(string prompt) => Prompt(prompt);

        public void Load(string path)
        {
            _dirs.Add(Path.GetDirectoryName(path));
            Load(Assembly.LoadFrom(path));
        }

        /// <summary>Registers the assembly's commands and wires the ElbeRel dialog hook so scripts can answer dialogs; its
        /// extension applications start in the message loop, before the first command. The first plug-in with commands
        /// or an extension application of the ARES (Teigha) or AutoCAD (Autodesk) API fixes the host's kind; each kind has
        /// its own command table, and only that kind's commands and extension applications are taken.</summary>
        public void Load(Assembly asm)
        {
            _plugins.Add(asm);
            foreach (var r in asm.GetReferencedAssemblies()) { try { Assembly.Load(r); } catch { } }
            if (_acad == null)
            {
                bool ares = Declares(asm, typeof(CommandMethodAttribute), typeof(IExtensionApplication));
                bool acad = Declares(asm, typeof(Acad.CommandMethodAttribute), typeof(Acad.IExtensionApplication));
                if (ares || acad) _acad = !ares;
                if (_acad == true) BuiltIns.RegisterAcad(_commands, this);
            }
            bool isAcad = _acad == true;
            Type attribute = isAcad ? typeof(Acad.CommandMethodAttribute) : typeof(CommandMethodAttribute);
            Type extension = isAcad ? typeof(Acad.IExtensionApplication) : typeof(IExtensionApplication);
            foreach (var t in Types(asm))
                foreach (var m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
                    foreach (var a in m.GetCustomAttributes(attribute, false))
                    {
                        var method = m;
                        string name = isAcad ? ((Acad.CommandMethodAttribute)a).GlobalName : ((CommandMethodAttribute)a).GlobalName;
                        // AutoCAD keeps one instance of a command method's class for each document
                        // and reuses it; here every run of an instance command creates a new
                        // object, so instance fields set by one run are gone at the next.
                        _commands[name] = () => method.Invoke(method.IsStatic ? null : Activator.CreateInstance(method.DeclaringType), null);
                    }
            var dialog = AppDomain.CurrentDomain.GetAssemblies()
                .Select(x => x.GetType("ElbeRel.Core.Styles.ElbeRelDialog", false)).FirstOrDefault(x => x != null);
            dialog?.GetField("ModalShower")?.SetValue(null, new Func<Form, bool>(f => { CadApp.ShowModalDialog(f); return true; }));
            foreach (var t in Types(asm).Where(t => extension.IsAssignableFrom(t) && !t.IsAbstract && t.GetConstructor(Type.EmptyTypes) != null))
                _inits.Enqueue(() =>
                {
                    try
                    {
                        var app = Activator.CreateInstance(t);
                        extension.GetMethod("Initialize").Invoke(app, null);
                        _apps.Add(app);
                    }
                    catch (System.Exception e) { _out.WriteLine("; error in " + t.Name + ".Initialize: " + (e.InnerException ?? e).Message); }
                });
        }

        private static bool Declares(Assembly asm, Type attribute, Type extension) =>
            Types(asm).Any(t => extension.IsAssignableFrom(t) && !t.IsInterface
                                || t.GetMethods().Any(m => m.IsDefined(attribute, false)));

        private static IEnumerable<Type> Types(Assembly a)
        {
            try { return a.GetTypes(); }
            catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }

        private Assembly Resolve(object sender, ResolveEventArgs e)
        {
            var name = new AssemblyName(e.Name).Name;
            var loaded = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == name);
            if (loaded != null) return loaded;
            foreach (var d in _dirs)
            {
                var p = Path.Combine(d, name + ".dll");
                if (File.Exists(p)) return Assembly.LoadFrom(p);
            }
            return null;
        }

        public void Feed(string line) { lock (_lock) _lines.AddLast(line ?? ""); }
        public void EndInput() { lock (_lock) _ended = true; }

        private bool TryTake(out string line, bool peekOnly = false)
        {
            lock (_lock)
            {
                line = _lines.First?.Value;
                if (line == null) return false;
                if (!peekOnly) _lines.RemoveFirst();
                return true;
            }
        }

        private bool InputDone { get { lock (_lock) return _ended && _lines.Count == 0; } }

        /// <summary>Runs the UI message loop until QUIT or the end of the input.</summary>
        public void Run()
        {
            _context = new ApplicationContext();
            var timer = NewTimer();
            System.Windows.Forms.Application.Run(_context);
            timer.Dispose();
            foreach (var app in _apps) { try { app.GetType().GetMethod("Terminate").Invoke(app, null); } catch { } }
            _out.WriteLine();
            _out.Flush();
        }

        // Mono's WinForms runs message loops on one thread only: every scripted session shares this UI thread.
        private static readonly System.Collections.Concurrent.BlockingCollection<Action> UiWork = new System.Collections.Concurrent.BlockingCollection<Action>();
        private static Thread _uiThread;

        /// <summary>Runs the work on the one UI thread that every session and dialog shares (Mono's WinForms allows one).</summary>
        public static void OnUiThread(Action work, int timeoutMs = 60000)
        {
            lock (UiWork)
                if (_uiThread == null)
                {
                    _uiThread = new Thread(() => { foreach (var w in UiWork.GetConsumingEnumerable()) w(); }) { IsBackground = true };
                    _uiThread.SetApartmentState(ApartmentState.STA);
                    _uiThread.Start();
                }
            if (Thread.CurrentThread == _uiThread) { work(); return; }
            System.Exception error = null;
            var done = new ManualResetEventSlim();
            UiWork.Add(() =>
            {
                try { work(); }
                catch (System.Exception e) { error = e; }
                finally { done.Set(); }
            });
            if (!done.Wait(timeoutMs)) throw new TimeoutException("the UI thread did not finish the work");
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        /// <summary>Runs the lines through a new session on the shared UI thread and returns the transcript.</summary>
        public static string RunScript(IEnumerable<Assembly> plugins, IEnumerable<string> lines, int timeoutMs = 60000)
        {
            var sw = new StringWriter();
            try
            {
                OnUiThread(() =>
                {
                    var s = new CadSession(TextWriter.Synchronized(sw), true);
                    foreach (var p in plugins) s.Load(p);
                    foreach (var l in lines) s.Feed(l);
                    s.EndInput();
                    s.Run();
                }, timeoutMs);
            }
            catch (TimeoutException) { throw new TimeoutException("session did not end; transcript:\n" + sw); }
            catch (System.Exception e) when (!(e is TimeoutException)) { throw new InvalidOperationException("session failed; transcript:\n" + sw, e); }
            return sw.ToString();
        }

        // Each nesting level (a command, a modal dialog) gets its own timer, so input keeps flowing inside modal loops.
        private System.Windows.Forms.Timer NewTimer()
        {
            var t = new System.Windows.Forms.Timer { Interval = 15 };
            t.Tick += (s, e) => Tick();
            t.Start();
            return t;
        }

        private void Tick()
        {
            TrackForms();
            if (_waiting) return;
            if (_quit)
            {
                if (_busy == 0) { CloseAll(); _context?.ExitThread(); }
                else TopForm()?.Close();
                return;
            }
            if (_busy == 0 && _inits.Count > 0) { Nested(_inits.Dequeue()); return; }
            if (_busy == 0 && _exec.Count > 0) { RunExecString(_exec.Dequeue()); return; }
            if (!TryTake(out var line, true))
            {
                if (InputDone)
                {
                    if (_busy == 0) { CloseAll(); _context?.ExitThread(); }
                    else if (TopForm() is Form f) { _out.WriteLine("[end of input: closing \"" + f.Text + "\"]"); f.Close(); }
                }
                else if (_busy == 0 && !_promptShown && !_echo) { _out.Write("\nCommand: "); _out.Flush(); _promptShown = true; }
                return;
            }
            if (line.TrimStart().StartsWith("@"))
            {
                if (!DialogReady(_busy > 0)) return;
                TryTake(out line);
                if (_echo) _out.WriteLine(line);
                Nested(() => DriveDialog(line.Trim()));
                return;
            }
            if (_busy > 0) return;          // a modal dialog is open: only "@" lines reach it
            TryTake(out line);
            if (_echo && line.Trim().Length > 0) _out.WriteLine("Command: " + line);
            RunCommandLine(line);
            _promptShown = false;
        }

        private void Nested(Action body)
        {
            _busy++;
            var t = NewTimer();
            try { body(); }
            finally { t.Dispose(); _busy--; }
        }

        /// <summary>Runs "NAME arg arg ...": the arguments answer the first prompts, then the line's end is an Enter.</summary>
        public void RunCommandLine(string line)
        {
            var tokens = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (tokens.Length == 0 || tokens[0].Equals("ESC", StringComparison.OrdinalIgnoreCase)) return;
            string name = tokens[0].TrimStart('_', '.');
            if (!_commands.TryGetValue(name, out var cmd) && !(name.StartsWith("-") && _commands.TryGetValue(name.Substring(1), out cmd)))
            {
                _out.WriteLine("Unknown command \"" + name.ToUpperInvariant() + "\".");
                return;
            }
            _args.Clear();
            foreach (var a in tokens.Skip(1)) _args.Enqueue(a);
            if (tokens.Length > 1) _args.Enqueue("");
            Nested(() =>
            {
                try { cmd(); }
                catch (System.Exception e)
                {
                    var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                    _out.WriteLine("\n; error in " + name.ToUpperInvariant() + ": " + inner.GetType().Name + ": " + inner.Message);
                }
            });
            _args.Clear();
            _out.WriteLine();
            _out.Flush();
        }

        // SendStringToExecute: ESC/Ctrl-C prefixes cancel (nothing runs here), LISP is only logged.
        private void RunExecString(string s)
        {
            s = s.TrimStart('\x1B', '\x03').Replace('\r', ' ').Replace('\n', ' ').Trim();
            if (s.Length == 0) return;
            // The CAD evaluates a LISP string sent through SendStringToExecute; here it is only
            // printed. The queued "(if (menugroup ...) (command \"_menuunload\" ...))" and
            // "(command \"_menuload\" ...)" strings therefore load and unload no menus in this
            // session.
            if (s.StartsWith("(")) { _out.WriteLine("[lisp, not evaluated] " + s); return; }
            if (_echo) _out.WriteLine("Command: " + s);
            RunCommandLine(s);
        }

        /// <summary>The Editor's input: the command's own arguments first, then the next input lines.</summary>
        private string Prompt(string prompt)
        {
            _out.Write((prompt.Length > 0 ? prompt : "?") + " ");
            if (_args.Count > 0) { var a = _args.Dequeue(); _out.WriteLine(a); return a; }
            _waiting = true;
            try
            {
                while (true)
                {
                    if (TryTake(out var line, true) && (!line.TrimStart().StartsWith("@") || DialogReady(false)))
                    {
                        TryTake(out line);
                        if (line.TrimStart().StartsWith("@"))
                        {
                            if (_echo) _out.WriteLine(line);
                            DriveDialog(line.Trim());
                            _out.Write(prompt + " ");
                            continue;
                        }
                        if (_echo) _out.WriteLine(line);
                        return line;
                    }
                    if (InputDone || _quit) { _out.WriteLine("*Cancel*"); return null; }
                    _out.Flush();
                    System.Windows.Forms.Application.DoEvents();
                    Thread.Sleep(5);
                }
            }
            finally { _waiting = false; }
        }

        // ---- dialogs ------------------------------------------------------------------------------------

        private static List<Form> OpenForms() =>
            System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(f => !f.IsDisposed && f.Visible).ToList();

        private static Form TopForm() => OpenForms().LastOrDefault(f => f.Modal) ?? OpenForms().LastOrDefault();

        private void CloseAll() { foreach (var f in OpenForms()) f.Close(); }

        /// <summary>Prints each dialog when it opens (title, texts, read-only text boxes, buttons) and when it closes.</summary>
        private void TrackForms()
        {
            var open = OpenForms();
            foreach (var f in _seen.Where(f => !open.Contains(f)).ToList())
            {
                _seen.Remove(f);
                _out.WriteLine("[dialog closed] \"" + f.Text + "\"");
            }
            foreach (var f in open.Where(f => !_seen.Contains(f)))
            {
                _seen.Add(f);
                _out.WriteLine(Describe(f));
            }
            _out.Flush();
        }

        /// <summary>An "@" line waits, at most two seconds, while its modal dialog is not yet shown (its loop not yet
        /// running, a click would be lost) or while a running command's next dialog is still opening.</summary>
        private bool DialogReady(bool commandRunning)
        {
            var form = TopForm();
            // Mono raises Shown from the modal dialog's own loop.
            bool ready = form == null ? !commandRunning
                : !form.Modal || !(typeof(Form).GetField("shown_raised", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(form) is false);
            if (!ready && _dialogWait == DateTime.MaxValue) _dialogWait = DateTime.Now.AddSeconds(2);
            if (!ready && DateTime.Now < _dialogWait) return false;
            _dialogWait = DateTime.MaxValue;
            return true;
        }

        private static string Describe(Form f)
        {
            var sb = new StringBuilder();
            sb.Append("[dialog] \"").Append(f.Text).Append("\" (").Append(f.GetType().Name).Append(f.Modal ? ", modal" : ", modeless").Append(")");
            var all = Descendants(f).Where(c => c.Visible).ToList();
            // Mono's message box paints its text itself (no Label): read it from the box.
            if (f.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic)?.GetValue(f) is string text)
                sb.Append("\n  ").Append(text.Replace("\n", "\n  "));
            foreach (var l in all.OfType<Label>().Where(l => l.Text.Trim().Length > 0).Take(12))
                sb.Append("\n  ").Append(l.Text.Replace("\n", "\n  "));
            foreach (var t in all.OfType<TextBoxBase>().Where(t => t.ReadOnly && t.Multiline && t.Text.Trim().Length > 0))
                sb.Append("\n  ").Append(t.Text.Trim().Replace("\r", "").Replace("\n", "\n  "));
            var buttons = all.OfType<ButtonBase>().Where(b => !(b is CheckBox) && !(b is RadioButton)).Select(b => "[" + b.Text.Replace("&", "") + "]").ToList();
            if (buttons.Count > 0) sb.Append("\n  buttons: ").Append(string.Join(" ", buttons));
            return sb.ToString();
        }

        private static IEnumerable<Control> Descendants(Control c)
        {
            foreach (Control x in c.Controls)
            {
                yield return x;
                foreach (var y in Descendants(x)) yield return y;
            }
        }

        /// <summary>"@set control value" (a control by name or by the form's field name; a grid takes rows "a;b|c;d"),
        /// "@click control-or-text" (a tab's text selects its page), "@close", "@show" (prints it as it stands now) on the
        /// topmost open dialog.</summary>
        private void DriveDialog(string line)
        {
            TrackForms();
            var form = TopForm();
            if (form == null) { _out.WriteLine("No dialog is open."); return; }
            var parts = line.Substring(1).Trim().Split(new[] { ' ' }, 2);
            string verb = parts[0].ToLowerInvariant(), rest = parts.Length > 1 ? parts[1].Trim() : "";
            try
            {
                switch (verb)
                {
                    case "close": form.Close(); break;
                    case "show": _out.WriteLine(Describe(form)); break;
                    case "click": Click(form, rest); break;
                    case "set":
                        var kv = rest.Split(new[] { ' ' }, 2);
                        Set(form, kv[0], kv.Length > 1 ? kv[1] : ""); break;
                    default: _out.WriteLine("Unknown dialog action @" + verb + " (use @set, @click, @close, @show)."); break;
                }
            }
            catch (System.Exception e)
            {
                var inner = e is TargetInvocationException && e.InnerException != null ? e.InnerException : e;
                _out.WriteLine("; error in " + line + ": " + inner.GetType().Name + ": " + inner.Message);
            }
            TrackForms();
        }

        private static Control Find(Form form, string key, bool byText)
        {
            // "parent[index]": a control with neither name nor text, by its parent and its place there.
            var m = System.Text.RegularExpressions.Regex.Match(key, @"^(.+)\[(\d+)\]$");
            if (m.Success) return Find(form, m.Groups[1].Value, byText)?.Controls.Cast<Control>().ElementAtOrDefault(int.Parse(m.Groups[2].Value));
            var all = Descendants(form).ToList();
            return all.FirstOrDefault(c => string.Equals(c.Name, key, StringComparison.OrdinalIgnoreCase))
                ?? form.GetType().GetField(key, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.IgnoreCase)?.GetValue(form) as Control
                ?? (byText ? all.Where(c => c is ButtonBase).FirstOrDefault(c => string.Equals(c.Text.Replace("&", ""), key, StringComparison.OrdinalIgnoreCase)) : null)
                ?? (byText ? all.FirstOrDefault(c => string.Equals(c.Text.Replace("&", ""), key, StringComparison.OrdinalIgnoreCase)) : null)
                ?? Labelled(all, key);
        }

        /// <summary>An unnamed control by its label ("filename" = the box right of "File name:", as in a file dialog).</summary>
        private static Control Labelled(List<Control> all, string key)
        {
            Func<string, string> norm = s => new string(s.Where(char.IsLetterOrDigit).ToArray()).ToLowerInvariant();
            var label = all.OfType<Label>().FirstOrDefault(l => norm(l.Text) == norm(key));
            return label == null ? null : all.Where(c => !(c is Label) && c.Parent == label.Parent && c.Left > label.Left
                    && Math.Abs(c.Top + c.Height / 2 - label.Top - label.Height / 2) <= Math.Max(c.Height, label.Height) / 2)
                .OrderBy(c => c.Left).FirstOrDefault();
        }

        private void Click(Form form, string key)
        {
            var c = Find(form, key, true);
            switch (c)
            {
                case null: _out.WriteLine("No control \"" + key + "\" in \"" + form.Text + "\"."); break;
                case Button b: b.PerformClick(); break;
                case TabPage p: ((TabControl)p.Parent).SelectedTab = p; break;
                default: typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(c, new object[] { EventArgs.Empty }); break;
            }
        }

        private void Set(Form form, string key, string value)
        {
            var c = Find(form, key, false);
            bool on = new[] { "1", "true", "yes", "on", "x" }.Contains(value.Trim().ToLowerInvariant());
            switch (c)
            {
                case null: _out.WriteLine("No control \"" + key + "\" in \"" + form.Text + "\"."); break;
                case CheckBox k: k.Checked = on; break;
                case RadioButton r: r.Checked = on; break;
                case NumericUpDown n: n.Value = decimal.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                case TrackBar t: t.Value = int.Parse(value, System.Globalization.CultureInfo.InvariantCulture); break;
                case DataGridView g:            // rows separated by '|', cells by ';'
                    g.Rows.Clear();
                    foreach (var row in value.Split('|').Select(r => r.Trim()).Where(r => r.Length > 0))
                    {
                        var cells = row.Split(';').Select(x => x.Trim()).ToArray();
                        while (g.Columns.Count < cells.Length) g.Columns.Add("col" + g.Columns.Count, ((char)('A' + g.Columns.Count)).ToString());
                        g.Rows.Add(cells);
                    }
                    break;
                case ListView v:                // selects the item whose first column reads value
                    foreach (ListViewItem it in v.Items) it.Selected = string.Equals(it.Text, value, StringComparison.OrdinalIgnoreCase);
                    if (v.SelectedItems.Count == 0) _out.WriteLine("No item \"" + value + "\" in " + key + ".");
                    break;
                case ListControl l:
                    System.Collections.IList items = l is ComboBox cb ? (System.Collections.IList)cb.Items : ((ListBox)l).Items;
                    int i = items.Cast<object>().ToList().FindIndex(o => string.Equals(l.GetItemText(o), value, StringComparison.OrdinalIgnoreCase));
                    if (i >= 0) l.SelectedIndex = i;
                    else if (l is ComboBox box && box.DropDownStyle != ComboBoxStyle.DropDownList) box.Text = value;
                    else _out.WriteLine("No item \"" + value + "\" in " + key + ".");
                    break;
                default: c.Text = value; break;
            }
        }

        // ---- self-tests ---------------------------------------------------------------------------------

        /// <summary>Runs every public static Run(out bool) of the loaded plug-ins and their own references.</summary>
        public int RunSelfTests()
        {
            var asms = _plugins.Concat(_plugins.SelectMany(p => p.GetReferencedAssemblies())
                    .Select(n => AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == n.Name))
                    .Where(a => a != null && _dirs.Contains(Path.GetDirectoryName(a.Location))))
                .Distinct().ToList();
            int passed = 0, failed = 0;
            // The self-tests pin the code's own default settings: run them on an empty settings file, whatever the user's.
            var settings = AppDomain.CurrentDomain.GetAssemblies().Select(x => x.GetType("ElbeRel.Core.UserPreferences", false))
                .FirstOrDefault(x => x != null)?.GetField("OverridePath");
            object userConfig = settings?.GetValue(null);
            string selfTestConfig = Path.Combine(Path.GetTempPath(), "elberel-selftest-" + Guid.NewGuid().ToString("N") + ".config");
            settings?.SetValue(null, selfTestConfig);
            foreach (var t in asms.SelectMany(Types).OrderBy(t => t.FullName))
            {
                var run = t.GetMethod("Run", BindingFlags.Public | BindingFlags.Static, null, new[] { typeof(bool).MakeByRefType() }, null);
                if (run == null) continue;
                var args = new object[] { false };
                bool ok;
                try
                {
                    var lines = run.Invoke(null, args) as IEnumerable<string>;
                    foreach (var l in lines ?? Enumerable.Empty<string>()) _out.WriteLine("  " + l);
                    ok = (bool)args[0];
                }
                catch (System.Exception e) { _out.WriteLine("  exception: " + (e.InnerException ?? e).Message); ok = false; }
                _out.WriteLine((ok ? "PASS " : "FAIL ") + t.FullName);
                if (ok) passed++; else failed++;
            }
            settings?.SetValue(null, userConfig);
            File.Delete(selfTestConfig);
            _out.WriteLine(passed + " passed, " + failed + " failed");
            _out.Flush();
            return failed;
        }
    }
}
