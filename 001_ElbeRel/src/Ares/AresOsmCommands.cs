/*
 * Downloads OpenStreetMap ways through Overpass for a picked rectangle, the current view, or a
 * corridor around a picked alignment, then draws them projected into the drawing's coordinate
 * system. OsmBody runs in a fixed order: options dialog, filter building, Overpass fetch, GeoJSON
 * parse, in-place projection, optional acesso detection, and finally a single drawing transaction
 * followed by a zoom. Acesso detection only runs in corridor mode, because only that path produces
 * the alignment curve and its ObjectId. The acessos the user keeps in review are written to the
 * alignment's extension dictionary by EixoStores. EixoStores stores each JSON value as
 * 255-character text chunks inside an Xrecord.
 */
using System;
using System.Collections.Generic;
using ElbeRel.Core.Coordinates;
using ElbeRel.Gis;
using Geometry;
using Geometry.Alignment;
using ElbeRel.Osm;
using Teigha.DatabaseServices;
using Teigha.EditorInput;
using Teigha.Runtime;
using Teigha.ApplicationServices;

namespace ElbeRel.Ares
{
    /// <summary>Downloads OpenStreetMap ways through Overpass and draws them, optionally
    /// detecting acessos along a picked alignment.</summary>
    public class AresOsmCommands
    {
        /// <summary>
        /// Layer that receives the detected acesso geometry; it is created through EnsureLayer with
        /// 1 as the last argument, where OSM layers use 0.
        /// </summary>
        private const string AcessoLayer = "GIS_ACESSOS";

        [CommandMethod("ELBEREL_OSM", CommandFlags.Session)]
        public void Osm() =>
            AresGeo.Guard("ELBEREL_OSM", OsmBody);

