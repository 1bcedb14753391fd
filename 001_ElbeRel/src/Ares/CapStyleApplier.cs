/*
 * Connects the style editor to the active ARES drawing: apply, migrate and PSet-install requests
 * become command strings queued on the active document, while configuration entries and layers are
 * read in short transactions under a document lock. Each method starts from the active document
 * and returns null or an empty list, or does nothing, when no drawing is open. Reads swallow
 * exceptions instead of throwing them. The editor command keeps one static form and gives it a
 * fresh applier.
 */
using System;
using Teigha.DatabaseServices;
using ElbeRel.Core.Styles;
using Acad = Teigha.ApplicationServices.Core.Application;
using Win  = System.Windows.Forms;

namespace ElbeRel.Ares;

/// <summary>
/// ARES implementation of <see cref="IStyleApplier"/> (Teigha .NET).
/// Style application, migration and PSet installation are queued as
/// commands via SendStringToExecute; drawing data is read directly from
/// the active database.
/// </summary>
public class CapStyleApplier : IStyleApplier
{
    /// <summary>
    /// Static so every CapStyleApplier instance, including the one the command creates, sees the
    /// same editor window.
    /// </summary>
    private static MainFormSingle _form;

    /// <summary>
    /// Falls back to a fixed text when no document is open, so the name is never null.
    /// </summary>
    public string CurrentDrawingName =>
        Acad.DocumentManager.MdiActiveDocument?.Name ?? "No active drawing";

    public void ApplyStyleToDrawing(string filePath)
    {
        var doc = Acad.DocumentManager.MdiActiveDocument;
        // Queue the plug's command exactly as if the user typed it.
        doc?.SendStringToExecute("\x1B-ELBEREL_SETSTYLE\n" + filePath + "\n", true, false, true);
    }

    /// <summary>
    /// Queues the ELBEREL_STYLE_MIGRATE command for the active drawing.
    /// </summary>
    public void MigrateStyle(string styleInputName)
    {
        var doc = Acad.DocumentManager.MdiActiveDocument;
        doc?.SendStringToExecute("\x1B-ELBEREL_STYLE_MIGRATE\n" + styleInputName + "\n", true, false, true);
    }

    public void InstallPSets(string capstylePath)
    {
        var doc = Acad.DocumentManager.MdiActiveDocument;
        // Same queuing scheme as ApplyStyleToDrawing, but the path is sent inside double quotes.
        doc?.SendStringToExecute("\u001BCAPCAD_PSETS_INSTALL\n\"" + capstylePath + "\"\n", true, false, true);
    }

    /// <summary>
    /// Returns null — property set inspection is unavailable on ARES.
    /// </summary>
    public System.Collections.Generic.List<PropertySet> ReadDwgPropertySets() => null;

    public void OpenPsetManager()
    {
        var doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        doc?.Editor.WriteMessage("\nThe PSet manager is Civil 3D-only (unavailable on ARES).\n");
    }

