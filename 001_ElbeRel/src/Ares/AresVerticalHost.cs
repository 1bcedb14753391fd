/*
 * Provides the drawing side of vertical-sign insertion on top of AresCadHost's Doc and ModelSpace.
 * BlockExistsInDrawing only reads the block table. InsertSignBlock finds or imports the sign
 * block, inserts one reference in model space and fills its attributes from a map, all in one
 * locked transaction that is committed only on success.
 */
using System.Collections.Generic;
using System.IO;
using ElbeRel.Vertical;
using Teigha.DatabaseServices;
using Teigha.Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Ares
{
    /// <summary>The ARES side of vertical-sign insertion: the drawing's blocks, and the sign block
    /// (loaded from its drawing when not in the drawing yet) inserted with its attributes.</summary>
    public sealed class AresVerticalHost : AresCadHost, IVerticalHost
    {
        public bool BlockExistsInDrawing(string blockName)
        {
            // The transaction is never committed; disposing it ends the read with no changes, and
            // no lock is taken because nothing is written.
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
                return ((BlockTable)tr.GetObject(Doc.Database.BlockTableId, OpenMode.ForRead)).Has(blockName);
        }

        /// <summary>Inserts the sign block; attributes fill the block's definitions by tag, the rest are
        /// added as invisible attributes. False when the block cannot be had.</summary>
        public bool InsertSignBlock(ResolvedPlaca placa, Point insertionPoint, double rotationRadians, double scale,
                                    IDictionary<string, string> attributes, out string handle)
        {
            handle = "";
            using (Doc.LockDocument())
            using (Transaction tr = Doc.Database.TransactionManager.StartTransaction())
            {
                Database db = Doc.Database;
                BlockTable bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                ObjectId btrId;
                // A block already in the drawing takes precedence over the file; with neither
                // available, false is returned and handle stays empty.
                if (bt.Has(placa.Name)) btrId = bt[placa.Name];
                else if (placa.FilePath != "" && File.Exists(placa.FilePath))
                    using (Database source = new Database(false, true))
                    {
                        // A side database with no document reads the sign drawing, and Insert
                        // copies its model space into this drawing as a block definition named
                        // after the sign.
                        source.ReadDwgFile(placa.FilePath, FileShare.Read, true, "");
                        btrId = db.Insert(placa.Name, source, true);
                    }
                else return false;

                Point3d at = new Point3d(insertionPoint.x, insertionPoint.y, 0);
                BlockReference br = new BlockReference(at, btrId) { Rotation = rotationRadians, ScaleFactors = new Scale3d(scale, scale, 1) };
                BlockTableRecord ms = ModelSpace(tr);
                ms.AppendEntity(br);
                // The reference must be in the database before attributes can be appended to it.
                tr.AddNewlyCreatedDBObject(br, true);
                // A copy is used so the caller's map is untouched; matched tags are removed from
                // it, leaving only unmatched entries for the second loop. Tags are compared with
                // the default, case-sensitive comparer.
                Dictionary<string, string> left = new Dictionary<string, string>(attributes ?? new Dictionary<string, string>());
                foreach (ObjectId attId in (BlockTableRecord)tr.GetObject(btrId, OpenMode.ForRead))
                {
                    // Constant definitions are skipped because they display from the block
                    // definition itself.
                    if (!(tr.GetObject(attId, OpenMode.ForRead) is AttributeDefinition def) || def.Constant) continue;
                    AttributeReference aref = new AttributeReference();
                    aref.SetAttributeFromBlock(def, br.BlockTransform);
                    if (left.TryGetValue(def.Tag, out string v)) { aref.TextString = v; left.Remove(def.Tag); }
                    br.AttributeCollection.AppendAttribute(aref);
                    tr.AddNewlyCreatedDBObject(aref, true);
                }
                foreach (KeyValuePair<string, string> kv in left)
                {
                    // Each unmatched entry becomes an invisible attribute at the insertion point
                    // with the block's rotation, so {"ID":"12"} with no ID definition still stores
                    // ID=12 on the reference.
                    AttributeReference aref = new AttributeReference { Tag = kv.Key, TextString = kv.Value, Invisible = true, Position = at, Rotation = rotationRadians };
                    br.AttributeCollection.AppendAttribute(aref);
                    tr.AddNewlyCreatedDBObject(aref, true);
                }
                handle = br.Handle.ToString();
                tr.Commit();
                return true;
            }
        }
    }
}