        private static void OsmBody()
        {
            var doc = Teigha.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;
            var ed = doc.Editor;

            // This value only seeds the dialog; the user may edit it, and the edited value drives
            // both the lat/lon conversion of the filter and the projection of the results.
            string cs = AresGeo.Project().GetCoordinateSystem(out _, false, false, true, true, true);

            OsmAreaMode areaMode;
            bool fetchAll, fetchHighway, fetchBuilding;
            double corridorRadius;
            bool detectAcessos;
            using (var dlg = new OsmForm())
            {
                // Passing "" instead of null lets the dialog show an empty field when no
                // coordinate system was found.
                dlg.CoordinateSystem = cs ?? "";
                Application.ShowModalDialog(dlg);
                if (dlg.DialogResult != System.Windows.Forms.DialogResult.OK) return;
                cs = dlg.CoordinateSystem;
                areaMode = dlg.AreaMode;
                fetchAll = dlg.FetchAll;
                fetchHighway = dlg.FetchHighway;
                fetchBuilding = dlg.FetchBuilding;
                corridorRadius = dlg.CorridorRadius;
                detectAcessos = dlg.DetectAcessos;
            }

            CurveElement eixo = null;
            ObjectId eixoId = ObjectId.Null;
            // Only Alignment mode fills eixo and eixoId; in the other modes they stay null, and
            // the acesso step at the check below is skipped.
            string filter = areaMode == OsmAreaMode.Alignment
                ? BuildCorridorFilter(doc, ed, cs, corridorRadius, out eixo, out eixoId)
                : BuildBboxFilter(doc, ed, cs, areaMode);
            // A null filter means a cancelled prompt, an invalid radius, a failed conversion, or a
            // corridor with fewer than two vertices; any message was already written.
            if (filter == null) return;

            ed.WriteMessage("\nQuerying Overpass (may take a while)…");
            string geojson;
            try
            {
                geojson = OverpassQuery.FetchToGeoJson(
                    filter, fetchAll, fetchHighway, fetchBuilding, 180000);
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("\nOverpass request failed: " + ex.Message);
                return;
            }
            if (string.IsNullOrEmpty(geojson))
            {
                ed.WriteMessage("\nNo entities found.");
                return;
            }

            // FromGeoJson returns the number of features parsed, so 0 means the response held
            // nothing drawable.
            var mc = new MultiCurve();
            if (mc.FromGeoJson(geojson, null) == 0)
            {
                ed.WriteMessage("\nNo entities found.");
                return;
            }

            // Converts every curve element from lat/lon to the chosen system in place and stops at
            // the first failure; nothing is drawn in that case.
            if (!ProjectMultiCurve(mc, cs, out string error))
            {
                ed.WriteMessage("\n" + error);
                return;
            }

            AcessoSet acessos = null;
            // Acessos are reviewed and persisted in their own committed transaction before
            // drawing, so a later drawing failure does not undo them.
            if (detectAcessos && eixo != null && eixo.IsValid)
            {
                acessos = FeedReviewAndPersist(doc, ed, eixo, eixoId, mc, corridorRadius);
            }

            int count = 0;
            // Extents start inverted; maxX >= minX only becomes true once at least one vertex is
            // seen, which the zoom check relies on.
            double minX = double.MaxValue,
                   minY = double.MaxValue,
                   maxX = double.MinValue,
                   maxY = double.MinValue;
            try
            {
                // The command is registered with CommandFlags.Session, so the document must be
                // locked explicitly before writing to its database.
                using (doc.LockDocument())
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    var db = doc.Database;
                    var bt = (BlockTable)tr.GetObject(db.BlockTableId, OpenMode.ForRead);
                    var btr = (BlockTableRecord)tr.GetObject(
                        bt[BlockTableRecord.ModelSpace], OpenMode.ForWrite);

                    foreach (var curve in mc.Curves)
                    {
                        // The layer is chosen from each feature's OSM properties and ensured once
                        // per feature, then shared by all of that feature's elements.
                        string layer = AresGeo.EnsureLayer(
                            db, tr, OverpassQuery.LayerFor(curve.Properties), 0);
                        foreach (var ce in curve.CurveElements)
                        {
                            var id = AresCurveConvert.AppendTo(ce, btr, tr);
                            ((Entity)tr.GetObject(id, OpenMode.ForWrite)).Layer = layer;
                            count++;
                            foreach (var v in ce.Vertices)
                            {
                                if (v.X < minX) minX = v.X;
                                if (v.Y < minY) minY = v.Y;
                                if (v.X > maxX) maxX = v.X;
                                if (v.Y > maxY) maxY = v.Y;
                            }
                        }
                    }

                    // Acesso geometry is appended after the ways but does not widen the zoom
                    // extents.
                    if (acessos != null && acessos.Count > 0)
                    {
                        string acessoLayer = AresGeo.EnsureLayer(
                            db, tr, AcessoLayer, 1);
                        foreach (var ce in acessos.ToCurve().CurveElements)
                        {
                            var id = AresCurveConvert.AppendTo(ce, btr, tr);
                            ((Entity)tr.GetObject(id, OpenMode.ForWrite)).Layer = acessoLayer;
                        }
                    }

                    tr.Commit();
                }
                Teigha.ApplicationServices.Core.Application.UpdateScreen();
                // The zoom runs only after commit and a screen update, and only when something was
                // drawn.
                if (count > 0 && maxX >= minX)
                    AresGeo.ZoomTo(ed, minX, minY, maxX, maxY);
                ed.WriteMessage($"\nDrew {count} OSM way(s) across {mc.Curves.Count} feature(s)" +
                    (acessos != null && acessos.Count > 0 ? $" + {acessos.Count} acesso(s)" : "") + ".");
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("\nDraw failed: " + ex.Message);
            }
        }

