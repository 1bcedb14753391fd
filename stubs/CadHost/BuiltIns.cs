// Stand-in CAD host (not the real CAD): the CAD's own commands (PLINE, LINE, INSERT, ATTDEF, BLOCK, LIST, LAYER, LAYERS, SETVAR, GETVAR, QUIT).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Teigha.DatabaseServices;
using Teigha.EditorInput;
using Teigha.Geometry;
using CadApp = Teigha.ApplicationServices.Application;

namespace CadHost
{
    /// <summary>The built-in commands a CAD gives its user, over the active document of the Teigha stand-in.</summary>
    internal static class BuiltIns
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        public static void Register(Dictionary<string, Action> commands, CadSession session)
        {
            commands["PLINE"] = Pline;
            commands["LINE"] = Line;
            commands["INSERT"] = Insert;
            commands["ATTDEF"] = AttDef;
            commands["BLOCK"] = Block;
            commands["LIST"] = List;
            commands["LAYER"] = Layer;
            commands["LAYERS"] = Layers;
            commands["SETVAR"] = SetVar;
            commands["GETVAR"] = GetVar;
            commands["QUIT"] = session.Quit;
        }

        private static Editor Ed => CadApp.DocumentManager.MdiActiveDocument.Editor;
        private static Database Db => CadApp.DocumentManager.MdiActiveDocument.Database;

