using System;
using ElbeRel.Core.Coordinates;
using ElbeRel.Core.Projects;
using Geometry;
using Teigha.DatabaseServices;
using Teigha.EditorInput;
using Teigha.Geometry;

namespace ElbeRel.Ares
{
    /// <summary>Shared pieces of the geo commands: gate + failure dialog, the drawing's project,
    /// layers, zoom and lon/lat -> projected conversion.</summary>
    public static class AresGeo
    {
        /// <summary>Runs the command body behind the licence gate; a failure is shown in a dialog.</summary>
        public static void Guard(string cmd, Action body)
        {
            if (!AresLicense.Allow(cmd)) return;
            try { body(); }
            catch (Exception ex)
            {
                try
                {
                    ElbeRel.Core.Styles.ElbeRelDialog.ShowOk(cmd + " failed: " + ex.Message, "ElbeRel",
                        ElbeRel.Core.Styles.ElbeRelDialog.DialogType.Error);
                }
                catch { /* even an error dialog must not throw out of a command */ }
            }
        }

        /// <summary>The project of the active drawing.</summary>
        public static Project Project() => new Project(new AresProjectHost());

        public static string EnsureLayer(Database db, Transaction tr, string name, int aci) =>
            AresLayers.Ensure(db, tr, name, aci);

        /// <summary>Centres the current view on the box, with a 5% margin.</summary>
        public static void ZoomTo(Editor ed, double minX, double minY, double maxX, double maxY)
        {
            using (ViewTableRecord view = ed.GetCurrentView())
            {
                view.CenterPoint = new Point2d((minX + maxX) / 2, (minY + maxY) / 2);
                view.Width = Math.Max(maxX - minX, 1e-6) * 1.05;
                view.Height = Math.Max(maxY - minY, 1e-6) * 1.05;
                ed.SetCurrentView(view);
            }
        }

        /// <summary>Vertices read as X = longitude, Y = latitude become projected coordinates of
        /// <paramref name="cs"/>, in place; false with the converter's note on the first failure.</summary>
        public static bool ConvertToProjected(CurveElement ce, string cs, out string error)
        {
            error = null;
            for (int i = 0; i < ce.Vertices.Count; i++)
            {
                Vertex v = ce.Vertices[i];
                CoordinateConverter.ConvertResult r = CoordinateConverter.LatLngToProjected(cs, v.Y, v.X);
                if (!r.Ok)
                {
                    error = r.Note;
                    return false;
                }
                ce.Vertices[i] = new Vertex(r.X, r.Y, v.B);
            }
            return true;
        }
    }
}