        /// <summary>Run <see cref="AcessoFeeder"/> against the fetched corridor, show the
        /// review dialog, and — unless the review is cancelled — stamp the kept set onto the
        /// eixo's extension dictionary. Returns the set, or null if cancelled. The eixo entity
        /// stays open for WRITE only across the single transaction below; the actual
        /// extension-dictionary write is delegated to <see cref="EixoStores.SaveAcessos"/>.</summary>
        private static AcessoSet FeedReviewAndPersist(
            Document doc, Editor ed, CurveElement eixo, ObjectId eixoId,
            MultiCurve corridor, double radius)
        {
            // Thresholds scale with the corridor half-width but have floors: a radius of 10 gives
            // JunctionThreshold 5 and LegLength 8, and a radius of 40 gives 20 and 10.
            var opts = new AcessoFeederOptions
            {
                JunctionThreshold = Math.Max(radius * 0.5, 2),
                LegLength = Math.Max(radius * 0.25, 8)
            };
            var result = AcessoFeeder.Feed(eixo, corridor, opts);
            foreach (var line in result.Log)
                ed.WriteMessage("\n  · " + line);
            // The "dropped" figure is the number of log lines, the same lines echoed just above.
            ed.WriteMessage($"\nFeeder: {result.Count} acesso(s) detected, {result.Log.Count} dropped.");

            List<AcessoFlow> kept = null;
            using (var review = new AcessosReviewForm(result.Acessos, result.Log))
            {
                Application.ShowModalDialog(review);
                if (review.DialogResult == System.Windows.Forms.DialogResult.OK) kept = review.Result;
            }
            // kept is null only when the review is not confirmed with OK; confirming with an empty
            // list still persists an empty set.
            if (kept == null)
            {
                ed.WriteMessage("\nAcessos review cancelled — not persisted.");
                return null;
            }

            // The reviewed flows are copied into a fresh set, and that set is both persisted and
            // returned for drawing.
            var merged = new AcessoSet();
            foreach (var f in kept) merged.Add(f);

            try
            {
                using (doc.LockDocument())
                using (var tr = doc.Database.TransactionManager.StartTransaction())
                {
                    // Acessos and properties are saved in one transaction, so both records commit
                    // together or not at all. The properties are loaded after the acessos are
                    // saved so MirrorToEixo can update them from the kept set.
                    var ent = (Entity)tr.GetObject(eixoId, OpenMode.ForWrite);
                    EixoStores.SaveAcessos(ent, tr, merged);
                    EixoProperties ptrs = EixoStores.LoadProperties(ent, tr);
                    merged.MirrorToEixo(ptrs);
                    EixoStores.SaveProperties(ent, tr, ptrs);
                    tr.Commit();
                }
                ed.WriteMessage($"\nPersisted {merged.Count} acesso(s) on the alignment.");
            }
            catch (System.Exception ex)
            {
                ed.WriteMessage("\nAcessos persist failed: " + ex.Message);
            }
            // The set is returned even when persisting failed, so the acessos are still drawn.
            return merged;
        }

        private static string BuildBboxFilter(Document doc, Editor ed, string cs, OsmAreaMode mode)
        {
            double minX, minY, maxX, maxY;
            // Rectangle mode uses two picked points; any other non-alignment mode uses the current
            // view's centre, width and height.
            if (mode == OsmAreaMode.Rectangle)
            {
                var a = ed.GetPoint("\nFirst corner: ");
                if (a.Status != PromptStatus.OK) return null;
                var opts = new PromptCornerOptions("\nOpposite corner: ", a.Value);
                var b = ed.GetCorner(opts);
                if (b.Status != PromptStatus.OK) return null;
                // Min/max ordering makes the box independent of which corner the user picked
                // first.
                minX = Math.Min(a.Value.X, b.Value.X);
                maxX = Math.Max(a.Value.X, b.Value.X);
                minY = Math.Min(a.Value.Y, b.Value.Y);
                maxY = Math.Max(a.Value.Y, b.Value.Y);
            }
            else
            {
                using (var view = ed.GetCurrentView())
                {
                    double cx = view.CenterPoint.X, cy = view.CenterPoint.Y;
                    minX = cx - view.Width / 2.0;
                    maxX = cx + view.Width / 2.0;
                    minY = cy - view.Height / 2.0;
                    maxY = cy + view.Height / 2.0;
                }
            }

            // The south-west and north-east corners are converted separately, and min/max is
            // applied again to build the south,west,north,east order. For example, corners
            // converting to (-23.1, -46.5) and (-22.9, -46.3) yield "-23.1,-46.5,-22.9,-46.3".
            if (!ToLatLon(cs, minX, minY, out double s, out double w) ||
                !ToLatLon(cs, maxX, maxY, out double n, out double e))
            {
                ed.WriteMessage("\nCoordinate conversion failed — review the coordinate system.");
                return null;
            }
            return string.Join(",", F(Math.Min(s, n)), F(Math.Min(w, e)),
                F(Math.Max(s, n)), F(Math.Max(w, e)));
        }