    public string ReadDwgConfigItem(string key)
    {
        var doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
        if (doc == null) return null;
        var db = doc.Database;
        try
        {
            // The lock is taken because calls come from the modeless editor rather than from a
            // running command.
            using (doc.LockDocument())
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                // A missing level (the elberel dictionary, the key, or the record's data) yields
                // null rather than an error.
                if (!nod.Contains("elberel")) return null;
                var dict = tr.GetObject(nod.GetAt("elberel"), OpenMode.ForRead) as DBDictionary;
                if (dict == null || !dict.Contains(key)) return null;
                var xr = tr.GetObject(dict.GetAt(key), OpenMode.ForRead) as Xrecord;
                if (xr?.Data == null) return null;
                var tvs = xr.Data.AsArray();
                // Only the first typed value is returned as text: an Xrecord holding (1, "A3")
                // then (70, 5) yields "A3", and an empty record gives null.
                return tvs.Length == 0 ? null : tvs[0].Value?.ToString();
            }
        }
        catch { return null; }
    }

    public System.Collections.Generic.IReadOnlyList<DrawingLayerInfo> ReadDrawingLayers()
    {
        var list = new System.Collections.Generic.List<DrawingLayerInfo>();
        var doc = Acad.DocumentManager.MdiActiveDocument;
        if (doc == null) return list;
        var db = doc.Database;
        try
        {
            using (doc.LockDocument())
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var layerTable = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                foreach (var id in layerTable)
                {
                    var lr = tr.GetObject(id, OpenMode.ForRead) as LayerTableRecord;
                    if (lr == null) continue;
                    string linetypeName = null;
                    // A failed linetype lookup leaves Linetype null but still lists the layer.
                    try
                    {
                        var lt = tr.GetObject(lr.LinetypeObjectId, OpenMode.ForRead) as LinetypeTableRecord;
                        linetypeName = lt?.Name;
                    }
                    catch { /* leave null */ }
                    list.Add(new DrawingLayerInfo
                    {
                        Name      = lr.Name,
                        Color     = ColorToString(lr.Color),
                        Linetype  = linetypeName,
                        Plottable = lr.IsPlottable,
                    });
                }
                tr.Commit();
            }
        }
        catch { return new System.Collections.Generic.List<DrawingLayerInfo>(); }
        return list;
    }

    private static string ColorToString(Teigha.Colors.Color color)
    {
        // True colours become "R,G,B", so red gives "255,0,0"; every other colour method,
        // including ByLayer and ByBlock, falls back to the index number, such as "7".
        if (color == null) return null;
        if (color.ColorMethod == Teigha.Colors.ColorMethod.ByColor)
            return $"{color.Red},{color.Green},{color.Blue}";
        return color.ColorIndex.ToString();
    }

    public (double X, double Y)? PickPoint(string prompt)
    {
        var doc = Acad.DocumentManager.MdiActiveDocument;
        if (doc == null) return null;
        // With AllowNone, pressing Enter gives a non-OK status, so Enter, Escape and any failure
        // all yield null.
        var opts = new Teigha.EditorInput.PromptPointOptions(prompt) { AllowNone = true };
        var res  = doc.Editor.GetPoint(opts);
        if (res.Status != Teigha.EditorInput.PromptStatus.OK) return null;
        return (res.Value.X, res.Value.Y);
    }

    public AcColor PickColor(int currentColorIndex)
    {
        using var dlg = new Win.ColorDialog { FullOpen = true };
        if (dlg.ShowDialog() != Win.DialogResult.OK) return null;
        var c = dlg.Color;
        // Store as true-colour RGB tuple encoded in Index=-1 + R/G/B.
        return new AcColor { IsTrueColor = true, R = c.R, G = c.G, B = c.B, Index = -1, Name = $"{c.R},{c.G},{c.B}" };
    }

    /// <summary>
    /// Opens the reusable CapStyle editor form as a modeless window.
    /// </summary>
    [Teigha.Runtime.CommandMethod("ELBEREL_CAPSTYLE_EDITOR")]
    public void OpenStyleEditor()
    {
        // A still-open editor is brought forward instead of opening a second one; a disposed form
        // is replaced.
        if (_form != null && !_form.IsDisposed)
        {
            _form.BringToFront();
            return;
        }
        _form = new MainFormSingle(new CapStyleApplier());
        // Shown fires after the native window handle exists.
        _form.Shown += (s, e) =>
        {
            try
            {
                // The icon is looked up in the assembly that defines MainFormSingle; a missing
                // resource leaves the default icon.
                var asm = typeof(global::ElbeRel.Core.Styles.MainFormSingle).Assembly;
                using System.IO.Stream iconStream =
                    asm.GetManifestResourceStream("ElbeRel.Resources.icon.ico");
                if (iconStream != null)
                    _form.Icon = new System.Drawing.Icon(iconStream);
            }
            catch { /* icon load failure is non-fatal */ }
        };
        Teigha.ApplicationServices.Application.ShowModelessDialog(_form);
    }
}
