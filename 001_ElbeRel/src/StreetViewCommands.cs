/*
 * Provides editor commands that link drawing points to a Street View palette and the direction
 * arrow. CCSTREETVIEW_PICK resolves a coordinate system once, then loops over picked points. For
 * each point it derives a heading from the curve returned by LoadEixo, converts the point to
 * latitude and longitude, places the arrow and navigates the palette. The remaining commands read
 * comma-separated numbers from the USERS1, USERS2 or USERS4 string system variables with invariant
 * culture. They forward the values to the palette or the arrow.
 */
using System;
using System.Globalization;
using System.Windows.Forms;
using ElbeRel;
using Teigha.ApplicationServices;
using Teigha.EditorInput;
using Teigha.Geometry;
using Teigha.Runtime;
using Application = Teigha.ApplicationServices.Core.Application;

namespace ElbeRel
{
    public class StreetViewCommands
    {
        [CommandMethod("CCSTREETVIEW_PICK")]
        public void StreetViewPick()
        {
            Document doc = Application.DocumentManager.MdiActiveDocument;
            if (doc == null) return;

            var ed = doc.Editor;

            var project = new ElbeRel.Core.Projects.Project(new Ares.AresProjectHost());

            // If this lookup is empty, the converter dialog is shown modally and the lookup is
            // repeated with the first flag false. A second empty result ends the command.
            string cs = project.GetCoordinateSystem(out _, true, false, true, true, true);
            if (string.IsNullOrEmpty(cs))
            {
                using (var dlg = new ConverterForm(null, project))
                    Teigha.ApplicationServices.Application.ShowModalDialog(dlg);
                cs = project.GetCoordinateSystem(out _, false, false, true, true, true);
                if (string.IsNullOrEmpty(cs))
                {
                    ed.WriteMessage("\nNo coordinate system chosen — Street View pick cancelled.");
                    return;
                }
            }
            StreetViewControl.SessionCs = cs;

            var eixo = project.LoadEixo();   // may be null — graceful heading 0 fallback

            var inv = CultureInfo.InvariantCulture;
            while (true)
            {
                // Each accepted pick moves the arrow and the palette. Esc or any other non-OK
                // status ends the loop.
                var pp = ed.GetPoint("\nPick a point (Esc to finish): ");
                if (pp.Status != PromptStatus.OK) break;

                double projX = pp.Value.X;
                double projY = pp.Value.Y;
                double heading = 0.0;
                if (eixo != null)
                {
                    // The heading is the angle along the curve at the perpendicular closest point.
                    // With no curve or no such point it stays 0, which is north.
                    var pOnCurve = eixo.PerpendicularClosestOne(
                        new Geometry.Point(projX, projY), 0.0);
                    var pParams = pOnCurve?.ParametersOnCurveAt(0);
                    if (pParams != null)
                        heading = AngleRadToDegStreetView(pParams.AngleAlongLine);
                }

                double lat, lon;
                if (!project.ProjectedToLatLng(
                        cs, projX, projY, out lat, out lon))
                {
                    ed.WriteMessage($"\nConvert failed at ({projX:F3},{projY:F3}) cs={cs}");
                    // A failed conversion skips only this pick, and the prompt repeats.
                    continue;
                }

                StreetViewArrow.ShowAt(new Teigha.Geometry.Point3d(projX, projY, 0));
                // Skipping heading 0 changes nothing, because ShowAt already points the arrow the
                // way UpdateHeading(0) would.
                if (heading != 0.0)
                    StreetViewArrow.UpdateHeading(heading);

                // Invariant formatting keeps the decimal separator a point, so the comma stays the
                // only separator between latitude and longitude.
                StreetViewPalette.Instance?.NavigateTo(
                    lat.ToString(inv) + "," + lon.ToString(inv), heading);
            }
        }

        /// <summary>
        /// Converts a math angle in radians, counterclockwise from +X, into a compass heading in
        /// degrees clockwise from north, wrapped into [0, 360). 0 gives 90, PI/2 gives 0, and PI
        /// gives -90, which wraps to 270.
        /// </summary>
        static double AngleRadToDegStreetView(double angleRad)
        {
            double deg = (90.0 - angleRad * 180.0 / Math.PI) % 360.0;
            return deg < 0 ? deg + 360.0 : deg;
        }

