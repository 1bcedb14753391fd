/*
 * Holds the current surface plus three independent groups of defaults, for TIN drawing, section
 * cuts and contours, each with its own layer, color and LandXML path. HasSurface gates Summary:
 * with no valid surface it returns a prompt, otherwise a one-line count of points, triangles and
 * elevation range.
 */
using System;
using System.Globalization;

namespace ElbeRel.Surfaces
{
    public sealed class SurfaceTinOptions
    {
        public string LayerName = "ELBEREL_TIN";
        public short ColorIndex = 8;
        public TinDrawMode DrawMode = TinDrawMode.Faces;
        public bool PromptBreaklines = true;
        public string LandXmlPath = "";
    }

    public sealed class SurfaceSectionOptions
    {
        public double VerticalExaggeration = 1.0;
        public bool ExactCrossings = true;
        public double SampleStep = 1.0;
        public string LayerName = "ELBEREL_SECTION";
        public short ColorIndex = 3;
        public string LandXmlPath = "";
    }

    public sealed class SurfaceContoursOptions
    {
        public double Interval = 1.0;
        public double BaseElevation = 0;
        public string LayerPrefix = "CONTOUR_";
        public short ColorIndex = 3;
        public string LandXmlPath = "";
    }

    /// <summary>
    /// Surface state: remembered layer/export defaults per concern and
    /// the current surface.
    /// </summary>
    public sealed class SurfaceSession
    {
        public Surface Surface;

        /// <summary>
        /// A surface that exists but fails IsValid counts as absent, so Summary never reads an
        /// invalid surface.
        /// </summary>
        public bool HasSurface { get => Surface != null && Surface.IsValid; }

        public string Summary()
        {
            if (!HasSurface) return "No surface yet — build from points, read from drawing, or load LandXML.";
            // ZRange fills z0 and z1 with the lowest and highest elevation.
            double z0, z1; Surface.ZRange(out z0, out z1);
            // Invariant culture keeps a period as the decimal separator in any locale; "0.##"
            // drops trailing zeros, so 5 prints as "5" and 12.5 as "12.5".
            return string.Format(CultureInfo.InvariantCulture,
                "Surface: {0} points · {1} triangles · Z {2:0.##} – {3:0.##}",
                Surface.DistinctVertexCount(), Surface.Triangles.Count, z0, z1);
        }

        /// <summary>
        /// Each group starts from the field defaults above and is changed apart from the others.
        /// </summary>
        public SurfaceTinOptions Tin = new SurfaceTinOptions();
        public SurfaceSectionOptions Section = new SurfaceSectionOptions();
        public SurfaceContoursOptions Contours = new SurfaceContoursOptions();
    }
}
