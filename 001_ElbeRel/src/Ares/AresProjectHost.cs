/*
 * Carries project settings and drawing services for whichever document is active at the time of
 * each call. Settings are key/text pairs, each held in an Xrecord inside an "elberel" dictionary
 * under the named objects dictionary. Each read or write locks the document and runs its own
 * transaction. Errors become "", false, an empty map or 0 rather than exceptions. The class also
 * reports whether the drawing is saved, its folder and name, appends curve elements to model
 * space, and returns fixed values from the coordinate-system members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ElbeRel.Core.Projects;                    // IProjectHost
using Teigha.ApplicationServices;
using Teigha.DatabaseServices;
using CApp = Teigha.ApplicationServices.Core.Application;
using GeoCurve = Geometry.Curve;
using GeoCurveElement = Geometry.CurveElement;

namespace ElbeRel.Ares
{
    /// <summary>
    /// ARES project bridge — implements <c>ElbeRel.Core.Projects.IProjectHost</c>. Project settings
    /// are stored as text Xrecords in the "elberel" dictionary of the drawing's named objects dictionary.
    /// </summary>
    public sealed class AresProjectHost : IProjectHost
    {
        /// <summary>
        /// This is the key of the dictionary entry under the named objects dictionary; all settings
        /// live beneath it.
        /// </summary>
        private const string DwgElbeRelDictionary = "elberel";

        /// <summary>
        /// Static, so every host instance shares one value; LibraryLocalPath turns null into "".
        /// </summary>
        public static string LibraryLocalPathOverride { get; set; } = "";

        /// <summary>
        /// Re-read on every access, so one host instance follows whichever document is active at
        /// that moment.
        /// </summary>
        private static Document Doc => CApp.DocumentManager.MdiActiveDocument;

        // ---------------------------------------------------------------------------------- DWG half
        public string ReadDwgConfigItem(string key)
        {
            Document doc = Doc;
            if (doc == null) return "";
            Database db = doc.Database;
            try
            {
                using (doc.LockDocument())
                {
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        DBDictionary named = (DBDictionary)transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                        // A missing dictionary or key returns "" without creating anything, and
                        // the transaction is disposed without a commit.
                        if (!named.Contains(DwgElbeRelDictionary)) return "";
                        DBDictionary elberel = transaction.GetObject(named.GetAt(DwgElbeRelDictionary), OpenMode.ForRead) as DBDictionary;
                        if (elberel == null || !elberel.Contains(key)) return "";
                        return ReadXrecordString(transaction, elberel.GetAt(key));
                    }
                }
            }
            catch
            {
                return "";
            }
        }

        public bool WriteDwgConfigItem(string key, string value)
        {
            Document doc = Doc;
            if (doc == null) return false;
            Database db = doc.Database;
            try
            {
                using (doc.LockDocument())
                {
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        // The named objects dictionary is opened for write even when the
                        // dictionary already exists, because it may need to be created.
                        DBDictionary named = (DBDictionary)transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForWrite);
                        DBDictionary elberel;
                        if (named.Contains(DwgElbeRelDictionary))
                        {
                            elberel = (DBDictionary)transaction.GetObject(named.GetAt(DwgElbeRelDictionary), OpenMode.ForWrite);
                        }
                        else
                        {
                            // The dictionary is created on the first write and then registered
                            // with the transaction.
                            elberel = new DBDictionary();
                            named.SetAt(DwgElbeRelDictionary, elberel);
                            transaction.AddNewlyCreatedDBObject(elberel, true);
                        }
                        // plain text TypedValue
                        var xrec = new Xrecord
                        {
                            Data = new ResultBuffer(new TypedValue((int)DxfCode.Text, value ?? ""))
                        };
                        // SetAt replaces any earlier entry under the same key with a new Xrecord.
                        // A null value is stored as "".
                        elberel.SetAt(key, xrec);
                        transaction.AddNewlyCreatedDBObject(xrec, true);
                        transaction.Commit();
                        return true;
                    }
                }
            }
            catch
            {
                // On failure the transaction is disposed without a commit, so no partial change is
                // kept.
                return false;
            }
        }

        // One transaction reading every Xrecord of the dictionary; a missing dictionary gives an empty result.
        public IReadOnlyDictionary<string, string> ReadAllDwgConfigItems()
        {
            var all = new Dictionary<string, string>();
            Document doc = Doc;
            if (doc == null) return all;
            Database db = doc.Database;
            try
            {
                using (doc.LockDocument())
                {
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        DBDictionary named = (DBDictionary)transaction.GetObject(db.NamedObjectsDictionaryId, OpenMode.ForRead);
                        if (!named.Contains(DwgElbeRelDictionary)) return all;
                        DBDictionary elberel = transaction.GetObject(named.GetAt(DwgElbeRelDictionary), OpenMode.ForRead) as DBDictionary;
                        if (elberel == null) return all;
                        foreach (DBDictionaryEntry e in elberel)
                            all[e.Key] = ReadXrecordString(transaction, e.Value);
                    }
                }
            }
            catch { }
            // If an exception occurs part-way through, the entries already read are still
            // returned.
            return all;
        }

        // first value of the Xrecord as text; "" when it is not an Xrecord or has no data
        private static string ReadXrecordString(Transaction tr, ObjectId id)
        {
            if (!(tr.GetObject(id, OpenMode.ForRead) is Xrecord xrec)) return "";
            if (xrec.Data == null) return "";
            TypedValue[] values = xrec.Data.AsArray();
            // Only the first typed value is read; a null value becomes "".
            return values.Length > 0 ? (values[0].Value?.ToString() ?? "") : "";
        }

        public string LibraryLocalPath => LibraryLocalPathOverride ?? "";

        // ---------------------------------------------------------------------------------- DWG identity
        public bool IsDwgSaved
        {
            get
            {
                Document doc = Doc;
                if (doc == null) return false;
                string filename = doc.Database.Filename;
                // A new drawing, a relative filename or a file that has since been deleted all
                // count as unsaved.
                return !string.IsNullOrEmpty(filename) && Path.IsPathRooted(filename) && File.Exists(filename);
            }
        }

        /// <summary>
        /// DwgPath is "" whenever IsDwgSaved is false, and it reads the active document twice.
        /// </summary>
        public string DwgPath => IsDwgSaved ? (Path.GetDirectoryName(Doc.Database.Filename) ?? "") : "";

        public string DwgName
        {
            get
            {
                Document doc = Doc;
                // The name comes from the document name, not Database.Filename, so it does not
                // depend on IsDwgSaved.
                return doc == null ? "" : Path.GetFileName(doc.Name);
            }
        }

        // ---------------------------------------------------------------------------------- Civil 3D seam
        // No Civil 3D coordinate system under ARES; callers fall back to their default handling.
        public bool UseCivil3DCoordSys => false;
        public string AcquireCivil3DCoordSys() => "";
        /// <summary>
        /// The out values are zeroed before false is returned; callers must check the return value
        /// and not trust the coordinates.
        /// </summary>
        public bool TryGeoToLatLng(double x, double y, out double lat, out double lng)
        {
            lat = 0; lng = 0;
            return false;
        }
        public bool TryLatLngToModel(double lat, double lng, out double x, out double y)
        {
            x = 0; y = 0;
            return false;
        }

        // ---------------------------------------------------------------------------------- drawing
        // Appends every element of the curve to model space; returns the number appended (0 on failure).
        public int DrawCurve(GeoCurve curve)
        {
            Document doc = Doc;
            if (doc == null || curve is null) return 0;
            Database db = doc.Database;
            try
            {
                using (doc.LockDocument())
                {
                    using (Transaction transaction = db.TransactionManager.StartTransaction())
                    {
                        BlockTable blockTable = (BlockTable)transaction.GetObject(db.BlockTableId, OpenMode.ForRead);
                        BlockTableRecord modelSpace = (BlockTableRecord)transaction.GetObject(blockTable[BlockTableRecord.ModelSpace], OpenMode.ForWrite);
                        int count = 0;
                        // One element is counted per AppendTo call. If any element throws, nothing
                        // is committed and the result is 0: with three elements and a failing
                        // third, the first two are not drawn either.
                        foreach (GeoCurveElement element in curve.CurveElements)
                        {
                            AresCurveConvert.AppendTo(element, modelSpace, transaction);
                            count++;
                        }
                        transaction.Commit();
                        return count;
                    }
                }
            }
            catch
            {
                return 0;
            }
        }
    }
}