        /// <summary>Pick the alignment that seeds an OSM corridor and build an Overpass
        /// <c>(around:r,lat,lon,...)</c> filter from its vertices, reusing the same
        /// CurveElement the feeder runs against. Returns null when the radius or selection
        /// is unusable.</summary>
        private static string BuildCorridorFilter(
            Document doc, Editor ed, string cs, double radius, out CurveElement eixo, out ObjectId eixoId)
        {
            eixo = null;
            eixoId = ObjectId.Null;
            // A non-positive half-width would produce an empty Overpass radius and a degenerate
            // tessellation step, so it is rejected before any prompt.
            if (radius <= 0)
            {
                ed.WriteMessage("\nCorridor half-width must be > 0.");
                return null;
            }

            var po = new PromptEntityOptions("\nSelect the alignment for the OSM corridor: ");
            po.SetRejectMessage("\nMust be a curve.");
            // Passing false for the exact-match argument also accepts classes derived from Curve,
            // such as polylines and arcs.
            po.AddAllowedClass(typeof(Teigha.DatabaseServices.Curve), false);
            var r = ed.GetEntity(po);
            if (r.Status != PromptStatus.OK) return null;

            CurveElement ce;
            using (doc.LockDocument())
            using (var tr = doc.Database.TransactionManager.StartTransaction())
            {
                // The curve is read while the document is locked; the same CurveElement is later
                // handed to the acesso feeder.
                ce = AresCurveConvert.FromObjectId(r.ObjectId, tr);
                tr.Commit();
            }
            if (ce == null || !ce.IsValid)
            {
                ed.WriteMessage("\nCould not read the alignment.");
                return null;
            }

            eixo = ce;
            eixoId = r.ObjectId;
            // The tessellation step is half the radius, but never below 2: a radius of 10 gives a
            // 5-unit step, and a radius of 3 gives 2.
            var dense = ce.TesselateBySegmentLength(radius > 4 ? radius / 2.0 : 2.0);

            // The result has the shape "around:10,lat1,lon1,lat2,lon2,…", with the radius first
            // and then one lat,lon pair per densified vertex.
            var sb = new System.Text.StringBuilder("around:");
            sb.Append(F(radius));
            int count = 0;
            foreach (var v in dense.Vertices)
            {
                if (!ToLatLon(cs, v.X, v.Y, out double lat, out double lon))
                {
                    ed.WriteMessage("\nCoordinate conversion failed — review the coordinate system.");
                    return null;
                }
                sb.Append(',').Append(F(lat)).Append(',').Append(F(lon));
                count++;
            }
            // A corridor needs at least two points; with fewer, null is returned without a
            // message.
            return count >= 2 ? sb.ToString() : null;
        }

        private static bool ToLatLon(string cs, double x, double y, out double lat, out double lon) =>
            CoordinateConverter.ProjectedToLatLng(cs, x, y, out lat, out lon);

        private static bool ProjectMultiCurve(MultiCurve mc, string cs, out string error)
        {
            error = null;
            foreach (var curve in mc.Curves)
                foreach (var ce in curve.CurveElements)
                    if (!AresGeo.ConvertToProjected(ce, cs, out error))
                        return false;
            return true;
        }

