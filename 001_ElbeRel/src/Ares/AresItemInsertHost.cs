using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ElbeRel.Core.Projects;
using ElbeRel.Items;
using Geometry;
using Teigha.DatabaseServices;
using Teigha.EditorInput;
using Teigha.Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Ares
{
    /// <summary>The ARES side of item insertion: the eixo and input point picked on the command
    /// line, items (blocks) taken from the drawing or the project library.</summary>
    public sealed class AresItemInsertHost : AresCadHost, IItemInsertHost
    {
        private readonly Project _project = new Project(new AresProjectHost());

        /// <summary>The eixo picked by the user; null on Enter (no eixo).</summary>
        public CurveElement GetEixo()
        {
            PromptEntityOptions o = new PromptEntityOptions("\nSelect the eixo (Enter for none): ") { AllowNone = true };
            o.SetRejectMessage("\nMust be a curve.");
            o.AddAllowedClass(typeof(Teigha.DatabaseServices.Curve), false);
            PromptEntityResult r = Ed.GetEntity(o);
            if (r.Status != PromptStatus.OK) return null;
            using (Doc.LockDocument())
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
                return AresCurveConvert.FromObjectId(r.ObjectId, tr);
        }

        /// <summary>A picked point; the middle or the end of a picked curve for those modes.</summary>
        public Point PickBasePoint(ItemPlacementMode mode)
        {
            if (mode == ItemPlacementMode.Midpoint || mode == ItemPlacementMode.Endpoint)
            {
                CurveElement ce = PickCurve(mode == ItemPlacementMode.Midpoint
                    ? "Select the line for its midpoint" : "Select the curve for its end point", false);
                if (ce == null) return null;
                return mode == ItemPlacementMode.Midpoint
                    ? ce.GetPointAtMeasure(ce.Length() / 2, true)
                    : new Point(ce.LastVertex.X, ce.LastVertex.Y);
            }
            return PickPoint("Insertion point");
        }

        /// <summary>The .dwg names of the project's library folders (with subfolders).</summary>
        public IReadOnlyList<string> ListLibraryItems()
        {
            List<string> names = new List<string>();
            foreach (string folder in new[] { _project.PastaBibliotecaProject, _project.PastaInscrPav })
                if (folder != "" && Directory.Exists(folder))
                    names.AddRange(Directory.EnumerateFiles(folder, "*.dwg", SearchOption.AllDirectories)
                        .Select(Path.GetFileNameWithoutExtension));
            return names.Distinct(StringComparer.OrdinalIgnoreCase).ToList();
        }

        public bool LoadBlock(string itemName)
        {
            using (Doc.LockDocument())
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                if (AresBlockLoader.EnsureLoaded(Doc.Database, tr, itemName, _project, out _).IsNull) return false;
                tr.Commit();
                return true;
            }
        }

        /// <summary>Inserts the item (and its -3D/$3D twin when asked and found) with its attributes.</summary>
        public bool InsertItem(string itemName, Point insertionPoint, double rotationRadians, double scaleX, double scaleY,
                               bool include3D, out string handle)
        {
            handle = "";
            using (Doc.LockDocument())
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                Database db = Doc.Database;
                ObjectId btrId = AresBlockLoader.EnsureLoaded(db, tr, itemName, _project, out _);
                if (btrId.IsNull) return false;
                BlockTableRecord ms = ModelSpace(tr);
                Point3d at = new Point3d(insertionPoint.x, insertionPoint.y, 0);
                handle = Insert(tr, ms, btrId, at, rotationRadians, new Scale3d(scaleX, scaleY, 1)).Handle.ToString();
                if (include3D)
                {
                    foreach (string twin in Geometry.ThreeD.Block3DConversion.Counterpart3DNames(itemName))
                    {
                        ObjectId id3 = AresBlockLoader.EnsureLoaded(db, tr, twin, _project, out _);
                        if (id3.IsNull) continue;
                        Insert(tr, ms, id3, at, rotationRadians, new Scale3d(scaleX, scaleY, 1));
                        break;
                    }
                }
                tr.Commit();
                return true;
            }
        }

        private static ObjectId Insert(Transaction tr, BlockTableRecord ms, ObjectId btrId, Point3d at, double rotation, Scale3d scale)
        {
            BlockReference br = new BlockReference(at, btrId) { Rotation = rotation, ScaleFactors = scale };
            ObjectId id = ms.AppendEntity(br);
            tr.AddNewlyCreatedDBObject(br, true);
            foreach (ObjectId attId in (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead))
            {
                if (!(tr.GetObject(attId, OpenMode.ForRead) is AttributeDefinition def) || def.Constant) continue;
                AttributeReference aref = new AttributeReference();
                aref.SetAttributeFromBlock(def, br.BlockTransform);
                br.AttributeCollection.AppendAttribute(aref);
                tr.AddNewlyCreatedDBObject(aref, true);
            }
            return id;
        }
    }
}
