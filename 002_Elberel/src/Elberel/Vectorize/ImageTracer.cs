using System;
using System.Collections.Generic;
using System.IO;
using Geometry;
using Point = OpenCvSharp.Point;
using Size = OpenCvSharp.Size;
using OpenCvSharp;

namespace ElbeRel.Vectorize;

/// <summary>
/// One filled shape: outer boundary and 0..n interior holes. Coordinates are in drawing units.
/// </summary>
public sealed class TraceRegion
{
    public CurveElement Outer = default!;
    public System.Collections.Generic.List<CurveElement> Holes = new(); // absolute-coordinate rings
    public byte R, G, B; // fill colour (1-colour mode = black)
}

public sealed class TraceOptions
{
    /// Drawing width to map the image onto (e.g. B drawing width in inches).
    public double TargetWidth = 1.0;
    /// 1 = monochrome threshold; >1 = K-means quantize into this many colours.
    public int ColorCount = 1;
    /// Contour simplification epsilon as a fraction of the image diagonal.
    public double EpsilonFraction = 0.004;
    /// Drop fills smaller than this (noise speckles).
    public double MinAreaFraction = 0.0002; // fraction of image area
    public int CloseKernel = 0; // 0 = off; else morphological close to bridge gaps before contouring
}

/// <summary>
/// Raster image → vector fills via OpenCvSharp. Thresholds or colour-quantizes
/// the image, takes filled-region contours at the hierarchy level (outer boundary + holes), and emits
/// each as a closed polygon CurveElement.
/// </summary>
public static class ImageTracer
{
    public static List<TraceRegion> Trace(string imagePath, TraceOptions? opts = null)
    {
        if (string.IsNullOrWhiteSpace(imagePath) || !File.Exists(imagePath))
            throw new FileNotFoundException("Image not found.", imagePath);
        opts ??= new TraceOptions();
        OpenCvNativeLoader.EnsureLoaded(); // provision + bind OpenCV native if this is a fresh install

        using var src = Cv2.ImRead(imagePath, ImreadModes.Color);
        if (src.Empty()) throw new InvalidOperationException("Could not decode image: " + imagePath);

        int w = src.Width, h = src.Height;
        double scale = opts.TargetWidth / w; // image pixel → drawing unit
        double eps = Math.Max(1.0, opts.EpsilonFraction * Math.Sqrt((double)w * w + (double)h * h));
        double minArea = opts.MinAreaFraction * (w * (double)h);

        var maskColorPairs = opts.ColorCount <= 1
            ? BuildMonoMask(src)                       // (mask, black)
            : BuildColorMasks(src, opts.ColorCount);   // list of (mask, rgb)

        var regions = new List<TraceRegion>();
        foreach (var cm in maskColorPairs)
        {
            using (cm.Mask)
                regions.AddRange(TraceMask(cm.Mask, cm.R, cm.G, cm.B, h, scale, eps, minArea, opts));
        }
        return regions;
    }

    private struct ColorMask
    {
        public Mat Mask;
        public byte R, G, B;
        public ColorMask(Mat mask, byte r, byte g, byte b) { Mask = mask; R = r; G = g; B = b; }
    }

    // ---- masks -------------------------------------------------------------------------------

    private static List<ColorMask> BuildMonoMask(Mat src)
    {
        using var gray = new Mat();
        Cv2.CvtColor(src, gray, ColorConversionCodes.BGR2GRAY);
        var bw = new Mat();
        // Otsu threshold; dark ink becomes foreground (fill mode draws ink).
        Cv2.Threshold(gray, bw, 0, 255, ThresholdTypes.BinaryInv | ThresholdTypes.Otsu);
        // Fill mode a browser-pasted B plan = black ink; invert so ink becomes the fill region.
        return new List<ColorMask> { new ColorMask(bw, 0, 0, 0) };
    }

