using System;
using System.Globalization;
using System.Windows.Forms;

namespace ElbeRel
{
    /// <summary>The Street View palette: one modeless window holding the <see cref="StreetViewControl"/>, opened when a command needs it.</summary>
    public class StreetViewPalette : Form
    {
        private static StreetViewPalette _instance;
        private readonly StreetViewControl _view = new StreetViewControl { Dock = DockStyle.Fill };

        /// <summary>The open palette; the first use opens it.</summary>
        public static StreetViewPalette Instance
        {
            get
            {
                if (_instance == null || _instance.IsDisposed)
                {
                    _instance = new StreetViewPalette();
                    Teigha.ApplicationServices.Application.ShowModelessDialog(_instance);
                }
                return _instance;
            }
        }

        private StreetViewPalette()
        {
            Text = "Street View";
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            ClientSize = _view.Size;
            Controls.Add(_view);
            FormClosed += (s, e) => { if (_instance == this) _instance = null; };
        }

        /// <summary>Shows the view at "lat,lon" (invariant culture) looking along the heading.</summary>
        public void NavigateTo(string latLon, double headingDeg)
        {
            var parts = (latLon ?? "").Split(',');
            var inv = CultureInfo.InvariantCulture;
            if (parts.Length == 2 && double.TryParse(parts[0].Trim(), NumberStyles.Float, inv, out double lat)
                && double.TryParse(parts[1].Trim(), NumberStyles.Float, inv, out double lon))
                _view.ShowView(lat, lon, headingDeg);
        }

        public void SetDriveState(bool driving) => _view.SetDriveState(driving);

        public void DriveTo(double x, double y, double? heading) => _view.DriveTo(x, y, heading);
    }
}
