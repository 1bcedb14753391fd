/*
 * Applies a CapStyle, read from a file or fetched by name, to the active drawing through three
 * commands. Each command prompts through PromptStyle, locks the document, does all its writes in
 * one transaction that is committed only after every record is written, and then reports a count.
 * SetStyle creates or updates one layer per style entry and stores the typed text in the style
 * dictionary; MigrateStyle runs it unchanged, prompt included. InstallPsets writes one Xrecord per
 * property set under ACAD_ITEMPSET, and Dictionary finds or creates the dictionaries both commands
 * write to.
 */
using System.Collections.Generic;
using System.IO;
using ElbeRel.Core.Styles;
using Teigha.DatabaseServices;
using Teigha.EditorInput;
using Teigha.Runtime;
using Application = Teigha.ApplicationServices.Application;

namespace ElbeRel.Ares
{
    /// <summary>
    /// The commands the style editor queues (CapStyleApplier): -ELBEREL_SETSTYLE puts the style's layers into the
    /// drawing and records the style in its "elberel" dictionary; -ELBEREL_STYLE_MIGRATE ("Atualizar DWG") brings the
    /// drawing's layers to the saved style the same way; CAPCAD_PSETS_INSTALL records the style's PSet definitions in
    /// the drawing's ACAD_ITEMPSET dictionary.
    /// </summary>
    public class AresStyleCommands
    {
        [CommandMethod("-ELBEREL_SETSTYLE", CommandFlags.Modal | CommandFlags.Session)]
        public void SetStyle()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var style = PromptStyle(doc, out string path);
            if (style == null) return;
            var db = doc.Database;
            int count = 0;
            // The commands carry CommandFlags.Session, so they run in the application context, and
            // the document has to be locked before its database is written.
            using (doc.LockDocument())
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var layers = (LayerTable)tr.GetObject(db.LayerTableId, OpenMode.ForRead);
                var linetypes = (LinetypeTable)tr.GetObject(db.LinetypeTableId, OpenMode.ForRead);
                // A null layer list applies nothing; entries with blank names are skipped and not
                // counted, so count is the number of layers actually written.
                foreach (var layer in style.Layers ?? new List<LayerEntry>())
                {
                    if (string.IsNullOrWhiteSpace(layer.Name)) continue;
                    // The prefix goes before the entry name and the whole is sanitized; the name
                    // EnsureLayer returns is the one looked up in the table below.
                    string name = AresLayers.EnsureLayer(db, tr, AresLayers.Sanitize((style.LayerPrefix ?? "") + layer.Name));
                    var ltr = (LayerTableRecord)tr.GetObject(layers[name], OpenMode.ForWrite);
                    var color = ToColor(layer.Color);
                    if (color != null) ltr.Color = color;
                    ltr.IsPlottable = layer.Plotable;
                    // A linetype not loaded in the drawing is left alone, and the layer keeps its
                    // current one; colour does the same when ToColor gives null, while
                    // plottability is always set.
                    if (!string.IsNullOrEmpty(layer.Linetype) && linetypes.Has(layer.Linetype))
                        ltr.LinetypeObjectId = linetypes[layer.Linetype];
                    count++;
                }
                var dict = Dictionary(tr, db, DwgConfigKeys.DictionaryName);
                // The value stored is the text typed at the prompt, so a cloud style is recorded
                // by its name rather than by a file path.
                var xr = new Xrecord { Data = new ResultBuffer(new TypedValue(1, path)) };
                dict.SetAt(DwgConfigKeys.Style, xr);
                tr.AddNewlyCreatedDBObject(xr, true);
                tr.Commit();
            }
            doc.Editor.WriteMessage($"\nStyle '{style.Name}' applied: {count} layer(s).\n");
        }

        [CommandMethod("-ELBEREL_STYLE_MIGRATE", CommandFlags.Modal | CommandFlags.Session)]
        public void MigrateStyle() => SetStyle();

        [CommandMethod("CAPCAD_PSETS_INSTALL", CommandFlags.Modal | CommandFlags.Session)]
        public void InstallPsets()
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            var style = PromptStyle(doc, out _);
            if (style == null) return;
            var db = doc.Database;
            int count = 0;
            using (doc.LockDocument())
            using (var tr = db.TransactionManager.StartTransaction())
            {
                var dict = Dictionary(tr, db, "ACAD_ITEMPSET");
                foreach (var set in style.PropertySets ?? new List<PropertySet>())
                {
                    // One record a definition: its var, then (name, type, default) of each property.
                    var data = new ResultBuffer(new TypedValue(1, set.Var ?? ""));
                    foreach (var p in set.Properties ?? new List<PropertySetItem>())
                    {
                        data.Add(new TypedValue(1, p.Name ?? ""));
                        data.Add(new TypedValue(1, p.Type ?? ""));
                        data.Add(new TypedValue(1, p.Default ?? ""));
                    }
                    var xr = new Xrecord { Data = data };
                    // Keyed by the set's name, so installing again replaces a definition of that
                    // name instead of adding a second one.
                    dict.SetAt(set.Name, xr);
                    tr.AddNewlyCreatedDBObject(xr, true);
                    count++;
                }
                tr.Commit();
            }
            doc.Editor.WriteMessage($"\n{count} PSet definition(s) installed.\n");
        }

        private static CapStyle PromptStyle(Teigha.ApplicationServices.Document doc, out string path)
        {
            path = null;
            if (doc == null) return null;
            var pr = doc.Editor.GetString(new PromptStringOptions("\nCapStyle file: ") { AllowSpaces = true });
            if (pr.Status != PromptStatus.OK) return null;
            // Surrounding spaces and double quotes are stripped, so a path pasted in quotes still
            // finds the file; path is set even when loading then fails.
            path = pr.StringResult.Trim().Trim('"');
            // A file, or else the name of a cloud style (as Project.LoadStyle loads it).
            var local = new CapStyleService();
            var result = File.Exists(path) ? local.Load(path) : new OnlineStyleService().LoadByName(path, local, "");
            // On failure each error is printed on its own line and null is returned, which the
            // commands take as a quiet stop.
            if (!result.Success) doc.Editor.WriteMessage("\n" + string.Join("\n", result.Errors) + "\n");
            return result.Success ? result.Value : null;
        }

        /// <summary>
        /// Must run inside the caller's transaction: the named objects dictionary and the returned
        /// dictionary are opened for write, and a new dictionary is created and registered when the
        /// name is absent.
        /// </summary>
        private static DBDictionary Dictionary(Transaction tr, Database db, string name)
        {
            var nod = (DBDictionary)tr.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
            if (nod.Contains(name)) return (DBDictionary)tr.GetObject(nod.GetAt(name), OpenMode.ForWrite);
            var dict = new DBDictionary();
            nod.SetAt(name, dict);
            tr.AddNewlyCreatedDBObject(dict, true);
            return dict;
        }

        // "n" is an ACI index, "r,g,b" a true colour; anything else keeps the layer's colour.
        private static Teigha.Colors.Color ToColor(string text)
        {
            if (string.IsNullOrWhiteSpace(text)) return null;
            var parts = text.Split(',');
            // Three comma parts that each parse as 0–255 give a true colour, so "255, 128, 0"
            // becomes RGB 255,128,0; "300,0,0" fails here and also fails the ACI parse below,
            // giving null.
            if (parts.Length == 3 && byte.TryParse(parts[0].Trim(), out byte r) && byte.TryParse(parts[1].Trim(), out byte g) && byte.TryParse(parts[2].Trim(), out byte b))
                return Teigha.Colors.Color.FromRgb(r, g, b);
            // Only 1–255 are taken as an ACI index: "7" gives index 7, while "0" or "256" give
            // null.
            return short.TryParse(text, out short aci) && aci >= 1 && aci <= 255
                ? Teigha.Colors.Color.FromColorIndex(Teigha.Colors.ColorMethod.ByAci, aci) : null;
        }
    }
}