    private static List<ColorMask> BuildColorMasks(Mat src, int k)
    {
        // K-means in colour space.
        int n = src.Rows * src.Cols;
        using var data = src.Reshape(1, n);
        using var f = new Mat();
        using var labels = new Mat();
        using var centers = new Mat();
        data.ConvertTo(f, MatType.CV_32F);
        Cv2.Kmeans(f, k, labels, new TermCriteria(CriteriaTypes.Eps | CriteriaTypes.MaxIter, 10, 1.0),
                   attempts: 3, KMeansFlags.PpCenters, centers);

        using var labels2d = labels.Reshape(1, src.Rows);
        // Border-dominant cluster = background colour (sheet/paper edges always belong to it).
        int bgCluster = DominantBorderCluster(labels2d, k);

        var result = new List<ColorMask>();
        for (int i = 0; i < k; i++)
        {
            if (i == bgCluster) continue;
            var mask = new Mat();
            Cv2.InRange(labels2d, new Scalar(i), new Scalar(i), mask);
            // centers: CV_32F, col0 = B,col1 = G,col2 = R
            byte b = Clamp(centers.At<float>(i, 0));
            byte g = Clamp(centers.At<float>(i, 1));
            byte r = Clamp(centers.At<float>(i, 2));
            result.Add(new ColorMask(mask, r, g, b));
        }
        return result;
    }

    private static int DominantBorderCluster(Mat labels2d, int k)
    {
        int rows = labels2d.Rows, cols = labels2d.Cols;
        var votes = new int[k];
        for (int x = 0; x < cols; x++) { votes[labels2d.At<int>(0, x)]++; votes[labels2d.At<int>(rows - 1, x)]++; }
        for (int y = 0; y < rows; y++) { votes[labels2d.At<int>(y, 0)]++; votes[labels2d.At<int>(y, cols - 1)]++; }
        int best = 0;
        for (int i = 1; i < k; i++) if (votes[i] > votes[best]) best = i;
        return best;
    }

    // ---- contours ---------------------------------------------------------------------------

    private static IEnumerable<TraceRegion> TraceMask(Mat mask, byte r, byte g, byte b,
        int imgHeight, double scale, double eps, double minArea, TraceOptions opts)
    {
        if (opts.CloseKernel > 0)
        {
            using var k = Cv2.GetStructuringElement(MorphShapes.Ellipse, new Size(opts.CloseKernel, opts.CloseKernel));
            Cv2.MorphologyEx(mask, mask, MorphTypes.Close, k);
        }

        Cv2.FindContours(mask, out Point[][] contours, out HierarchyIndex[] hier,
                         RetrievalModes.CComp, ContourApproximationModes.ApproxSimple);

        var regions = new List<TraceRegion>();
        if (contours is null) return regions;

        for (int i = 0; i < contours.Length; i++)
        {
            // Top-level only (outer boundary). Children (holes) are attached below.
            if (hier[i].Parent != -1) continue;
            if (Math.Abs(Cv2.ContourArea(contours[i])) < minArea) continue;

            var region = new TraceRegion { R = r, G = g, B = b, Outer = LoopFromContour(contours[i], eps, imgHeight, scale) };
            // Children = holes.
            int child = hier[i].Child;
            while (child != -1)
            {
                if (Math.Abs(Cv2.ContourArea(contours[child])) >= minArea)
                    region.Holes.Add(LoopFromContour(contours[child], eps, imgHeight, scale));
                child = hier[child].Next;
            }
            if (region.Outer is not null && region.Outer.Vertices.Count >= 3) regions.Add(region);
        }
        return regions;
    }

    /// Simplify a contour and convert image pixels → drawing units with Y flipped (image Y-down → CAD Y-up).
    private static CurveElement LoopFromContour(Point[] contour, double eps, int imgHeight, double scale)
    {
        var straight = Cv2.ApproxPolyDP(contour, eps, closed: true);
        if (straight is null || straight.Length < 3) straight = contour;

        var el = new CurveElement();
        foreach (var p in straight)
        {
            double x = p.X * scale;
            double y = (imgHeight - p.Y) * scale; // flip vertical
            el.AppendVertXYB(x, y, 0.0);
        }
        el.AppendVertXYB(el.FirstVertex.X, el.FirstVertex.Y, 0.0); // closed: last vertex = first
        return el;
    }

    private static byte Clamp(double v) => (byte)Math.Round(Math.Max(0, Math.Min(255, v)));
}