        [CommandMethod("CCSTREETVIEW_DRIVE_BEGIN")]
        public void DriveBegin()
        {
            StreetViewPalette.Instance?.SetDriveState(true);
        }

        [CommandMethod("CCSTREETVIEW_DRIVE_END")]
        public void DriveEnd()
        {
            StreetViewPalette.Instance?.SetDriveState(false);
        }

        [CommandMethod("CCSTREETVIEW_DRIVE_TO")]
        public void DriveTo()
        {
            // Expects "x,y" or "x,y,heading". Any unparsable x or y returns silently. Parts beyond
            // the third are ignored, whereas TryParseCoords rejects them.
            string users1 = Application.GetSystemVariable("USERS1") as string ?? "";
            string[] parts = users1.Split(',');
            if (parts.Length < 2) return;
            var inv = System.Globalization.CultureInfo.InvariantCulture;
            if (!double.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, inv, out double destX)) return;
            if (!double.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, inv, out double destY)) return;
            double? destHeading = null;
            if (parts.Length >= 3 && double.TryParse(parts[2].Trim(), System.Globalization.NumberStyles.Float, inv, out double h))
                destHeading = h;

            StreetViewPalette.Instance?.DriveTo(destX, destY, destHeading);
        }

        [CommandMethod("CCSTREETVIEWNAVIGATE")]
        public void NavigateFromUsers1()
        {
            // USERS1 goes to the palette unparsed, and only USERS2 is parsed as arrow x, y and an
            // optional heading. If USERS2 fails to parse, no arrow is shown, but navigation still
            // runs with heading 0.
            string coords = Application.GetSystemVariable("USERS1") as string ?? "";
            string arrow = Application.GetSystemVariable("USERS2") as string ?? "";
            ElbeRelPlugin.Log($" XXXXXXXXXXXXX USERS1='{coords}'");
            ElbeRelPlugin.Log($" XXXXXXXXXXXXX USERS2='{arrow}'");
            double arrowAng = 0.0;
            if (TryParseCoords(arrow, out double arrowX, out double arrowY, out double arrowAngVal))
            {
                arrowAng = arrowAngVal;
                StreetViewArrow.ShowAt(new Teigha.Geometry.Point3d(arrowX, arrowY, 0));
                if (arrowAng != 0.0)
                    StreetViewArrow.UpdateHeading(arrowAng);
            }

            ElbeRelPlugin.Log($" ZZZZZZZZZZZ coords='{coords}'");

            StreetViewPalette.Instance?.NavigateTo(coords, arrowAng);
        }

        [CommandMethod("CCSTREETVIEW_MOVEARROW")]
        public void MoveArrowFromUsers4()
        {
            string user4 = Application.GetSystemVariable("USERS4") as string ?? "";
            ElbeRelPlugin.Log($"[MOVEARROW] USERS4='{user4}'");
            if (TryParseCoords(user4, out double x, out double y, out double ang))
            {
                ElbeRelPlugin.Log($"[MOVEARROW] parsed x={x} y={y} ang={ang} — moving");
                // MoveTo does nothing unless an arrow is already shown. An angle of 0 keeps the
                // previous heading instead of resetting it to north.
                StreetViewArrow.MoveTo(new Teigha.Geometry.Point3d(x, y, 0));
                if (ang != 0.0)
                    StreetViewArrow.UpdateHeading(ang);
            }
            else
            {
                ElbeRelPlugin.Log($"[MOVEARROW] parse FAILED on '{user4}'");
            }
        }

        static bool TryParseCoords(string text, out double x, out double y, out double ang)
        {
            // Outputs are zeroed first, so a false result always leaves 0, 0, 0. Only two or three
            // parts are accepted; for example, "100.5, 200, 45" gives x=100.5, y=200 and ang=45.
            x = y = ang = 0.0;
            if (string.IsNullOrWhiteSpace(text)) return false;
            var parts = text.Split(',');
            if (parts.Length < 2 || parts.Length > 3) return false;

            var inv = CultureInfo.InvariantCulture;
            if (!double.TryParse(parts[0].Trim(), NumberStyles.Float, inv, out x)) return false;
            if (!double.TryParse(parts[1].Trim(), NumberStyles.Float, inv, out y)) return false;
            if (parts.Length == 3)
            {
                if (!double.TryParse(parts[2].Trim(), NumberStyles.Float, inv, out ang)) return false;
            }
            return true;
        }
    }
}
