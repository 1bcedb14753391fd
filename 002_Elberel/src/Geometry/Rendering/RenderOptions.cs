/*
 * Settable colours, pixel sizes and on/off switches that GeometryRenderer draws with, each with a
 * default for a dark background.
 */
using System.Drawing;

namespace Geometry.Rendering
{
    /// <summary>Colours, sizes and switches that GeometryRenderer draws with (dark CAD-like background).</summary>
    public class RenderOptions
    {
        /// <summary>
        /// Six default curve colours; assigning a new array replaces the whole palette at once.
        /// </summary>
        public Color[] PaletteCurves { get; set; } =
        {
            Color.FromArgb(0, 102, 204), Color.FromArgb(204, 0, 0), Color.FromArgb(0, 153, 83),
            Color.FromArgb(204, 102, 0), Color.FromArgb(102, 0, 204), Color.FromArgb(0, 153, 153)
        };
        public Color BackgroundColor { get; set; } = Color.FromArgb(33, 40, 48);
        public bool DrawAxes { get; set; } = true;
        public Color AxisColor { get; set; } = Color.FromArgb(70, 80, 90);
        public float CurveLineWidthPx { get; set; } = 1.5f;
        public bool DrawVertexMarkers { get; set; } = true;
        public Color VertexMarkerColor { get; set; } = Color.FromArgb(170, 170, 170);
        public float VertexMarkerRadiusPx { get; set; } = 2f;
        public Color PointColor { get; set; } = Color.FromArgb(240, 240, 240);
        public float PointMarkerRadiusPx { get; set; } = 3f;
        public Color ProbeOriginColor { get; set; } = Color.Magenta;
        public Color ProbeFootColor { get; set; } = Color.FromArgb(0, 160, 0);
        public Color ProbeHitColor { get; set; } = Color.FromArgb(230, 120, 0);
        public Color ProbeInsideColor { get; set; } = Color.FromArgb(0, 160, 0);
        public Color ProbeOutsideColor { get; set; } = Color.FromArgb(200, 0, 0);
        public float ProbeMarkerRadiusPx { get; set; } = 5f;
        public float ProbeLineWidthPx { get; set; } = 1.5f;
        public bool DrawProbeLabels { get; set; } = true;
        /// <summary>
        /// SystemFonts.DefaultFont returns a font shared by the system, so this default should not
        /// be disposed through the options.
        /// </summary>
        public Font LabelFont { get; set; } = SystemFonts.DefaultFont;
        /// <summary>
        /// Alpha 200 of 255 makes the label background a mostly opaque near-black.
        /// </summary>
        public Color LabelBgColor { get; set; } = Color.FromArgb(200, 20, 20, 20);
        public Color LabelColor { get; set; } = Color.White;
    }
}