        /// <summary>
        /// Invariant culture keeps the decimal separator as a dot in any locale, and the format
        /// rounds to at most seven decimals while dropping trailing zeros: 12.50 becomes "12.5" and
        /// -23.123456789 becomes "-23.1234568".
        /// </summary>
        private static string F(double v) => v.ToString("0.#######", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>Extension-dictionary JSON storage shared by every eixo feature. Each stored
        /// value is one Xrecord under the eixo's extension dictionary, holding the JSON split into
        /// 255-char chunks in group code 1.</summary>
        private static class EixoStores
        {
            private const string AcessosKey = "ELBEREL_EIXO_ACESSOS";
            private const string PropertiesKey = "ELBEREL_EIXO_PROPERTIES";
            /// <summary>
            /// Each group-code-1 string holds at most 255 characters, so longer JSON is split
            /// across several TypedValues.
            /// </summary>
            private const int ChunkLen = 255;

            /// <summary>
            /// A null set is stored as the JSON of an empty set, so the record always exists after
            /// a save.
            /// </summary>
            public static void SaveAcessos(Entity ent, Transaction tr, AcessoSet set) =>
                WriteJson(ent, tr, AcessosKey, (set ?? new AcessoSet()).ToCapJson(false));

            /// <summary>
            /// JSON stored under PropertiesKey takes priority. When it is missing or empty,
            /// properties are rebuilt from the entity's XData, one string per registered
            /// application name.
            /// </summary>
            public static EixoProperties LoadProperties(Entity ent, Transaction tr)
            {
                string json = ReadJson(ent, tr, PropertiesKey);
                if (!string.IsNullOrEmpty(json)) return EixoProperties.FromJson(json);
                var dict = new Dictionary<string, object>();
                foreach (var kv in AllXData(ent)) dict[kv.Key] = kv.Value;
                return EixoProperties.FromProperties(dict);
            }

            public static void SaveProperties(Entity ent, Transaction tr, EixoProperties eixo) =>
                WriteJson(ent, tr, PropertiesKey, eixo?.ToJson() ?? "{}");

            private static string ReadJson(Entity ent, Transaction tr, string key)
            {
                // No extension dictionary or no entry for the key returns null; an entry with no
                // data returns an empty string.
                if (ent.ExtensionDictionary.IsNull) return null;
                var dict = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForRead);
                if (!dict.Contains(key)) return null;
                var xr = (Xrecord)tr.GetObject(dict.GetAt(key), OpenMode.ForRead);
                var sb = new System.Text.StringBuilder();
                if (xr.Data != null)
                {
                    var enumerator = xr.Data.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var tv = enumerator.Current;
                        // DxfCode.Text is group code 1, matching what ChunkToBuffer writes, so the
                        // chunks are concatenated back in stored order.
                        if (tv.TypeCode == 1)
                            sb.Append(tv.Value as string);
                    }
                }
                return sb.ToString();
            }

            private static void WriteJson(Entity ent, Transaction tr, string key, string json)
            {
                if (ent.ExtensionDictionary.IsNull)
                {
                    // Creating an extension dictionary needs write access, so a read-only entity
                    // is upgraded first.
                    if (!ent.IsWriteEnabled) ent.UpgradeOpen();
                    ent.CreateExtensionDictionary();
                }
                var dict = (DBDictionary)tr.GetObject(ent.ExtensionDictionary, OpenMode.ForWrite);
                if (dict.Contains(key))
                {
                    // An existing record is rewritten in place rather than replaced, so the
                    // dictionary keeps one Xrecord per key.
                    var existing = (Xrecord)tr.GetObject(dict.GetAt(key), OpenMode.ForWrite);
                    existing.Data = ChunkToBuffer(json);
                }
                else
                {
                    var xr = new Xrecord { Data = ChunkToBuffer(json) };
                    dict.SetAt(key, xr);
                    tr.AddNewlyCreatedDBObject(xr, true);
                }
            }

            private static ResultBuffer ChunkToBuffer(string json)
            {
                json = json ?? "";
                var rb = new ResultBuffer();
                // A 600-character string becomes chunks of 255, 255 and 90 characters.
                for (int i = 0; i < json.Length; i += ChunkLen)
                    rb.Add(new TypedValue((int)DxfCode.Text,
                        json.Substring(i, Math.Min(ChunkLen, json.Length - i))));
                // Empty JSON still gets one empty text value, so the Xrecord is never written
                // without data.
                if (json.Length == 0) rb.Add(new TypedValue((int)DxfCode.Text, ""));
                return rb;
            }

            private static Dictionary<string, string> AllXData(Entity ent)
            {
                // Application names are matched case-insensitively. Only the first ASCII string
                // after each name is kept, and strings before any name are ignored.
                var found = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                if (ent == null) return found;
                using (var rb = ent.XData)
                {
                    if (rb == null) return found;
                    string current = null;
                    var enumerator = rb.GetEnumerator();
                    while (enumerator.MoveNext())
                    {
                        var tv = enumerator.Current;
                        if (tv.TypeCode == (int)DxfCode.ExtendedDataRegAppName)
                        {
                            current = tv.Value as string;
                            continue;
                        }
                        if (tv.TypeCode == (int)DxfCode.ExtendedDataAsciiString && current != null && !found.ContainsKey(current))
                            found[current] = tv.Value as string ?? "";
                    }
                }
                return found;
            }
        }
    }
}