        private static ObjectId Append(Entity e)
        {
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var ms = (BlockTableRecord)tr.GetObject(Db.CurrentSpaceId, OpenMode.ForWrite);
                var id = ms.AppendEntity(e);
                tr.AddNewlyCreatedDBObject(e, true);
                tr.Commit();
                return id;
            }
        }

        /// <summary>PLINE x,y[,bulge] ... [close]: the bulge belongs to the segment that starts at that vertex.</summary>
        private static void Pline()
        {
            var pl = new Polyline();
            while (true)
            {
                var r = Ed.GetString(pl.NumberOfVertices == 0 ? "Specify start point:" : "Specify next point or [Close]:");
                if (r.Status != PromptStatus.OK) { Ed.WriteMessage("*Cancel*\n"); return; }
                var s = r.StringResult.Trim();
                if (s.Length == 0) break;
                if ("close".StartsWith(s, StringComparison.OrdinalIgnoreCase) && pl.NumberOfVertices >= 2) { pl.Closed = true; break; }
                var v = s.Split(',');
                if ((v.Length == 2 || v.Length == 3) && v.All(x => double.TryParse(x, NumberStyles.Float, Inv, out _)))
                {
                    var d = v.Select(x => double.Parse(x, Inv)).ToArray();
                    pl.AddVertexAt(pl.NumberOfVertices, new Point2d(d[0], d[1]), d.Length > 2 ? d[2] : 0, 0, 0);
                }
                else Ed.WriteMessage("Invalid point: expected x,y[,bulge] or Close.\n");
            }
            if (pl.NumberOfVertices < 2) { Ed.WriteMessage("A polyline needs at least two points.\n"); return; }
            Ed.WriteMessage("Polyline " + Append(pl).Handle + " created.\n");
        }

        private static void Line()
        {
            var first = Ed.GetPoint(new PromptPointOptions("Specify first point:"));
            if (first.Status != PromptStatus.OK) return;
            Point3d start = first.Value, prev = start;
            int n = 0;
            while (true)
            {
                var o = new PromptPointOptions("Specify next point:") { AllowNone = true, BasePoint = prev, UseBasePoint = true };
                if (n >= 2) o.Keywords.Add("Close");
                var r = Ed.GetPoint(o);
                if (r.Status == PromptStatus.Keyword) { Ed.WriteMessage("Line " + Append(new Line(prev, start)).Handle + " created.\n"); break; }
                if (r.Status != PromptStatus.OK) break;
                var id = Append(new Line(prev, r.Value));
                Ed.WriteMessage("Line " + id.Handle + " created.\n");
                prev = r.Value; n++;
            }
        }

        /// <summary>INSERT name point [scale] [rotation in degrees], then the value of each attribute.</summary>
        private static void Insert()
        {
            var name = Ed.GetString("Enter block name:");
            if (name.Status != PromptStatus.OK || name.StringResult.Trim().Length == 0) return;
            var bt = (BlockTable)Db.BlockTableId.Object;
            if (!bt.Has(name.StringResult.Trim())) { Ed.WriteMessage("Block \"" + name.StringResult.Trim() + "\" not found.\n"); return; }
            var btrId = bt[name.StringResult.Trim()];
            var pt = Ed.GetPoint("Specify insertion point:");
            if (pt.Status != PromptStatus.OK) return;
            var sc = Ed.GetDouble(new PromptDoubleOptions("Enter scale factor") { DefaultValue = 1, UseDefaultValue = true, AllowZero = false });
            if (sc.Status != PromptStatus.OK) return;
            var rot = Ed.GetDouble(new PromptDoubleOptions("Specify rotation angle") { DefaultValue = 0, UseDefaultValue = true });
            if (rot.Status != PromptStatus.OK) return;

            var br = new BlockReference(pt.Value, btrId) { ScaleFactors = new Scale3d(sc.Value), Rotation = rot.Value * Math.PI / 180 };
            var id = Append(br);
            foreach (var def in ((BlockTableRecord)btrId.Object).Select(i => i.Object).OfType<AttributeDefinition>().Where(d => !d.Constant))
            {
                var val = Ed.GetString(new PromptStringOptions("Enter " + def.Tag + " <" + def.TextString + ">:") { DefaultValue = def.TextString, UseDefaultValue = true });
                var att = new AttributeReference();
                att.SetAttributeFromBlock(def, br.BlockTransform);
                if (val.Status == PromptStatus.OK) att.TextString = val.StringResult;
                br.AttributeCollection.AppendAttribute(att);
            }
            Ed.WriteMessage("Block reference " + id.Handle + " created.\n");
        }

        /// <summary>ATTDEF tag default point: an attribute definition in model space (for BLOCK).</summary>
        private static void AttDef()
        {
            var tag = Ed.GetString("Enter attribute tag:");
            if (tag.Status != PromptStatus.OK || tag.StringResult.Trim().Length == 0) return;
            var def = Ed.GetString("Enter default value:");
            if (def.Status != PromptStatus.OK) return;
            var pt = Ed.GetPoint("Specify start point:");
            if (pt.Status != PromptStatus.OK) return;
            var a = new AttributeDefinition { Tag = tag.StringResult.Trim().ToUpperInvariant(), TextString = def.StringResult, Position = pt.Value };
            Ed.WriteMessage("Attribute definition " + Append(a).Handle + " created.\n");
        }

        /// <summary>BLOCK name basepoint selection: a block definition made of the selected entities (moved out of model space).</summary>
        private static void Block()
        {
            var name = Ed.GetString("Enter block name:");
            if (name.Status != PromptStatus.OK || name.StringResult.Trim().Length == 0) return;
            var bt = (BlockTable)Db.BlockTableId.Object;
            if (bt.Has(name.StringResult.Trim())) { Ed.WriteMessage("Block \"" + name.StringResult.Trim() + "\" already exists.\n"); return; }
            var pt = Ed.GetPoint("Specify insertion base point:");
            if (pt.Status != PromptStatus.OK) return;
            var sel = Ed.GetSelection();
            if (sel.Status != PromptStatus.OK) return;
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var btr = new BlockTableRecord { Name = name.StringResult.Trim(), Origin = pt.Value };
                bt.Add(btr);
                foreach (var id in sel.Value.GetObjectIds()) btr.MoveIn((Entity)id.Object);
                tr.Commit();
            }
            Ed.WriteMessage("Block " + name.StringResult.Trim() + " defined with " + sel.Value.Count + " object(s).\n");
        }

        /// <summary>Every entity of model space in drawing order (first drawn first): handle, type, layer, colour, and its
        /// geometry, block and attributes.</summary>
        private static void List()
        {
            var ms = (BlockTableRecord)Db.CurrentSpaceId.Object;
            int n = 0;
            foreach (var e in ((DrawOrderTable)ms.DrawOrderTableId.Object).GetFullDrawOrder(0).Select(i => i.Object).OfType<Entity>())
            {
                n++;
                var sb = new StringBuilder();
                sb.Append(e.GetType().Name).Append("  handle ").Append(e.Handle).Append("  layer ").Append(e.Layer)
                  .Append("  colour ").Append(e.Color);
                if (e.LineWeight != LineWeight.ByLayer) sb.Append("  lineweight ").Append(e.LineWeight);
                switch (e)
                {
                    case Polyline p:
                        sb.Append(p.Closed ? "  closed" : "  open");
                        if (p.ConstantWidth != 0) sb.Append("  width ").Append(F(p.ConstantWidth));
                        for (int i = 0; i < p.NumberOfVertices; i++)
                        {
                            sb.Append("\n    vertex ").Append(i).Append(": ").Append(F(p.GetPoint2dAt(i).X)).Append(",").Append(F(p.GetPoint2dAt(i).Y));
                            if (p.GetBulgeAt(i) != 0) sb.Append("  bulge ").Append(F(p.GetBulgeAt(i)));
                        }
                        break;
                    case Polyline3d p3:
                        foreach (var v in p3.Points) sb.Append("\n    vertex ").Append(P(v));
                        break;
                    case Line l: sb.Append("\n    from ").Append(P(l.StartPoint)).Append(" to ").Append(P(l.EndPoint)); break;
                    case Arc a: sb.Append("\n    centre ").Append(P(a.Center)).Append(" radius ").Append(F(a.Radius)).Append(" angles ").Append(F(a.StartAngle)).Append(" ").Append(F(a.EndAngle)); break;
                    case Circle c: sb.Append("\n    centre ").Append(P(c.Center)).Append(" radius ").Append(F(c.Radius)); break;
                    case Hatch h: sb.Append("\n    pattern ").Append(h.PatternName).Append(", ").Append(h.NumberOfLoops).Append(" loop(s): ")
                                    .Append(string.Join(" ", h.Loops.SelectMany(x => x).Select(x => x.Handle.ToString()))); break;
                    case Solid3d s: sb.Append("\n    ").Append(s.Definition); break;
                    case DBPoint pt: sb.Append("\n    at ").Append(P(pt.Position)); break;
                    case DBText t: sb.Append("\n    \"").Append(t.TextString).Append("\" at ").Append(P(t.Position)); break;
                    case BlockReference b:
                        sb.Append("\n    block ").Append(b.Name).Append(" at ").Append(P(b.Position))
                          .Append(" rotation ").Append(F(b.Rotation * 180 / Math.PI)).Append(" scale ").Append(F(b.ScaleFactors.X));
                        foreach (var att in b.AttributeCollection.Select(i => i.Object).OfType<AttributeReference>())
                            sb.Append("\n    attribute ").Append(att.Tag).Append(" = ").Append(att.TextString);
                        break;
                }
                var xd = e.XData;
                if (xd != null)
                    sb.Append("\n    xdata: ").Append(string.Join(" ", xd.AsArray().Select(v => v.TypeCode + "=" + Convert.ToString(v.Value, Inv))));
                Ed.WriteMessage(sb + "\n");
            }
            Ed.WriteMessage(n + " object(s).\n");
        }

        /// <summary>LAYER name: makes the layer current, creating it when missing (the CAD's "-LAYER Make").</summary>
        private static void Layer()
        {
            var name = Ed.GetString("Enter name for new current layer:");
            if (name.Status != PromptStatus.OK || name.StringResult.Trim().Length == 0) return;
            var n = name.StringResult.Trim();
            using (var tr = Db.TransactionManager.StartTransaction())
            {
                var lt = (LayerTable)tr.GetObject(Db.LayerTableId, OpenMode.ForWrite);
                if (!lt.Has(n))
                {
                    var r = new LayerTableRecord { Name = n };
                    lt.Add(r);
                    tr.AddNewlyCreatedDBObject(r, true);
                }
                Db.Clayer = lt[n];
                tr.Commit();
            }
        }

        private static void Layers()
        {
            var lt = (LayerTable)Db.LayerTableId.Object;
            foreach (var r in lt.Select(i => i.Object).OfType<LayerTableRecord>())
            {
                var flags = new List<string>();
                if (r.ObjectId == Db.Clayer) flags.Add("current");
                if (r.IsOff) flags.Add("off");
                if (r.IsFrozen) flags.Add("frozen");
                if (r.IsLocked) flags.Add("locked");
                if (!r.IsPlottable) flags.Add("no-plot");
                var ltype = (r.LinetypeObjectId.Object as LinetypeTableRecord)?.Name ?? "Continuous";
                Ed.WriteMessage(r.Name + "  colour " + r.Color + "  linetype " + ltype + "  lineweight " + r.LineWeight
                                + (flags.Count > 0 ? "  " + string.Join(" ", flags) : "") + "\n");
            }
        }

        private static void SetVar()
        {
            var name = Ed.GetString("Enter variable name:");
            if (name.Status != PromptStatus.OK || name.StringResult.Trim().Length == 0) return;
            var n = name.StringResult.Trim();
            object old;
            try { old = CadApp.GetSystemVariable(n); }
            catch (ArgumentException) { Ed.WriteMessage("Unknown variable name: " + n.ToUpperInvariant() + "\n"); return; }
            var val = Ed.GetString(new PromptStringOptions("Enter new value for " + n.ToUpperInvariant() + " <" + old + ">:") { DefaultValue = Convert.ToString(old, Inv), UseDefaultValue = true });
            if (val.Status != PromptStatus.OK) return;
            try
            {
                object v = val.StringResult;
                if (old is int) v = int.Parse(val.StringResult, Inv);
                else if (old is double) v = double.Parse(val.StringResult, Inv);
                CadApp.SetSystemVariable(n, v);
            }
            catch (System.Exception e) when (e is FormatException || e is ArgumentException) { Ed.WriteMessage("Invalid value: " + e.Message + "\n"); }
        }

        private static void GetVar()
        {
            var name = Ed.GetString("Enter variable name:");
            if (name.Status != PromptStatus.OK || name.StringResult.Trim().Length == 0) return;
            try { Ed.WriteMessage(name.StringResult.Trim().ToUpperInvariant() + " = " + Convert.ToString(CadApp.GetSystemVariable(name.StringResult.Trim()), Inv) + "\n"); }
            catch (ArgumentException) { Ed.WriteMessage("Unknown variable name: " + name.StringResult.Trim().ToUpperInvariant() + "\n"); }
        }

        private static string F(double v) => Math.Round(v, 6).ToString(Inv);
        private static string P(Point3d p) => F(p.X) + "," + F(p.Y) + (p.Z != 0 ? "," + F(p.Z) : "");
    }
}
