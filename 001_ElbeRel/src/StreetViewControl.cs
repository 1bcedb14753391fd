using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using ElbeRel.Core.Coordinates;
using ElbeRel.Core.Geo;
using Application = Teigha.ApplicationServices.Core.Application;

namespace ElbeRel
{
    /// <summary>
    /// The Street View pane of the palette. Google's Street View page cannot be reached here, so the pane shows the
    /// position, the heading and the Street View link in its place. Going to a typed place (what walking in the page
    /// does) reaches the drawing through the USERS mailboxes: USERS1 "lat,lon" + USERS2 "x,y,heading" and
    /// CCSTREETVIEWNAVIGATE, or while driving USERS1 "x,y,heading" and CCSTREETVIEW_DRIVE_TO; an arrival moves the
    /// arrow through USERS4 "x,y,heading" and CCSTREETVIEW_MOVEARROW. Drawing coordinates use <see cref="SessionCs"/>.
    /// </summary>
    public class StreetViewControl : UserControl
    {
        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        /// <summary>The drawing's coordinate system, set by CCSTREETVIEW_PICK.</summary>
        public static string SessionCs { get; set; } = "";

        private readonly Label lblPosition, lblHeading, lblDrive;
        private readonly LinkLabel lnkStreetView;
        private readonly TextBox txtGoTo, txtHeading;
        private readonly CheckBox chkDrive;
        private bool _driving;
        private double _heading;

        public StreetViewControl()
        {
            lblPosition = new Label { Name = "lblPosition", Text = "Position: -", Location = new Point(8, 8), AutoSize = true };
            lblHeading = new Label { Name = "lblHeading", Text = "Heading: -", Location = new Point(8, 30), AutoSize = true };
            lblDrive = new Label { Name = "lblDrive", Text = "Not driving", Location = new Point(8, 52), AutoSize = true };
            lnkStreetView = new LinkLabel { Name = "lnkStreetView", Location = new Point(8, 74), Size = new Size(400, 20) };
            lnkStreetView.LinkClicked += (s, e) => { try { System.Diagnostics.Process.Start(lnkStreetView.Text); } catch { } };
            var lblGoTo = new Label { Text = "Go to (lat,lon or map link):", Location = new Point(8, 106), AutoSize = true };
            txtGoTo = new TextBox { Name = "txtGoTo", Location = new Point(8, 126), Size = new Size(250, 22) };
            txtHeading = new TextBox { Name = "txtHeading", Location = new Point(264, 126), Size = new Size(60, 22), Text = "0" };
            var btnGo = new Button { Name = "btnGo", Text = "Go", Location = new Point(330, 125), Size = new Size(50, 24) };
            btnGo.Click += (s, e) => GoTo();
            chkDrive = new CheckBox { Name = "chkDrive", Text = "Drive", Location = new Point(8, 156), AutoSize = true };
            chkDrive.CheckedChanged += (s, e) => { if (chkDrive.Checked != _driving) Queue(chkDrive.Checked ? "CCSTREETVIEW_DRIVE_BEGIN" : "CCSTREETVIEW_DRIVE_END"); };
            Controls.AddRange(new Control[] { lblPosition, lblHeading, lblDrive, lnkStreetView, lblGoTo, txtGoTo, txtHeading, btnGo, chkDrive });
            Size = new Size(420, 190);
        }

        /// <summary>Shows the view at the position, looking along the heading (degrees clockwise from north).</summary>
        public void ShowView(double lat, double lon, double heading)
        {
            _heading = heading;
            lblPosition.Text = "Position: " + lat.ToString("0.0000000", Inv) + ", " + lon.ToString("0.0000000", Inv);
            lblHeading.Text = "Heading: " + heading.ToString("0.0", Inv) + "°";
            lnkStreetView.Text = GeoLinks.StreetViewBrowserUrl(lat, lon);
            txtHeading.Text = heading.ToString("0.##", Inv);
        }

        public void SetDriveState(bool driving)
        {
            _driving = driving;
            chkDrive.Checked = driving;
            lblDrive.Text = driving ? "Driving" : "Not driving";
        }

        /// <summary>Drives the view to the drawing point; the arrow follows (USERS4, CCSTREETVIEW_MOVEARROW).</summary>
        public void DriveTo(double x, double y, double? heading)
        {
            if (!CoordinateConverter.ProjectedToLatLng(SessionCs, x, y, out double lat, out double lon)) return;
            ShowView(lat, lon, heading ?? _heading);
            Application.SetSystemVariable("USERS4", Xy(x, y, _heading));
            Queue("CCSTREETVIEW_MOVEARROW");
        }

        private void GoTo()
        {
            string text = txtGoTo.Text.Trim();
            if (!GeoLinks.TryParseGMapsUrl(text, out double lat, out double lon, out _))
            {
                var parts = text.Split(',');
                if (parts.Length != 2 || !double.TryParse(parts[0].Trim(), NumberStyles.Float, Inv, out lat)
                    || !double.TryParse(parts[1].Trim(), NumberStyles.Float, Inv, out lon))
                { lblPosition.Text = "Position: cannot read \"" + text + "\""; return; }
            }
            double.TryParse(txtHeading.Text.Trim(), NumberStyles.Float, Inv, out double heading);
            var xy = CoordinateConverter.LatLngToProjected(SessionCs, lat, lon);
            if (!xy.Ok) { lblPosition.Text = "Position: no drawing coordinates (" + xy + ")"; return; }
            if (_driving)
            {
                Application.SetSystemVariable("USERS1", Xy(xy.X, xy.Y, heading));
                Queue("CCSTREETVIEW_DRIVE_TO");
            }
            else
            {
                Application.SetSystemVariable("USERS1", lat.ToString(Inv) + "," + lon.ToString(Inv));
                Application.SetSystemVariable("USERS2", Xy(xy.X, xy.Y, heading));
                Queue("CCSTREETVIEWNAVIGATE");
            }
        }

        private static string Xy(double x, double y, double heading) =>
            x.ToString(Inv) + "," + y.ToString(Inv) + "," + heading.ToString(Inv);

        private static void Queue(string command) =>
            Application.DocumentManager.MdiActiveDocument?.SendStringToExecute("\x1B\x1B" + command + " ", true, false, false);
    }
}
