namespace Geometry;

using System.Collections.Generic;
using System.Text;
using System.Linq;
using System.Globalization;
using System;
using Newtonsoft.Json.Linq;

/// <summary>
/// One element of the curve: ordered list of vertices (POLYLINE) where each
/// vertex carries the bulge of the segment that starts at it.
/// </summary>
public class CurveElement : ICurve, IGeometry
{
    // ---- JSON key literals ----
    internal const string K_OBJECT_TYPE = "Object";
    internal const string K_PROPERTIES = "Properties";
    internal const string K_COORDINATES = "Coordinates";
    internal const string V_OBJECT_CURVE_ELEMENT = "CurveElement";
    internal const string K_ID = "Id";
    internal const string K_RGBCOLOR = "RgbColor";

    /// <summary>Float precision used when comparing coordinates.</summary>
    public const double FloatPrecision = 0.000000001;

    // ---- property keys ----
    internal const string K_STATION_EQUATIONS = "StationEquations";
    internal const string K_LENGTH_INITIAL_VALUE_LITERAL = "LengthInitialValue";
    internal const string K_VELOCIDADE_DIRETRIZ = "VelocidadeDiretriz";
    internal const string K_VDM_VIA = "VDM";
    internal const string K_CURVE_FACTOR = "Curve.Factor";
    internal const string K_CURVE_INITIAL = "Curve.Initial";

    /// <summary>Parent curve of this element.</summary>
    public Curve Parent { get; set; }

    /// <summary>Vertices of this curve element.</summary>
    public List<Vertex> Vertices { get; set; } = new List<Vertex>();

    /// <summary>Properties (geometric or descriptive) of the curve element.</summary>
    public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();

    /// <summary>Appends a vertex (x, y, b) to the list of vertices.</summary>
    public void AppendVertXYB(double x, double y, double b = 0.0) => Vertices.Add(new Vertex(x, y, b));

    /// <summary>Resets (clears) all coordinates of this curve element.</summary>
    public void ResetCoordinates() => Vertices.Clear();

    /// <summary>Validity of the element: at least two vertices.</summary>
    public bool IsValid => Vertices.Count >= 2;

    // ---- reversal ----
    /// <summary>
    /// Reverses the direction of this curve element in place (vertices in
    /// reverse order, intermediate bulges negated).
    /// </summary>
    public CurveElement Reverse()
    {
        int n = Vertices.Count;
        if (n < 2) return this;

        var reversed = new List<Vertex>(n);
        for (int i = 0; i < n; i++)
        {
            Vertex src = Vertices[n - 1 - i];
            // the bulge of segment (i) now belongs to the next vertex and has
            // to be negated (the arc goes the other way).
            double newB = (i < n - 1) ? -Vertices[n - 2 - i].B : 0.0;
            reversed.Add(new Vertex(src.X, src.Y, newB));
        }
        Vertices = reversed;
        return this;
    }


    // ---- metric -----------------------------------------------------------
    /// <summary>Total length of the curve (lines + arcs).</summary>
    public double Length()
    {
        if (Vertices.Count < 2) return 0.0;
        double total = 0.0;
        for (int i = 0; i < Vertices.Count - 1; i++)
            total += SegmentLength(Vertices[i], Vertices[i + 1]);
        return total;
    }

    /// <summary>Length of the arc segments only.</summary>
    public double LengthArcs()
    {
        double total = 0.0;
        for (int i = 0; i < Vertices.Count - 1; i++)
            if (Vertices[i].B != 0.0) total += SegmentLength(Vertices[i], Vertices[i + 1]);
        return total;
    }

    /// <summary>Length of the straight segments only.</summary>
    public double LengthLines()
    {
        double total = 0.0;
        for (int i = 0; i < Vertices.Count - 1; i++)
            if (Vertices[i].B == 0.0) total += SegmentLength(Vertices[i], Vertices[i + 1]);
        return total;
    }

    /// <summary>Length of a single segment defined by two vertices (straight or arc).</summary>
    public static double SegmentLength(Vertex a, Vertex b)
    {
        double dx = b.X - a.X;
        double dy = b.Y - a.Y;
        double chord = Math.Sqrt(dx * dx + dy * dy);

        if (a.B == 0.0 || chord == 0.0) return chord;

        double theta = 4.0 * Math.Atan(Math.Abs(a.B));
        // arc length = R * theta, where R = chord / (2 * sin(theta/2))
        return chord * theta / (2.0 * Math.Sin(theta / 2.0));
    }



    // ---- JSON ----

    /// <summary>
    /// Serialises this element with the same JSON shape as a single-element Curve.
    /// </summary>
    /// <param name="formatted">True for indented output.</param>
    public string ToCapJson(bool formatted = true)
    {
        // single-element wrapper: serialise the same JSON shape as a
        // single-element Curve, so ToCapJson ↔ FromCapJson round-trips.
        var wrapper = new Curve();
        wrapper.CurveElements.Add(this);
        return wrapper.ToCapJson(formatted);
    }

    /// <summary>
    /// Loads this element from JSON by parsing it as a Curve and copying the
    /// element at <paramref name="curveSeqIndex"/>.
    /// </summary>
    /// <returns><c>true</c> when the load succeeded.</returns>
    public bool FromCapJson(string json, int curveSeqIndex = 0, bool detectLegacy = true)
    {
        // build a temporary Curve and reuse its parser, then copy the
        // element fields back into this instance.
        var scratch = new Curve();
        if (!scratch.FromCapJson(json, 0, detectLegacy)) return false;
        if (curveSeqIndex < 0 || curveSeqIndex >= scratch.CurveElements.Count) return false;

        var ce = scratch.CurveElements[curveSeqIndex];
        this.Vertices = ce.Vertices;
        this.Properties = ce.Properties;
        return true;
    }

    /// <summary>Writes <see cref="ToCapJson"/> to <paramref name="path"/>; false on failure.</summary>
    public bool ToCapJsonFile(string path, bool formatted = true)
    {
        var wrapper = new Curve();
        wrapper.CurveElements.Add(this);
        return wrapper.ToCapJsonFile(path, formatted);
    }

    /// <summary>Reads <paramref name="path"/> and calls <see cref="FromCapJson"/>; false when the file is missing or invalid.</summary>
    public bool FromCapJsonFile(string path, int curveSeqIndex = 0, bool detectLegacy = true)
    {
        if (string.IsNullOrWhiteSpace(path) || !System.IO.File.Exists(path)) return false;
        try { return FromCapJson(System.IO.File.ReadAllText(path), curveSeqIndex, detectLegacy); }
        catch { return false; }
    }

    /// <summary>
    /// Maps this element to its JSON object (Properties + Coordinates), assigning
    /// a new Id when none is set.
    /// </summary>
    internal JObject MapToCapJsonObject(bool addObjectType = true)
    {
        var obj = new JObject();
        if (addObjectType) obj[K_OBJECT_TYPE] = V_OBJECT_CURVE_ELEMENT;

        var props = new Dictionary<string, object?>(Properties ?? new Dictionary<string, object?>());
        if (!props.ContainsKey(K_ID) || string.IsNullOrEmpty(props[K_ID]?.ToString()))
            props[K_ID] = Guid.NewGuid().ToString();
        obj[K_PROPERTIES] = JsonHelpers.WriteProperties(props);

        var coords = new JArray();
        foreach (var v in Vertices)
            coords.Add(new JArray(v.X, v.Y, v.B));
        obj[K_COORDINATES] = coords;
        return obj;
    }

    /// <summary>Hydrates Vertices + Properties from a CurveElement JSON body.</summary>
    internal void HydrateFromBody(JObject body)
    {
        if (body == null) return;
        Properties = JsonHelpers.ReadProperties(body[K_PROPERTIES] as JObject);

        Vertices.Clear();
        if (body[K_COORDINATES] is JArray coords)
        {
            foreach (var piece in coords)
            {
                var arr = piece as JArray;
                if (arr == null || arr.Count < 2) continue;
                double x = arr[0].Value<double>();
                double y = arr[1].Value<double>();
                double b = (arr.Count >= 3) ? arr[2].Value<double>() : 0.0;
                Vertices.Add(new Vertex(x, y, b));
            }
        }
    }

    // ---- AverageCurve ---------------------------------------------------
    
    /// <summary>
    /// Generates ONE intermediate curve element between this and <paramref name="other"/>
    /// at the given weight <paramref name="factor"/> (0 = this, 1 = other). The start
    /// of the new curve interpolates the two starting points, the end interpolates
    /// the two ending points, and the interior interpolates samples taken at
    /// <paramref name="numberSegments"/> equal divisions of both elements.
    /// </summary>
    public CurveElement AverageCurve(
        CurveElement other,
        int numberSegments,
        double factor = 0.5,
        bool byNearestVertexes = true)
    {
        CurveElement a = this;
        CurveElement b = other;
        if (a == null || b == null) return null;
        if (!a.IsValid || !b.IsValid) return null;

        int divs = numberSegments;
        if (divs == 0) divs = 1;

        Point aStart = new Point(a.FirstVertex.X, a.FirstVertex.Y);
        Point aEnd = new Point(a.LastVertex.X, a.LastVertex.Y);
        Point bStart = new Point(b.FirstVertex.X, b.FirstVertex.Y);
        Point bEnd = new Point(b.LastVertex.X, b.LastVertex.Y);

        bool reversed = false;
        if (Dist(aStart, bStart) > Dist(aStart, bEnd))
        {
            reversed = true;
            Swap(ref aStart, ref aEnd);
        }
        if (!byNearestVertexes) { Swap(ref aStart, ref aEnd); reversed = !reversed; }

        double[] just = new double[divs * 2 + 2];
        // first vertex interpolates the STARTS
        Point first = Lerp(aStart, bStart, factor);
        // last vertex interpolates the ENDS
        Point last = Lerp(aEnd, bEnd, factor);
        just[0] = first.x; just[1] = first.y;
        just[just.Length - 2] = last.x; just[just.Length - 1] = last.y;

        if (a.VertsCount == 2 && b.VertsCount == 2 && !a.HasBulge() && !b.HasBulge())
        {
            return Creators.CreateLine2Points(
                new Point(just[0], just[1]), new Point(just[just.Length - 2], just[just.Length - 1]));
        }

        // when the nearest-vertex matching reversed the order, divide A reversed so its
        // sample sequence parallels B's start->end.
        CurveElement aCe = reversed ? ReversedClone(a) : a;

        var dA = aCe.Divider(divs, new DividerOptions { DivideMode = true });
        var dB = b.Divider(divs, new DividerOptions { DivideMode = true });
        if (dA == null || dB == null) return null;

        // interior samples: lerp A[i] & B[i] with the SAME factor -> intermediate curve
        for (int i = 0; i <= divs - 2; i++)
        {
            if (i >= dA.Count || i >= dB.Count) break;
            Point A = new Point(dA[i].X, dA[i].Y);
            Point B = new Point(dB[i].X, dB[i].Y);
            Point m = Lerp(A, B, factor);
            just[i * 2 + 2] = m.x; just[i * 2 + 3] = m.y;
        }

        var eix = new CurveElement();
        for (int i = 0; i + 1 < just.Length; i += 2)
            eix.AppendVertXYB(just[i], just[i + 1], 0.0);
        return eix;
    }

    /// <summary>
    /// Builds <paramref name="divisions"/> - 1 intermediate curve elements between this
    /// and <paramref name="other"/>, at factors i / divisions. Each one is
    /// generated by <see cref="AverageCurve"/> with <paramref name="numberSegments"/>
    /// divisions. For <paramref name="divisions"/> &lt; 2 an empty Curve is returned.
    /// </summary>
    public Curve AverageCurveMult(
        CurveElement other,
        int divisions,
        int numberSegments = 100,
        bool byNearestVertexes = true)
    {
        var result = new Curve();

        if (other == null || !IsValid || !other.IsValid) return result;
        if (divisions < 2) return result;

        for (int i = 1; i <= divisions - 1; i++)
        {
            double f = (double)i / divisions;
            CurveElement eixo = AverageCurve(other, numberSegments, f, byNearestVertexes);
            if (eixo != null) result.AddCurveElement(eixo);
        }
        return result;
    }

    private static double Dist(Point a, Point b)
        => Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

    private static void Swap(ref Point a, ref Point b) { Point t = a; a = b; b = t; }

    private static Point Lerp(Point a, Point b, double factor)
        => new Point(a.x + (b.x - a.x) * factor, a.y + (b.y - a.y) * factor);

    /// <summary>Independent clone with the direction reversed (bulges negated via <see cref="Reverse"/>).</summary>
    private static CurveElement ReversedClone(CurveElement ce)
    {
        var rev = new CurveElement();
        foreach (var v in ce.Vertices)
            rev.Vertices.Add(v);
        rev.Reverse();
        return rev;
    }

    // =======================================================================
    //  SUBCURVES / SPLIT
    // =======================================================================

    /// <summary>
    /// Builds a new element from the sub-curve contained between <paramref name="p1"/>
    /// and <paramref name="p2"/>, oriented from p1 to p2. Endpoints are computed by
    /// projection and may land mid-arc. Returns null when the points coincide or
    /// cannot be projected.
    /// </summary>
    public CurveElement DefSeg(Point p1, Point p2, double prec = FloatPrecision)
    {
        if (p1 is null || p2 is null || !IsValid) return null;
        if (Math.Abs(p1.x - p2.x) < prec && Math.Abs(p1.y - p2.y) < prec) return null;

        double m1 = PointToMeasure(p1, out _);
        double m2 = PointToMeasure(p2, out _);
        if (double.IsNaN(m1) || double.IsNaN(m2)) return null;

        bool inverted = m1 > m2;
        if (inverted) (m1, m2) = (m2, m1);

        var sub = SubByMeasure(m1, m2, prec);
        if (sub == null) return null;
        if (inverted) sub.Reverse();
        return sub;
    }

    /// <summary>
    /// Builds the sub-element between two cumulative measures (0..Length). Boundary
    /// vertices are evaluated via <see cref="GetPointAtMeasure"/>.
    /// Bulges of the trimmed arc segments are recomputed so they match the new
    /// boundary positions.
    /// </summary>
    public CurveElement SubByMeasure(double mFrom, double mTo, double prec = FloatPrecision)
    {
        if (!IsValid) return null;
        if (mTo < mFrom) (mFrom, mTo) = (mTo, mFrom);

        double total = Length();
        if (mFrom < 0)   mFrom = 0;
        if (mTo > total) mTo   = total;

        Point pStart = GetPointAtMeasure(mFrom, clampToEnds: true);
        Point pEnd   = GetPointAtMeasure(mTo,   clampToEnds: true);
        if (pStart == null || pEnd == null) return null;

        int firstSeg = SegmentIndexAtMeasure(mFrom);
        int lastSeg  = SegmentIndexAtMeasure(mTo);
        if (firstSeg < 0 || lastSeg < 0) return null;

        var result = new CurveElement();

        if (firstSeg == lastSeg)
        {
            // The sub-curve lives entirely inside one segment.
            var v1 = Vertices[firstSeg];
            var v2 = Vertices[firstSeg + 1];
            double newBulge = v1.B == 0.0 ? 0.0 : RecomputeBulgeOnSameArc(v1, v2, pStart, pEnd);
            result.AppendVertXYB(pStart.x, pStart.y, newBulge);
            result.AppendVertXYB(pEnd.x,   pEnd.y,   0.0);
        }
        else
        {
            // Start point: first vertex of result.
            var v1a = Vertices[firstSeg];
            var v2a = Vertices[firstSeg + 1];
            double bulgeStart = v1a.B == 0.0 ? 0.0 : RecomputeBulgeTrimStart(v1a, v2a, pStart);
            result.AppendVertXYB(pStart.x, pStart.y, bulgeStart);

            // Carry over the interior vertices.
            for (int i = firstSeg + 1; i <= lastSeg; i++)
            {
                var vi = Vertices[i];
                double b = vi.B;
                if (i == lastSeg && vi.B != 0.0)
                {
                    // Trim the END arc: the stored bulge belongs to the FULL
                    // segment starting at this vertex, so recompute it.
                    var vnext = Vertices[lastSeg + 1];
                    b = RecomputeBulgeTrimEnd(vi, vnext, pEnd);
                }
                result.AppendVertXYB(vi.X, vi.Y, b);
            }
            result.AppendVertXYB(pEnd.x, pEnd.y, 0.0);
        }

        result.RemoveDuplicateVertices(prec);
        return result.Vertices.Count >= 2 ? result : null;
    }

    /// <summary>
    /// Splits this element at one or more cumulative measures (any order; they are
    /// sorted internally) and returns the pieces. Measures at the ends are ignored;
    /// with no valid cut a single piece covering the whole length is returned.
    /// </summary>
    public List<CurveElement> SplitAtMeasures(IEnumerable<double> measures, double prec = FloatPrecision)
    {
        var result = new List<CurveElement>();
        if (!IsValid) return result;

        double total = Length();
        var ofs = new List<double>();
        foreach (double m in measures)
            if (m > prec && m < total - prec) ofs.Add(m);

        ofs.Sort();

        // Deduplicate cuts within the float precision so tiny outputs 
        // are not produced by redundant measures.
        for (int i = ofs.Count - 1; i > 0; i--)
            if (ofs[i] - ofs[i - 1] <= prec) ofs.RemoveAt(i);

        if (ofs.Count == 0)
        {
            var single = SubByMeasure(0.0, total, prec);
            if (single != null) result.Add(single);
            return result;
        }

        double start = 0.0;
        foreach (double cut in ofs)
        {
            var seg = SubByMeasure(start, cut, prec);
            if (seg != null) result.Add(seg);
            start = cut;
        }
        var tail = SubByMeasure(start, total, prec);
        if (tail != null) result.Add(tail);

        return result;
    }

    /// <summary>
    /// Splits the element at the given points (typically the result of an
    /// intersection), projected onto the element.
    /// </summary>
    public List<CurveElement> SplitAtPoints(params Point[] points)
    {
        var measures = new List<double>();
        if (points != null)
        {
            foreach (var pt in points)
            {
                double m = PointToMeasure(pt, out _);
                if (!double.IsNaN(m)) measures.Add(m);
            }
        }
        return SplitAtMeasures(measures, FloatPrecision);
    }
    
    

    // =======================================================================
    //  TRIM A CLOSED ELEMENT
    // =======================================================================

    /// <summary>
    /// Splits a CLOSED element at two picked points into TWO open pieces: the part
    /// between the two measures, and the remaining part going around the closure.
    /// </summary>
    public List<CurveElement> SplitClosedAtPoints(Point pt1, Point pt2, double prec = FloatPrecision)
    {
        var result = new List<CurveElement>();
        if (pt1 is null || pt2 is null || !IsValid || !IsClosed(FloatPrecision)) return result;

        double m1 = PointToMeasure(pt1, out _);
        double m2 = PointToMeasure(pt2, out _);
        if (double.IsNaN(m1) || double.IsNaN(m2)) return result;
        if (m1 > m2) (m1, m2) = (m2, m1);

        double total = Length();
        if (m2 - m1 <= prec || (total - (m2 - m1)) <= prec) return result; // degenerate cut

        var a = SubByMeasure(m1, m2, prec);                 // m1 -> m2
        var c = SubByMeasure(m2, total, prec);              // m2 -> end
        var b = SubByMeasure(0.0, m1, prec);                // start -> m1

        // The second piece goes from m2 around the closure back to m1.
        CurveElement rest = null;
        if (c != null && b != null) rest = c.AppendCurveVtxs(b, false);
        else if (c != null) rest = c;
        else if (b != null) rest = b;

        if (a != null) result.Add(a);
        if (rest != null) result.Add(rest);

        return result;
    }

    /// <summary>
    /// Convenience: returns just one of the two pieces of a closed element split
    /// (first piece, or the second one when <paramref name="inverse"/> is true).
    /// </summary>
    public CurveElement DefSegClosedCurve(Point pt1, Point pt2, bool inverse = false, double prec = FloatPrecision)
    {
        var parts = SplitClosedAtPoints(pt1, pt2, prec);
        if (parts.Count < 2) return null;
        return inverse ? parts[1] : parts[0];
    }

    

    /// <summary>
    /// Bulge of a sub-arc between two points lying on the original arc (va, vb),
    /// measured on the same circle.
    /// </summary>
    private static double RecomputeBulgeOnSameArc(Vertex va, Vertex vb, Point foot1, Point foot2)
    {
        if (!ComputeArcGeometry(va, vb, out _, out _, out _, out double cx, out double cy, out double alpha1))
            return 0.0;

        int sign = Math.Sign(va.B);
        double a1 = Math.Atan2(foot1.y - cy, foot1.x - cx);
        double a2 = Math.Atan2(foot2.y - cy, foot2.x - cx);

        double s1 = ArcSweepTo(alpha1, a1, sign);
        double s2 = ArcSweepTo(alpha1, a2, sign);
        double thetaSub = s2 - s1;
        if (thetaSub < 0) thetaSub = 0.0;

        // bulge = sign * tangent(theta / 4)
        return sign * Math.Tan(thetaSub / 4.0);
    }

    /// <summary>
    /// Bulge of the arc segment (va, vb) when its START is moved to the inner
    /// point <paramref name="foot"/>: the remaining sweep is the full sweep minus
    /// the sweep from va to foot.
    /// </summary>
    private static double RecomputeBulgeTrimStart(Vertex va, Vertex vb, Point foot)
    {
        if (!ComputeArcGeometry(va, vb, out _, out double thetaFull, out _, out double cx, out double cy, out double alpha1))
            return 0.0;

        int sign = Math.Sign(va.B);
        double a1 = Math.Atan2(foot.y - cy, foot.x - cx);

        double s1 = ArcSweepTo(alpha1, a1, sign);
        double thetaSub = thetaFull - s1;
        if (thetaSub < 0) thetaSub = 0.0;
        return sign * Math.Tan(thetaSub / 4.0);
    }

    /// <summary>
    /// Bulge of the segment between <paramref name="va"/> and <paramref name="vb"/> when this segment
    /// is truncated at the END by <paramref name="foot"/> — i.e., the sub-curve ends mid-arc.
    /// </summary>
    private static double RecomputeBulgeTrimEnd(Vertex va, Vertex vb, Point foot)
    {
        if (!ComputeArcGeometry(va, vb, out _, out _, out _, out double cx, out double cy, out double alpha1))
            return 0.0;

        int sign = Math.Sign(va.B);
        double a2 = Math.Atan2(foot.y - cy, foot.x - cx);

        double s2 = ArcSweepTo(alpha1, a2, sign);
        if (s2 < 0) s2 = 0.0;
        return sign * Math.Tan(s2 / 4.0);
    }

    // =======================================================================
    //  INTERSECTION BETWEEN TWO CURVE ELEMENTS
    // =======================================================================

    /// <summary>
    /// Returns all INTERSECTION points between this element and <paramref name="other"/>.
    /// Each segment-pair is tested independently: line × line via 2×2 
    /// cross product; line × arc via quadratic line/circle solve with bulge-range
    /// filtering; arc × arc via circle × circle intersection with bulge-range 
    /// filtering on both circles. 
    /// </summary>
    /// <remarks>
    /// When <paramref name="includePointOnCurveData"/> is true, each returned
    /// Point is evaluated on this element via <c>EvaluateOnCurve</c>.
    /// </remarks>
    public List<Point> DoInt(CurveElement other, bool includePointOnCurveData = false, double prec = FloatPrecision)
    {
        var result = new List<Point>();
        if (other is null || !IsValid || !other.IsValid) return result;

        // Bounding-box early exit: if the two extents do not overlap, no
        // intersection is possible at all and we can skip the per-segment work.
        GetBoundingBox(out double xmin1, out double xmax1, out double ymin1, out double ymax1,
                       out _, out _);
        other.GetBoundingBox(out double xmin2, out double xmax2, out double ymin2, out double ymax2,
                       out _, out _);
        if (xmax1 < xmin2 - prec || xmax2 < xmin1 - prec ||
            ymax1 < ymin2 - prec || ymax2 < ymin1 - prec) return result;

        // Per-segment bbox cache: the inner pair loop tests these small
        // rectangles before falling into the per-segment intersection routine.
        var segBB1 = ComputeSegmentBBoxes(this);
        var segBB2 = ComputeSegmentBBoxes(other);

        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            var v1 = Vertices[i];
            var v2 = Vertices[i + 1];
            var bb1 = segBB1[i];
            for (int j = 0; j < other.Vertices.Count - 1; j++)
            {
                var bb2 = segBB2[j];
                // Per-segment bbox overlap test.
                if (bb1.xmax < bb2.xmin - prec || bb2.xmax < bb1.xmin - prec ||
                    bb1.ymax < bb2.ymin - prec || bb2.ymax < bb1.ymin - prec) continue;

                var w1 = other.Vertices[j];
                var w2 = other.Vertices[j + 1];
                IntersectSegments(v1, v2, w1, w2, prec, result);
            }
        }

        // dedup roughly coincident points (common at endpoint touches between
        // adjacent segments)
        DeduplicatePoints(result, prec);

        if (includePointOnCurveData)
        {
            foreach (var pt in result) pt.EvaluateOnCurve(this, 1e-6);
        }

        return result;
    }

    // ---------------------------------------------------------------------
    //  AABB / bbox helpers and per-segment cache for DoInt early-exit.
    // ---------------------------------------------------------------------

    internal struct AABB
    {
        public double xmin, xmax, ymin, ymax;
    }

    /// <summary>
    /// Computes the 2D axis-aligned bounding rectangle for every segment of
    /// the element independently.
    /// </summary>
    internal static AABB[] ComputeSegmentBBoxes(CurveElement ce)
    {
        int n = Math.Max(0, ce.Vertices.Count - 1);
        var bb = new AABB[n];
        for (int i = 0; i < n; i++)
        {
            bb[i] = SegmentBBox(ce.Vertices[i], ce.Vertices[i + 1]);
        }
        return bb;
    }

    /// <summary>
    /// Returns the 2D AABB for a single segment defined by its two Vertex
    /// endpoints (with optional arc bulge on the FIRST vertex). For straight
    /// segments this is just the rectangle spanning the two endpoints; for
    /// arcs the four cardinal extremes on the circle are added if they fall 
    /// within the arc's angular range (same as in <see cref="GetBoundingBox"/>).
    /// </summary>
    internal static AABB SegmentBBox(Vertex v1, Vertex v2)
    {
        double xmin = Math.Min(v1.X, v2.X), xmax = Math.Max(v1.X, v2.X);
        double ymin = Math.Min(v1.Y, v2.Y), ymax = Math.Max(v1.Y, v2.Y);

        if (v1.B != 0.0 && ComputeArcGeometry(v1, v2,
            out _, out double thetaR, out double R, out double Cx, out double Cy,
            out double aR1))
        {
            int sR = Math.Sign(v1.B);
            for (int k = 0; k < 4; k++)
            {
                double ca = k * Math.PI / 2.0;
                if (ca > Math.PI) ca -= 2.0 * Math.PI;
                double swp = ArcSweepTo(aR1, ca, sR);
                if (swp > thetaR + FloatPrecision) continue;
                double px = Cx + R * Math.Cos(ca);
                double py2 = Cy + R * Math.Sin(ca);
                if (px < xmin) xmin = px;
                if (px > xmax) xmax = px;
                if (py2 < ymin) ymin = py2;
                if (py2 > ymax) ymax = py2;
            }
        }
        return new AABB { xmin = xmin, xmax = xmax, ymin = ymin, ymax = ymax };
    }

    /// <summary>Dispatch of one segment-pair into the appropriate line/arc/circle primitive.</summary>
    internal static void IntersectSegments(Vertex a1, Vertex a2, Vertex b1, Vertex b2,
                                           double prec, List<Point> output)
    {
        bool l1 = a1.B == 0.0;
        bool l2 = b1.B == 0.0;

        if (l1 && l2) IntersectLineLine(a1, a2, b1, b2, prec, output);
        else if (l1)  IntersectLineArc(a1, a2, b1, b2, prec, output);
        else if (l2)  IntersectLineArc(b1, b2, a1, a2, prec, output);
        else          IntersectArcArc(a1, a2, b1, b2, prec, output);
    }

    /// <summary>Real INTERSECT (no extension/prolongation) for two finite straight segments.</summary>
    private static void IntersectLineLine(Vertex a1, Vertex a2, Vertex b1, Vertex b2,
                                          double prec, List<Point> output)
    {
        double d1x = a2.X - a1.X, d1y = a2.Y - a1.Y;
        double d2x = b2.X - b1.X, d2y = b2.Y - b1.Y;

        double cross = d1x * d2y - d1y * d2x;
        if (Math.Abs(cross) < prec) return;   // parallel / coincident

        double ex = b1.X - a1.X, ey = b1.Y - a1.Y;
        double tA = (ex * d2y - ey * d2x) / cross;
        double tB = (ex * d1y - ey * d1x) / cross;

        // Real INTERSECT semantic: both segments must overlap (no prolongation).
        if (tA < -1e-9 || tA > 1.0 + 1e-9 || tB < -1e-9 || tB > 1.0 + 1e-9) return;

        output.Add(new Point(a1.X + tA * d1x, a1.Y + tA * d1y));
    }

    /// <summary>Real INTERSECT between a finite straight segment and a finite arc segment.</summary>
    private static void IntersectLineArc(Vertex lineV1, Vertex lineV2,
                                         Vertex arcV1,  Vertex arcV2,
                                         double prec, List<Point> output)
    {
        // Arc geometry: circle center (cx, cy), radius R, theta_total, start angle alpha1.
        if (!ComputeArcGeometry(arcV1, arcV2, out _, out double theta,
                                out double R, out double cx, out double cy, out double alpha1))
            return;

        // Line param:  P(t) = L1 + t*(L2 - L1)  for t in [0,1]  — INTERSECT semantic (no prolongation).
        double dx = lineV2.X - lineV1.X, dy = lineV2.Y - lineV1.Y;
        double fx = lineV1.X - cx,  fy = lineV1.Y - cy;

        double a = dx * dx + dy * dy;
        if (a < prec) return; // line segment reduces to a point
        double b = 2.0 * (fx * dx + fy * dy);
        double c = fx * fx + fy * fy - R * R;

        double disc = b * b - 4.0 * a * c;
        if (disc < -prec) return;          // no real intersection
        if (disc < 0)   disc = 0.0;        // tangent: only one real root

        double sqrtDisc = Math.Sqrt(disc);
        double[] roots = sqrtDisc < prec
            ? new[] { -b / (2.0 * a) }
            : new[] { (-b - sqrtDisc) / (2.0 * a), (-b + sqrtDisc) / (2.0 * a) };

        int sign = Math.Sign(arcV1.B);
        foreach (double t in roots)
        {
            if (t < -1e-9 || t > 1.0 + 1e-9) continue;   // INTERSECT semantic, not extend

            double x = lineV1.X + t * dx, y = lineV1.Y + t * dy;
            double angP = Math.Atan2(y - cy, x - cx);
            double sweep = ArcSweepTo(alpha1, angP, sign);
            if (sweep > theta + FloatPrecision) continue;     // outside the arc

            output.Add(new Point(x, y));
        }
    }

    /// <summary>Real INTERSECT between two finite arc segments.</summary>
    private static void IntersectArcArc(Vertex a1, Vertex a2, Vertex b1, Vertex b2,
                                        double prec, List<Point> output)
    {
        if (!ComputeArcGeometry(a1, a2, out _, out double thA,
                                out double Ar, out double cxA, out double cyA, out double alpha1A)) return;
        if (!ComputeArcGeometry(b1, b2, out _, out double thB,
                                out double Br, out double cxB, out double cyB, out double alpha1B)) return;

        double dx = cxB - cxA, dy = cyB - cyA;
        double dist = Math.Sqrt(dx * dx + dy * dy);
        if (dist  < prec && Math.Abs(Ar - Br) < prec) return;               // same circle, degenerate
        if (dist  > Ar + Br + prec) return;                                  // disjoint
        if (dist  < Math.Abs(Ar - Br) - prec) return;                        // one containing another

        // Standard circle-circle intersection: a = distance from centerA to radical line.
        double a = (Ar * Ar - Br * Br + dist * dist) / (2.0 * dist);
        double h2 = Ar * Ar - a * a;
        if (h2 < 0) h2 = 0;
        double h = Math.Sqrt(h2);

        double ux = dx / dist, uy = dy / dist;     // unit vector centerA -> centerB
        double mx = cxA + a * ux, my = cyA + a * uy;

        // Perpendicular unit vector to (ux, uy).
        double px = -uy, py = ux;

        double[][] candidates = h < prec
            ? new[] { new[] { mx, my } }
            : new[] { new[] { mx + h * px, my + h * py },
                      new[] { mx - h * px, my - h * py } };

        int signA = Math.Sign(a1.B);
        int signB = Math.Sign(b1.B);

        foreach (var cand in candidates)
        {
            double x = cand[0], y = cand[1];
            double angA = Math.Atan2(y - cyA, x - cxA);
            double angB = Math.Atan2(y - cyB, x - cxB);

            // INTERSECT: the point must lie within BOTH arcs' angular ranges.
            double swpA = ArcSweepTo(alpha1A, angA, signA);
            double swpB = ArcSweepTo(alpha1B, angB, signB);
            if (swpA > thA + FloatPrecision) continue;
            if (swpB > thB + FloatPrecision) continue;

            output.Add(new Point(x, y));
        }
    }

    /// <summary>Removes any subsequent point within <paramref name="prec"/> of an earlier one.</summary>
    private static void DeduplicatePoints(List<Point> pts, double prec)
    {
        for (int i = pts.Count - 1; i > 0; i--)
        {
            for (int j = 0; j < i; j++)
            {
                if (Math.Abs(pts[i].x - pts[j].x) < prec && Math.Abs(pts[i].y - pts[j].y) < prec)
                {
                    pts.RemoveAt(i);
                    break;
                }
            }
        }
    }

    // =======================================================================
    //  LENGTHEN / SHORTEN
    // =======================================================================

    /// <summary>
    /// Returns a copy of this OPEN element with its total length set to <paramref name="newLength"/>,
    /// extending or shortening it at the last vertex (or at the first vertex when
    /// <paramref name="invertEnd"/> is true).
    /// </summary>
    /// <returns>
    /// A new CurveElement with the requested length, or <c>null</c> for an invalid or
    /// closed element, a non-positive length, or when an arc extension would
    /// reach a full turn.
    /// </returns>
    public CurveElement Lengthen(double newLength, bool invertEnd = false)
    {
        if (!IsValid) return null;
        if (IsClosed(FloatPrecision)) return null;
        if (newLength <= FloatPrecision) return null;

        double currentLength = Length();
        if (Math.Abs(newLength - currentLength) <= FloatPrecision) return CopyOf(this);

        // invertEnd swaps the roles: extend at the FIRST vertex instead of the
        // last.
        CurveElement work = invertEnd ? ReversedClone(this) : CopyOf(this);

        double diff = newLength - work.Length();
        CurveElement result = diff > 0
            ? ExtendLastEnd(work, diff)
            : ShortenToLength(work, newLength);

        if (result is null) return null;
        if (invertEnd) result.Reverse();
        return result;
    }

    /// <summary>
    /// Sets the length of this element to <paramref name="newLength"/> by changing
    /// both ends: first the end is adjusted, then the start.
    /// Returns <c>null</c> when either step fails.
    /// </summary>
    public CurveElement LengthenMid(double newLength)
    {
        if (!IsValid || IsClosed(FloatPrecision)) return null;
        if (newLength <= FloatPrecision) return null;

        double currentLength = Length();
        if (Math.Abs(newLength - currentLength) <= FloatPrecision) return CopyOf(this);

        double halfDiff = (currentLength - newLength) / 2.0;

        var first = Lengthen(newLength + halfDiff, false);
        if (first is null) return null;

        var second = first.Lengthen(newLength, true);
        if (second is null) return null;

        return second;
    }

    /// <summary>
    /// Extends the FINAL end of <paramref name="work"/> by <paramref name="diff"/>.
    /// Straight last segment: the last vertex is moved <paramref name="diff"/> further
    /// along the segment direction.
    /// Arc last segment: the arc is continued on the same circle; the bulge of the
    /// second-to-last vertex is recomputed for the longer sweep.
    /// Returns <c>null</c> when the new sweep would reach a full turn.
    /// </summary>
    private static CurveElement ExtendLastEnd(CurveElement work, double diff)
    {
        int n = work.Vertices.Count;
        var prev = work.Vertices[n - 2];
        var last = work.Vertices[n - 1];

        if (prev.B == 0.0)
        {
            double ang = Math.Atan2(last.Y - prev.Y, last.X - prev.X);
            double nx = last.X + diff * Math.Cos(ang);
            double ny = last.Y + diff * Math.Sin(ang);
            work.Vertices[n - 1] = new Vertex(nx, ny, 0.0);
        }
        else
        {
            if (!ComputeArcGeometry(prev, last, out _, out double alpha,
                                    out double r, out double Cx, out double Cy,
                                    out double alpha1))
                return null;

            int arcSign = Math.Sign(prev.B);
            double nl = r * alpha + diff;
            double alpha1h = nl / r;
            const double twoPi = Math.PI * 2.0;
            if (alpha1h >= twoPi) return null; // overshoot guard

            double L2 = alpha1 + arcSign * alpha1h;
            double tNew = Math.Tan(alpha1h / 4.0) * arcSign;

            work.Vertices[n - 2] = new Vertex(prev.X, prev.Y, tNew);
            work.Vertices[n - 1] = new Vertex(Cx + r * Math.Cos(L2), Cy + r * Math.Sin(L2), 0.0);
        }

        return work;
    }

    /// <summary>
    /// Shortens <paramref name="work"/> to the cumulative measure <paramref name="newLength"/>
    /// measured from its FIRST vertex, via <see cref="DefSeg"/> which handles arc
    /// segments correctly.
    /// </summary>
    private static CurveElement ShortenToLength(CurveElement work, double newLength)
    {
        var start = new Point(work.FirstVertex.X, work.FirstVertex.Y);
        var end = work.GetPointAtMeasure(newLength);
        if (end is null) return null;
        return work.DefSeg(start, end);
    }

    /// <summary>Copy of a CurveElement's vertex list (properties are not copied).</summary>
    private static CurveElement CopyOf(CurveElement ce)
    {
        var copy = new CurveElement();
        foreach (var v in ce.Vertices) copy.Vertices.Add(v);
        return copy;
    }

    // =======================================================================
    //  GEOMETRY ACCESS / CONSTRUCTION
    // =======================================================================

    /// <summary>Number of vertices.</summary>
    public int VertsCount => Vertices.Count;

    /// <summary>Index of the last vertex.</summary>
    public int VertsUbound => Vertices.Count - 1;

    /// <summary>Index of the last SEGMENT (segments = vertices - 1).</summary>
    public int SegsUbound => Vertices.Count - 2;

    /// <summary>First vertex, or a zero-Vertex when the element is empty.</summary>
    public Vertex FirstVertex => Vertices.Count > 0 ? Vertices[0] : default;

    /// <summary>Last vertex, or a zero-Vertex when the element is empty.</summary>
    public Vertex LastVertex => Vertices.Count > 0 ? Vertices[Vertices.Count - 1] : default;

    /// <summary>
    /// Appends one coordinate (X/Y + optional bulge) to the end of the element.
    /// The bulge defaults to 0 (straight segment).
    /// </summary>
    public CurveElement AppendCoord(Point pt, double bulge = 0.0)
    {
        if (pt is null) return this;
        Vertices.Add(new Vertex(pt.x, pt.y, bulge));
        return this;
    }

    /// <summary>
    /// Appends every point of a collection to the end of the element as straight
    /// segments (null points are skipped).
    /// </summary>
    public CurveElement AppendCoords(IEnumerable<Point> pts)
    {
        if (pts is null) return this;
        foreach (var p in pts)
            if (p != null) Vertices.Add(new Vertex(p.x, p.y, 0.0));
        return this;
    }

    // ------- intrinsic shape-type queries ------------------------------

    /// <summary>True if ANY segment of the element carries a bulge (curvature).</summary>
    public bool HasBulge()
    {
        for (int i = 0; i < Vertices.Count - 1; i++)
            if (Vertices[i].B != 0.0) return true;
        return false;
    }

    /// <summary>True if the element is at least partly an arc.</summary>
    public bool HasArc() => HasBulge();

    /// <summary>
    /// True when this is exactly one STRAIGHT segment: two vertices, both with zero bulge.
    /// </summary>
    public bool IsLine()
    {
        if (Vertices.Count != 2) return false;
        return Vertices[0].B == 0.0 && Vertices[1].B == 0.0;
    }

    /// <summary>
    /// True when this is a single arc: exactly 2 vertices where the FIRST has a bulge.
    /// </summary>
    public bool IsArc()
    {
        if (Vertices.Count != 2) return false;
        return Vertices[0].B != 0.0;
    }

    /// <summary>
    /// True when this is a circle: exactly 3 vertices, the first two with non-zero
    /// bulge, and a square bounding box (width and height equal within
    /// <see cref="FloatPrecision"/>).
    /// </summary>
    public bool IsCircle()
    {
        if (Vertices.Count != 3) return false;
        if (Vertices[0].B == 0.0 || Vertices[1].B == 0.0) return false;

        GetBoundingBox(out _, out _, out _, out _, out double width, out double height);
        return Math.Abs(width - height) < FloatPrecision;
    }

    /// <summary>
    /// "Dot": exactly one vertex.
    /// </summary>
    public bool IsPoint() => Vertices.Count == 1;

    /// <summary>
    /// True if the element has at least 3 vertices and closes back onto its first
    /// vertex within <paramref name="prec"/>.
    /// </summary>
    public bool IsClosed(double prec = FloatPrecision)
    {
        if (Vertices.Count < 3) return false;
        var f = FirstVertex;
        var l = LastVertex;
        return Math.Abs(f.X - l.X) < prec && Math.Abs(f.Y - l.Y) < prec;
    }

    // ------- bounding box + centroid ---------------------------------

    /// <summary>
    /// Axis-aligned bounding box of the element, including the extremes of its
    /// arcs. Returns an all-zero box for an empty element.
    /// </summary>
    public void GetBoundingBox(out double xmin, out double xmax, out double ymin, out double ymax, out double width, out double height)
    {
        if (Vertices.Count == 0)
        {
            height = width = ymax = ymin = xmax = xmin = 0.0;
            return;
        }
        xmax = xmin = Vertices[0].X;
        ymax = ymin = Vertices[0].Y;
        for (int i = 1; i < Vertices.Count; i++)
        {
            if (Vertices[i].X < xmin) xmin = Vertices[i].X;
            if (Vertices[i].X > xmax) xmax = Vertices[i].X;
            if (Vertices[i].Y < ymin) ymin = Vertices[i].Y;
            if (Vertices[i].Y > ymax) ymax = Vertices[i].Y;
        }

        // Extend x/y to the cardinal extremes hit by any arc segment whose
        // angular range (relative to its circle center) covers
        // EAST/NORTH/WEST/SOUTH.
        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            var va = Vertices[i];
            var vb = Vertices[i + 1];
            if (va.B == 0.0) continue;

            if (!ComputeArcGeometry(va, vb,
                out double _, out double thetaR, out double R, out double Cx, out double Cy,
                out double alpha1)) continue;

            int sign = Math.Sign(va.B);
            // Cardinal angles (0, 90, 180, 270 deg).
            for (int off = 0; off < 4; off++)
            {
                double ang = off * Math.PI / 2.0;
                if (ang > Math.PI) ang -= 2.0 * Math.PI;
                double sweep = ArcSweepTo(alpha1, ang, sign);
                if (sweep > thetaR + FloatPrecision) continue;     // outside this arc's range
                double px = Cx + R * Math.Cos(ang);
                double py = Cy + R * Math.Sin(ang);
                if (px < xmin) xmin = px;
                if (px > xmax) xmax = px;
                if (py < ymin) ymin = py;
                if (py > ymax) ymax = py;
            }
        }

        width = xmax - xmin;
        height = ymax - ymin;
    }

    /// <summary>
    /// Bounding-box center of the element.
    /// </summary>
    public Point Centroid()
    {
        GetBoundingBox(out double xmin, out _, out double ymin, out _,
                       out double w, out double h);
        return new Point(xmin + w / 2.0, ymin + h / 2.0);
    }

    /// <summary>
    /// Point at the middle of the element's TOTAL length.
    /// </summary>
    public Point MiddlePoint()
    {
        if (!IsValid) return null;
        return GetPointAtMeasure(Length() / 2.0);
    }

    // ------- translate / rotate (in-place mutators) ------------------

    /// <summary>
    /// Translates every vertex by <paramref name="dx"/>/<paramref name="dy"/>.
    /// Bulges are preserved.
    /// </summary>
    public CurveElement Translate(double dx, double dy)
    {
        for (int i = 0; i < Vertices.Count; i++)
        {
            var v = Vertices[i];
            Vertices[i] = new Vertex(v.X + dx, v.Y + dy, v.B);
        }
        return this;
    }

    /// <summary>
    /// Translates every vertex along a polar direction given by angle and distance.
    /// </summary>
    public CurveElement TranslateAngle(double distance, double angle)
        => Translate(Math.Cos(angle) * distance, Math.Sin(angle) * distance);

    /// <summary>
    /// Rotates every vertex CCW by <paramref name="angle"/> radians around the
    /// pivot (<paramref name="ox"/>, <paramref name="oy"/>). Bulges are
    /// rotation-invariant and preserved.
    /// </summary>
    public CurveElement Rotate(double angle, double ox = 0.0, double oy = 0.0)
    {
        double c = Math.Cos(angle);
        double s = Math.Sin(angle);
        for (int i = 0; i < Vertices.Count; i++)
        {
            var v = Vertices[i];
            double dx = v.X - ox;
            double dy = v.Y - oy;
            double rx = ox + (dx * c - dy * s);
            double ry = oy + (dx * s + dy * c);
            Vertices[i] = new Vertex(rx, ry, v.B);
        }
        return this;
    }

    /// <summary>
    /// Non-uniform scale around the pivot (<paramref name="ox"/>, <paramref name="oy"/>).
    /// Non-positive factors are ignored. Arc bulges are NOT rescaled.
    /// </summary>
    public CurveElement Scale(double sx, double sy, double ox = 0.0, double oy = 0.0)
    {
        if (sx <= 0 || sy <= 0) return this;
        if (sx == 1.0 && sy == 1.0) return this; // no-op
        for (int i = 0; i < Vertices.Count; i++)
        {
            var v = Vertices[i];
            double nx = ox + (v.X - ox) * sx;
            double ny = oy + (v.Y - oy) * sy;
            Vertices[i] = new Vertex(nx, ny, v.B);
        }
        return this;
    }

    /// <summary>
    /// Mirror reflection around a pivot (<paramref name="xAxis"/> flips around the
    /// horizontal axis, <paramref name="yAxis"/> around the vertical axis). When BOTH
    /// flags are set the operation is equivalent to a 180° rotation. Bulges are
    /// negated when exactly one axis is flipped.
    /// </summary>
    public CurveElement Reflection(bool xAxis, bool yAxis, double rx = 0.0, double ry = 0.0)
    {
        if (!xAxis && !yAxis) return this;
        double maskx = yAxis ? -1.0 : 1.0;
        double masky = xAxis ? -1.0 : 1.0;
        bool bulgeInvert = xAxis ^ yAxis;
        for (int i = 0; i < Vertices.Count; i++)
        {
            var v = Vertices[i];
            double xn = rx + (v.X - rx) * maskx;
            double yn = ry + (v.Y - ry) * masky;
            double bn = bulgeInvert ? -v.B : v.B;
            Vertices[i] = new Vertex(xn, yn, bn);
        }
        return this;
    }

    // -----------------------------------------------------------------------
    // Per-segment arc geometry.
    //    Returns (chord, theta_total, radius, cx, cy, alpha1) for one segment.
    // -----------------------------------------------------------------------
    /// <summary>
    /// Per-segment arc geometry from bulge:
    ///   bulge = tan(theta/4),
    ///   radius = chord / (2 * sin(theta/2)),
    ///   center = chord midpoint offset along the perpendicular.
    /// <para>
    /// When <paramref name="v1"/>.B == 0 or the chord is zero the method returns
    /// <c>false</c> and the out parameters other than <paramref name="chord"/> are zero.
    /// </para>
    /// </summary>
    public static bool ComputeArcGeometry(
        Vertex v1, Vertex v2,
        out double chord, out double theta, out double radius,
        out double cx, out double cy, out double alpha1)
    {
        double dx = v2.X - v1.X, dy = v2.Y - v1.Y;
        chord = Math.Sqrt(dx * dx + dy * dy);
        theta = radius = cx = cy = alpha1 = 0.0;

        if (v1.B == 0.0 || chord == 0.0) return false;

        theta = 4.0 * Math.Atan(Math.Abs(v1.B));
        radius = chord / (2.0 * Math.Sin(theta / 2.0));
        double e = chord / (2.0 * Math.Tan(theta / 2.0));           // offset from midpoint

        double mx = (v1.X + v2.X) / 2.0, my = (v1.Y + v2.Y) / 2.0;    // midpoint
        double cxU = dx / chord, cyU = dy / chord;                    // unit chord
        double pxU = -cyU, pyU = cxU;                                  // perpendicular unit

        int sign = Math.Sign(v1.B);
        cx = mx + sign * e * pxU;
        cy = my + sign * e * pyU;
        alpha1 = Math.Atan2(v1.Y - cy, v1.X - cx);
        return true;
    }

    /// <summary>Convenience overload returning only the radius (0 when the segment is straight/degenerate).</summary>
    public static double RadiusFromBulge(Vertex v1, Vertex v2)
        => ComputeArcGeometry(v1, v2, out _, out _, out double r, out _, out _, out _) ? r : 0.0;

    // -----------------------------------------------------------------------
    // Sweep angle from alpha1 (start angle) to alphaP (point angle), travelling
    // the bulge's rotation direction. Result is in [0, 2π).
    // -----------------------------------------------------------------------
    private static double Mod2Pi(double a)
    {
        const double twoPi = Math.PI * 2.0;
        double m = a % twoPi;
        if (m < 0) m += twoPi;
        return m;
    }
    private static double ArcSweepTo(double alpha1, double alphaP, int bulgeSign)
        => bulgeSign > 0 ? Mod2Pi(alphaP - alpha1) : Mod2Pi(alpha1 - alphaP);

    /// <summary>
    /// Point at length <paramref name="s"/> along the segment (v1 → v2). Straight
    /// segments return a simple lerp; arc segments rotate v1 around the arc center
    /// by <c>bulgeSign * s / radius</c>.
    /// </summary>
    public static Point PointAlongSegment(Vertex v1, Vertex v2, double s)
    {
        double dx = v2.X - v1.X, dy = v2.Y - v1.Y;
        double chord = Math.Sqrt(dx * dx + dy * dy);
        if (chord == 0.0) return new Point(v1.X, v1.Y);

        if (v1.B == 0.0)
        {
            double k = s / chord;
            return new Point(v1.X + dx * k, v1.Y + dy * k);
        }

        ComputeArcGeometry(v1, v2, out _, out _, out double radius, out double Cx, out double Cy, out _);
        int sign = Math.Sign(v1.B);
        double rx = v1.X - Cx, ry = v1.Y - Cy;
        double delta = sign * s / radius;
        double c = Math.Cos(delta), ssn = Math.Sin(delta);
        return new Point(Cx + rx * c - ry * ssn, Cy + rx * ssn + ry * c);
    }

    /// <summary>
    /// Evaluates the point at cumulative length <paramref name="measure"/> from the
    /// FIRST vertex. Outside (0, Length()) it returns the nearest end when
    /// <paramref name="clampToEnds"/> is true, otherwise null.
    /// </summary>
    public Point GetPointAtMeasure(double measure, bool clampToEnds = false)
    {
        if (!IsValid) return null;
        if (measure < 0.0)
            return clampToEnds ? new Point(FirstVertex.X, FirstVertex.Y) : null;

        double total = Length();
        if (measure > total)
        {
            if (Math.Abs(measure - total) < FloatPrecision || clampToEnds)
                return new Point(LastVertex.X, LastVertex.Y);
            return null;
        }
        if (measure == 0.0)
            return new Point(FirstVertex.X, FirstVertex.Y);

        double cum = 0.0;
        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            double segLen = SegmentLength(Vertices[i], Vertices[i + 1]);
            if (cum + segLen >= measure - FloatPrecision)
            {
                double local = measure - cum;
                if (local < 0.0) local = 0.0;
                if (local > segLen) local = segLen;
                return PointAlongSegment(Vertices[i], Vertices[i + 1], local);
            }
            cum += segLen;
        }
        return new Point(LastVertex.X, LastVertex.Y);
    }

    /// <summary>
    /// Returns the 0-based index of the segment (Vertices[i] → Vertices[i+1])
    /// that contains measure <paramref name="measure"/>, or <c>-1</c> when
    /// measure is outside [0, Length()].
    /// </summary>
    public int SegmentIndexAtMeasure(double measure)
    {
        if (!IsValid) return -1;
        if (measure < 0.0) return -1;
        double cum = 0.0;
        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            double segLen = SegmentLength(Vertices[i], Vertices[i + 1]);
            if (measure <= cum + segLen + FloatPrecision) return i;
            cum += segLen;
        }
        if (Math.Abs(measure - cum) < FloatPrecision) return Vertices.Count - 2;
        return -1;
    }

    /// <summary>
    /// Tangent direction (angle in radians) at the given cumulative
    /// <paramref name="measure"/>. Returns 0 if the element is degenerate.
    /// For arcs the tangent is the radius direction rotated by +90 deg (CCW)
    /// or -90 deg (CW).
    /// </summary>
    public double TangentAngleAtMeasure(double measure)
    {
        if (!IsValid) return 0.0;
        int idx = SegmentIndexAtMeasure(measure);
        if (idx < 0) return 0.0;

        var v1 = Vertices[idx];
        var v2 = Vertices[idx + 1];
        if (v1.B == 0.0) return Math.Atan2(v2.Y - v1.Y, v2.X - v1.X);

        double cum = 0.0;
        for (int i = 0; i < idx; i++) cum += SegmentLength(Vertices[i], Vertices[i + 1]);
        double ls = measure - cum;
        var foot = PointAlongSegment(v1, v2, ls);
        ComputeArcGeometry(v1, v2, out _, out _, out _, out double Cx, out double Cy, out _);
        double dx = foot.x - Cx, dy = foot.y - Cy;
        int sign = Math.Sign(v1.B);
        if (sign > 0) return Math.Atan2(dx, -dy);
        return Math.Atan2(-dx, dy);
    }

    // -----------------------------------------------------------------------
    // Point containment (ray-casting with arc sampling).
    // -----------------------------------------------------------------------

    /// <summary>
    /// True when <paramref name="pt"/> lies INSIDE the CLOSED element, using
    /// ray-casting where each arc segment is subdivided into chords first.
    /// </summary>
    /// <param name="pt">Probe point.</param>
    /// <param name="arcSamplesPerSegment">
    /// Sub-division count for arc segments: <c>0</c> = adaptive 
    /// (about one chord per degree of sweep, at least 8).
    /// </param>
    public bool Contains(Point pt, int arcSamplesPerSegment = 0)
    {
        if (pt is null || Vertices.Count < 3 || !IsClosed(FloatPrecision)) return false;

        int crossings = 0;
        double px = pt.x, py = pt.y;

        // Walk the element ONE segment at a time: straight segments contribute a
        // single chord, arcs contribute their sampled chords.
        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            var v1 = Vertices[i];
            var v2 = Vertices[i + 1];
            if (v1.B == 0.0)
            {
                crossings += StraightRayCrossings(v1.X, v1.Y, v2.X, v2.Y, px, py);
                continue;
            }
            if (!ComputeArcGeometry(v1, v2, out _, out double thetaR, out _, out _, out _, out _))
            {
                crossings += StraightRayCrossings(v1.X, v1.Y, v2.X, v2.Y, px, py);
                continue;
            }

            int subN = arcSamplesPerSegment > 0
                ? arcSamplesPerSegment
                : Math.Max(8, (int)Math.Ceiling(thetaR * 180.0 / Math.PI));
            double segLen = SegmentLength(v1, v2);
            var prev = new Point(v1.X, v1.Y);
            for (int j = 1; j <= subN; j++)
            {
                double samp = segLen * j / subN;
                var cur = j == subN ? new Point(v2.X, v2.Y) : PointAlongSegment(v1, v2, samp);
                crossings += StraightRayCrossings(prev.x, prev.y, cur.x, cur.y, px, py);
                prev = cur;
            }
        }
        return (crossings & 1) == 1;
    }

    /// <summary>
    /// Ray-casting parity test for ONE straight chord vs the +X ray from
    /// the probe <paramref name="px"/>, <paramref name="py"/>. Returns 1 if the
    /// ray crosses this chord, 0 otherwise. Uses the half-open
    /// <c>(a.Y &gt; py) != (b.Y &gt; py)</c> rule to avoid double-counting
    /// vertices that lie exactly on the ray.
    /// </summary>
    private static int StraightRayCrossings(double ax, double ay, double bx, double by,
                                            double px, double py)
    {
        bool yAbove = ay > py;
        bool nextAbove = by > py;
        if (yAbove == nextAbove) return 0;
        // Segment straddles the horizontal line at py; count the crossing only
        // if it is at or to the right of the probe.
        double t = (py - ay) / (by - ay);
        double xCross = ax + t * (bx - ax);
        return xCross < px ? 0 : 1;
    }

    /// <summary>
    /// Signed distance from <paramref name="pt"/> to the nearest segment of the
    /// element, measured along the left normal of the tangent at the foot
    /// (positive on the left side). Returns <see cref="double.NaN"/> for
    /// empty / null input.
    /// </summary>
    public double SignedDistanceToCurve(Point pt)
    {
        if (pt is null || !IsValid) return double.NaN;

        double best = double.PositiveInfinity;
        double bestSigned = double.NaN;

        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            var v1 = Vertices[i];
            var v2 = Vertices[i + 1];
            ProjectOnSegment(v1, v2, pt, out double ls, out double d, out _);
            if (d >= best) continue;

            // Foot of the projection and tangent angle at it.
            Point foot;
            double tangent;
            if (v1.B == 0.0)
            {
                double dx = v2.X - v1.X, dy = v2.Y - v1.Y;
                double chord = Math.Sqrt(dx * dx + dy * dy);
                if (chord == 0.0) continue;
                double k = ls / chord;
                foot = new Point(v1.X + dx * k, v1.Y + dy * k);
                tangent = Math.Atan2(dy, dx);
            }
            else
            {
                foot = PointAlongSegment(v1, v2, ls);
                ComputeArcGeometry(v1, v2, out _, out _, out _,
                                   out double cx2, out double cy2, out _);
                double rdx = foot.x - cx2, rdy = foot.y - cy2;
                int sign = Math.Sign(v1.B);
                tangent = sign > 0 ? Math.Atan2(rdx, -rdy) : Math.Atan2(-rdx, rdy);
            }

            // Projection of (pt - foot) onto the left normal of the tangent.
            double nx = -Math.Sin(tangent);
            double ny = Math.Cos(tangent);
            double dxp = pt.x - foot.x;
            double dyp = pt.y - foot.y;
            best = d;
            bestSigned = dxp * nx + dyp * ny;
        }
        return bestSigned;
    }

    /// <summary>
    /// Length along the curve up to the point of the element CLOSEST to <paramref name="pt"/>.
    /// <paramref name="found"/> = true when the nearest segment's foot was strictly
    /// inside that segment; false when it was at an endpoint.
    /// </summary>
    public double PointToMeasure(Point pt, out bool found)
    {
        found = false;
        if (pt is null || !IsValid) return double.NaN;

        double bestDist = double.PositiveInfinity;
        double bestMeasure = double.NaN;
        bool everInside = false;
        double cum = 0.0;

        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            var v1 = Vertices[i];
            var v2 = Vertices[i + 1];
            ProjectOnSegment(v1, v2, pt, out double ls, out double d, out bool inside);
            if (d < bestDist)
            {
                bestDist = d;
                bestMeasure = cum + ls;
                everInside = inside;
            }
            cum += SegmentLength(v1, v2);
        }
        found = everInside;
        return bestMeasure;
    }

    /// <summary>
    /// Projects <paramref name="p"/> onto the segment <paramref name="v1"/>
    /// → <paramref name="v2"/>: perpendicular foot for a straight segment (clamped
    /// to the ends); radial foot on the circle for an arc. Outputs the length
    /// within this segment, the distance to the foot, and <paramref name="inside"/>
    /// true when the foot is strictly inside the segment. For an arc whose foot
    /// falls outside the sweep, the nearer endpoint is used.
    /// </summary>
    public static void ProjectOnSegment(
        Vertex v1, Vertex v2, Point p,
        out double measureInSeg, out double distance, out bool inside)
    {
        measureInSeg = 0.0;
        distance = double.PositiveInfinity;
        inside = false;
        if (p is null) return;

        // ---------------- straight segment ------------------------------
        if (v1.B == 0.0)
        {
            double dx = v2.X - v1.X, dy = v2.Y - v1.Y;
            double seg2 = dx * dx + dy * dy;
            if (seg2 == 0.0)
            {
                distance = Math.Sqrt((p.x - v1.X) * (p.x - v1.X) + (p.y - v1.Y) * (p.y - v1.Y));
                return;
            }
            double u = ((p.x - v1.X) * dx + (p.y - v1.Y) * dy) / seg2;
            double u_clamped = u < 0.0 ? 0.0 : (u > 1.0 ? 1.0 : u);
            double fx = v1.X + dx * u_clamped;
            double fy = v1.Y + dy * u_clamped;
            distance = Math.Sqrt((p.x - fx) * (p.x - fx) + (p.y - fy) * (p.y - fy));
            measureInSeg = u_clamped * Math.Sqrt(seg2);
            inside = u > 0.0 && u < 1.0;
            return;
        }

        // ---------------- arc segment -----------------------------------
        if (!ComputeArcGeometry(v1, v2, out _, out double thetaR, out double R,
                                out double Cx, out double Cy, out double alpha1)) return;

        double vx = p.x - Cx, vy = p.y - Cy;
        double pl = Math.Sqrt(vx * vx + vy * vy);
        if (pl == 0.0)
        {
            distance = R;
            measureInSeg = 0.0;
            return;
        }
        double alphaP = Math.Atan2(vy, vx);
        int sign = Math.Sign(v1.B);
        double sweep = ArcSweepTo(alpha1, alphaP, sign);

        if (sweep <= thetaR + FloatPrecision)
        {
            measureInSeg = sweep * R;
            distance = Math.Abs(pl - R);
            inside = sweep > FloatPrecision && sweep < thetaR - FloatPrecision;
        }
        else
        {
            double dToStart = Math.Sqrt((p.x - v1.X) * (p.x - v1.X) + (p.y - v1.Y) * (p.y - v1.Y));
            double dToEnd   = Math.Sqrt((p.x - v2.X) * (p.x - v2.X) + (p.y - v2.Y) * (p.y - v2.Y));
            double fullArc  = R * thetaR;
            if (dToStart <= dToEnd)
            {
                distance = dToStart;
                measureInSeg = 0.0;
            }
            else
            {
                distance = dToEnd;
                measureInSeg = fullArc;
            }
        }
    }

    // ---------------- signed area + orientation -------------------

    /// <summary>
    /// Signed area of the element as a planar polygon: shoelace sum over the
    /// chords plus, for every arc segment, the circular segment area
    /// 0.5·R²·(θ − sin θ) (added for positive bulges, subtracted for negative).
    /// For an OPEN element the closing term (last→first) is added.
    /// </summary>
    public double SignedArea()
    {
        int n = Vertices.Count;
        if (n < 3) return 0.0;

        double shoelace = 0.0;

        double arcSum = 0.0;
        for (int i = 0; i < n - 1; i++)
        {
            var a = Vertices[i];
            var b = Vertices[i + 1];
            shoelace += (a.X * b.Y) - (b.X * a.Y);

            if (a.B != 0.0)
            {
                double cdx = b.X - a.X;
                double cdy = b.Y - a.Y;
                double chord = Math.Sqrt(cdx * cdx + cdy * cdy);
                if (chord > 0)
                {
                    double theta = 4.0 * Math.Atan(Math.Abs(a.B));
                    double R = chord / (2.0 * Math.Sin(theta / 2.0));
                    double circSegmentArea = 0.5 * R * R * (theta - Math.Sin(theta));
                    arcSum += Math.Sign(a.B) * circSegmentArea;
                }
            }
        }

        if (!IsClosed(FloatPrecision))
        {
            var first = Vertices[0];
            var last = Vertices[n - 1];
            shoelace += (last.X * first.Y) - (first.X * last.Y);
        }

        return 0.5 * shoelace + arcSum;
    }

    /// <summary>
    /// Planar area (absolute value of <see cref="SignedArea"/>).
    /// </summary>
    public double Area() => Math.Abs(SignedArea());

    /// <summary>
    /// True when vertex orientation is CLOCKWISE (signed area &lt; 0).
    /// </summary>
    public bool IsClockwise() => SignedArea() < 0.0;

    /// <summary>
    /// True when vertex orientation is COUNTER-CLOCKWISE (signed area &gt; 0).
    /// </summary>
    public bool IsCounterClockwise() => SignedArea() > 0.0;

    /// <summary>
    /// Reverses the element in place if it is CLOCKWISE so the result is
    /// counter-clockwise. Returns <c>true</c> when a reversal happened.
    /// </summary>
    public bool NormaliseToCCW()
    {
        if (Vertices.Count < 3) return false;
        double signed = SignedArea();
        if (signed >= 0.0) return false;
        Reverse();
        return true;
    }

    /// <summary>
    /// Centroid of the vertex polygon (shoelace formula over the chords; bulges
    /// are ignored). Returns null for fewer than 3 vertices or a zero area.
    /// </summary>
    public Point AreaCentroid()
    {
        int n = Vertices.Count;
        if (n < 3) return null;
        double a = 0.0;
        double cx = 0.0;
        double cy = 0.0;
        for (int i = 0; i < n; i++)
        {
            Vertex va = Vertices[i];
            Vertex vb = Vertices[(i + 1) % n];
            double cross = (va.X * vb.Y) - (vb.X * va.Y);
            a += cross;
            double sa = (va.X + vb.X) * cross, sb = (va.Y + vb.Y) * cross;
            cx += sa;
            cy += sb;
        }
        a *= 0.5;
        if (a == 0.0) return null;
        double desc = 1.0 / (6.0 * a);
        return new Point(cx * desc, cy * desc);
    }

    /// <summary>
    /// Drops vertices whose (X, Y) duplicates the NEXT one within <paramref name="prec"/>.
    /// The last vertex is always kept. Returns the number of vertices dropped.
    /// </summary>
    public int RemoveDuplicateVertices(double prec = FloatPrecision)
    {
        if (Vertices.Count < 2) return 0;
        var keep = new List<Vertex>(Vertices.Count);
        int dropped = 0;
        for (int i = 0; i < Vertices.Count; i++)
        {
            if (i == Vertices.Count - 1)
            {
                keep.Add(Vertices[i]);
                continue;
            }
            bool sameAsNext =
                Math.Abs(Vertices[i].X - Vertices[i + 1].X) < prec &&
                Math.Abs(Vertices[i].Y - Vertices[i + 1].Y) < prec;
            if (sameAsNext) { dropped++; continue; }
            keep.Add(Vertices[i]);
        }
        if (dropped > 0) Vertices = keep;
        return dropped;
    }

    /// <summary>
    /// Splits the element into one two-vertex element per segment, optionally
    /// keeping only arcs or only lines.
    /// </summary>
    public Curve ToSegments(bool includeArcs = true, bool includeLines = true)
    {
        var result = new Curve();
        if (!includeArcs && !includeLines) return result;

        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            bool isArc = Vertices[i].B != 0.0;
            if (isArc && !includeArcs) continue;
            if (!isArc && !includeLines) continue;

            var seg = new CurveElement();
            seg.Vertices.Add(Vertices[i]);
            var next = Vertices[i + 1];
            seg.Vertices.Add(new Vertex(next.X, next.Y, 0.0));
            result.AddCurveElement(seg);
        }
        return result;
    }

    /// <summary>
    /// All perpendicular feet of <paramref name="pt"/> that fall strictly inside a
    /// segment (within <paramref name="limit"/> when it is positive). Each point is
    /// evaluated on this element.
    /// </summary>
    public List<Point> Perpendicular(Point pt, double limit = 0.0)
    {
        var result = new List<Point>();
        if (pt == null || !IsValid) return result;

        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            var v1 = Vertices[i];
            var v2 = Vertices[i + 1];
            double segLen = SegmentLength(v1, v2);
            ProjectOnSegment(v1, v2, pt, out double ls, out double d, out bool inside);
            if (limit > 0.0 && d > limit) continue;
            if (!inside) continue;

            Point foot = v1.B == 0.0
                ? new Point(v1.X + (v2.X - v1.X) * (ls / segLen), v1.Y + (v2.Y - v1.Y) * (ls / segLen))
                : PointAlongSegment(v1, v2, ls);
            foot.EvaluateOnCurve(this, 1e-6);
            result.Add(foot);
        }
        return result;
    }

    /// <summary>
    /// The nearest perpendicular foot of <paramref name="pt"/> that falls strictly
    /// inside a segment (within <paramref name="limit"/> when it is positive), or null.
    /// </summary>
    public Point PerpendicularClosestOne(Point pt, double limit = 0.0)
    {
        if (pt == null || !IsValid) return null;

        double best = double.PositiveInfinity;
        Point bestPoint = null;
        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            var v1 = Vertices[i];
            var v2 = Vertices[i + 1];
            ProjectOnSegment(v1, v2, pt, out double ls, out double d, out bool inside);
            if (!inside) continue;
            if (limit > 0.0 && d > limit) continue;
            if (d >= best) continue;

            double segLen = SegmentLength(v1, v2);
            Point foot = v1.B == 0.0
                ? new Point(v1.X + (v2.X - v1.X) * (ls / segLen), v1.Y + (v2.Y - v1.Y) * (ls / segLen))
                : PointAlongSegment(v1, v2, ls);
            best = d;
            bestPoint = foot;
        }
        bestPoint?.EvaluateOnCurve(this, 1e-6);
        return bestPoint;
    }

    // -----------------------------------------------------------------------
    // TESSELATION — sub-divide every arc segment into N straight pieces.
    // -----------------------------------------------------------------------
    /// <summary>
    /// Tesselates EVERY ARC segment into straight pieces. The number of pieces is
    /// either explicit (<paramref name="numberOfDivisions"/>, per segment or per full
    /// circle) or derived from <paramref name="maxSegmentLength"/>.
    /// </summary>
    /// <param name="maxSegmentLength">
    /// Target piece length when <paramref name="numberOfDivisions"/> is 0. When
    /// <paramref name="calculateMaxSegFromBoundingBox"/> is true it is replaced by
    /// 1/100 of the bounding-box diagonal.
    /// </param>
    public CurveElement Tesselate(
        double maxSegmentLength = 0.05,
        int numberOfDivisions = 0,
        bool calculateMaxSegFromBoundingBox = false,
        bool useNumberOfDivisionAsFullCircle = false)
    {
        if (!HasBulge()) return CloneShallow();

        if (calculateMaxSegFromBoundingBox)
        {
            GetBoundingBox(out double xMin, out double xMax, out double yMin, out double yMax,
                           out _, out _);
            double bx = xMax - xMin, by = yMax - yMin;
            maxSegmentLength = Math.Sqrt(bx * bx + by * by) / 100.0;
            if (maxSegmentLength <= 0.0) maxSegmentLength = 0.05;
        }

        return TesselateCore(
            (Vertex v1, Vertex v2) =>
            {
                if (useNumberOfDivisionAsFullCircle && numberOfDivisions > 0)
                {
                    // divisions per fraction of the full circle subtended by this segment.
                    const double twoPi = Math.PI * 2.0;
                    ComputeArcGeometry(v1, v2, out _, out double theta_v, out _, out _, out _, out _);
                    int local = (int)(Math.Abs(theta_v) / twoPi * numberOfDivisions);
                    return Math.Max(1, local);
                }
                if (numberOfDivisions > 0) return numberOfDivisions;
                double segLen = SegmentLength(v1, v2);
                return (int)(segLen / maxSegmentLength) + 1;
            });
    }

    /// <summary>
    /// Tesselates EVERY ARC segment into straight pieces no longer (along the arc)
    /// than <paramref name="maxSegmentLength"/>.
    /// </summary>
    /// <param name="maxSegmentLength">
    /// Upper bound for the piece length. MUST be &gt; 0 — otherwise an
    /// ArgumentOutOfRangeException is thrown.
    /// </param>
    public CurveElement TesselateBySegmentLength(double maxSegmentLength)
    {
        if (!HasBulge()) return CloneShallow();
        if (maxSegmentLength <= 0.0)
            throw new ArgumentOutOfRangeException(
                nameof(maxSegmentLength), "maxSegmentLength must be positive.");
        return TesselateCore(
            (Vertex v1, Vertex v2) =>
            {
                double segLen = SegmentLength(v1, v2);
                if (segLen <= maxSegmentLength) return 1;
                return (int)(segLen / maxSegmentLength) + 1;
            });
    }

    // -----------------------------------------------------------------------
    // Tesselation helpers.
    // -----------------------------------------------------------------------
    private CurveElement CloneShallow()
    {
        return new CurveElement
        {
            Vertices = new List<Vertex>(Vertices),
            Properties = new Dictionary<string, object>(Properties ?? new Dictionary<string, object>()),
        };
    }

    private CurveElement TesselateCore(Func<Vertex, Vertex, int> divisionsFor)
    {
        var result = new CurveElement
        {
            Properties = new Dictionary<string, object>(Properties ?? new Dictionary<string, object>()),
        };
        int total = Vertices.Count;
        if (total < 2)
        {
            result.Vertices = new List<Vertex>(Vertices);
            return result;
        }

        bool closed = IsClosed(FloatPrecision);
        int lastIdx = total - 1;
        int iterEnd = lastIdx;
        if (!closed && Vertices[lastIdx - 1].B != 0.0) iterEnd = lastIdx - 1; // trailing arc on an open element

        bool isOpen = iterEnd == 0;

        for (int i = 0; i <= iterEnd; i++)
        {
            var v1 = Vertices[i];
            if (v1.B == 0.0 || i == lastIdx)
            {
                result.Vertices.Add(new Vertex(v1.X, v1.Y, 0.0));
                continue;
            }
            var v2 = Vertices[i + 1];
            int local = Math.Max(1, divisionsFor(v1, v2));
            double segLen = SegmentLength(v1, v2);
            int kStop = isOpen ? local : local - 1;
            for (int k = 0; k <= kStop; k++)
            {
                double px, py;
                if (k == 0) { px = v1.X; py = v1.Y; }
                else if (k == local) { px = v2.X; py = v2.Y; }
                else
                {
                    var pt = PointAlongSegment(v1, v2, segLen * k / local);
                    px = pt.x; py = pt.y;
                }
                result.Vertices.Add(new Vertex(px, py, 0.0));
            }
        }

        if (!closed && iterEnd == lastIdx - 1 && lastIdx >= 2)
        {
            var last = Vertices[lastIdx];
            result.Vertices.Add(new Vertex(last.X, last.Y, 0.0));
        }
        return result;
    }

    // -----------------------------------------------------------------------
    // DIVIDER — arc-aware uniform division.
    //   Walks the polyline segment by segment, carrying the remainder between
    //   them so the spacing is continuous across segments and arcs.
    // -----------------------------------------------------------------------

    /// <summary>
    /// Returns positions and tangent directions along the element at EQUAL
    /// length increments. In DivideMode <paramref name="spacing"/> is the number of
    /// divisions; <see cref="DividerOptions.StartAt"/> offsets the first sample.
    /// </summary>
    /// <returns>Empty list for degenerate input.</returns>
    public IReadOnlyList<DividerSample> Divider(double spacing, DividerOptions opt = null)
    {
        opt = opt ?? new DividerOptions();
        var results = new List<DividerSample>();
        if (Vertices.Count < 2) return results;
        // spacing==0 with no StartAt leaves nothing to sample.
        if (spacing == 0.0 && opt.StartAt == 0.0) return results;

        // DivideMode → "spacing" means NUMBER OF DIVISIONS.
        double effectiveSpacing = opt.DivideMode ? Length() / spacing : spacing;
        if (effectiveSpacing == 0.0) effectiveSpacing = 0.001;

        double cumLen = 0.0;
        double carry = opt.StartAt;
        int count = 1;
        int n = Vertices.Count;

        for (int i = 0; i < n - 1; i++)
        {
            var v1 = Vertices[i];
            var v2 = Vertices[i + 1];
            double dx = v2.X - v1.X, dy = v2.Y - v1.Y;
            double chord = Math.Sqrt(dx * dx + dy * dy);
            if (chord == 0.0) continue;

            if (v1.B == 0.0)
            {
                // straight segment
                double ang = Math.Atan2(dy, dx);
                double prev = cumLen;
                cumLen += chord;
                for (double t = effectiveSpacing - prev + carry; t <= chord + opt.Precision; t += effectiveSpacing)
                {
                    double px = v1.X + t * Math.Cos(ang);
                    double py = v1.Y + t * Math.Sin(ang);
                    results.Add(new DividerSample
                    {
                        X = px, Y = py, Angle = ang,
                        Measure = count * effectiveSpacing + opt.StartAt,
                        SegmentIndex = i,
                    });
                    if (opt.OnlyOne) return FinaliseEndpoints(results, opt);
                    count++;
                    cumLen -= effectiveSpacing;
                }
                carry = 0.0;
            }
            else
            {
                // arc segment
                if (!ComputeArcGeometry(v1, v2, out _, out double thetaR,
                    out double R, out double Cx, out double Cy, out _)) continue;

                double arcLen = R * Math.Abs(thetaR);
                if (cumLen + arcLen < effectiveSpacing) { cumLen += arcLen; continue; }

                double anglePoint = Math.Atan2(v1.Y - Cy, v1.X - Cx);
                int sign = v1.B > 0 ? 1 : -1;
                double t = effectiveSpacing - cumLen + carry;

                while (t + opt.Precision < arcLen)
                {
                    double angle = t * sign / R;
                    double xStep = Cx + Math.Cos(anglePoint + angle) * R;
                    double yStep = Cy + Math.Sin(anglePoint + angle) * R;
                    double tangAng = sign > 0 ? anglePoint + angle + Math.PI / 2.0 : anglePoint + angle - Math.PI / 2.0;
                    results.Add(new DividerSample
                    {
                        X = xStep, Y = yStep, Angle = tangAng,
                        Measure = count * effectiveSpacing + opt.StartAt,
                        SegmentIndex = i,
                    });
                    if (opt.OnlyOne) return FinaliseEndpoints(results, opt);
                    count++;
                    t += effectiveSpacing;
                }
                // length since the last sample carries into the next segment
                cumLen = arcLen - (t - effectiveSpacing);
                carry = 0.0;
            }
        }

        return FinaliseEndpoints(results, opt);
    }

    /// <summary>Adds the final / initial points to the divided samples according to the options.</summary>
    private List<DividerSample> FinaliseEndpoints(List<DividerSample> samples, DividerOptions opt)
    {
        if (opt.OnlyOne || samples == null) return samples;

        if (opt.AddFinalPoint && Vertices.Count >= 2)
        {
            var last = Vertices[^1];
            bool already = samples.Count > 0 && IsCoincident(
                samples[^1].X, samples[^1].Y, last.X, last.Y);
            if (!already)
            {
                double m = Length();
                double ang = TangentAngleAtMeasure(Math.Max(0.0, m - 0.0001));
                samples.Add(new DividerSample { X = last.X, Y = last.Y, Angle = ang, Measure = m, SegmentIndex = Vertices.Count - 2 });
            }
        }
        if (opt.AddInitialPoint && Vertices.Count >= 2)
        {
            var first = Vertices[0];
            double ang = TangentAngleAtMeasure(0.0001);
            samples.Insert(0, new DividerSample { X = first.X, Y = first.Y, Angle = ang, Measure = 0.0, SegmentIndex = 0 });
        }
        return samples;
    }

    /// <summary>Returns true when two points lie within the per-axis tolerance.</summary>
    private static bool IsCoincident(double ax, double ay, double bx, double by, double tol = 1e-7)
        => Math.Abs(ax - bx) <= tol && Math.Abs(ay - by) <= tol;

    // -----------------------------------------------------------------------
    // STATIONING — station marks along the element built on Divider(),
    //   honouring LengthInitial / LengthFactor.
    // -----------------------------------------------------------------------

    /// <summary>
    /// Station marks along the element at every minor interval, optionally offset
    /// perpendicular to the tangent, with major marks and their labels.
    /// </summary>
    public IReadOnlyList<StationMark> Estaq(StationOptions opt = null)
    {
        opt = opt ?? new StationOptions();
        var results = new List<StationMark>();
        if (Vertices.Count < 2) return results;

        double factor = EffectiveLengthFactor;
        double phase = opt.MinorInterval > 0.0
            ? FloorMod(LengthInitial, opt.MinorInterval)
            : 0.0;
        double lo = opt.MinorInterval - phase;
        if (Math.Abs(lo - opt.MinorInterval) < FloatPrecision) lo = 0.0;
        double stepRaw = (lo == 0.0 ? 0.0 : lo - opt.MinorInterval) / factor;
        double maxJump = opt.MinorInterval / factor;

        var divs = Divider(maxJump, new DividerOptions
        {
            StartAt = stepRaw,
            AddInitialPoint = opt.IncludeInitial,
            AddFinalPoint = opt.IncludeFinal,
        });
        for (int i = 0; i < divs.Count; i++)
        {
            var pt = divs[i];
            double sx = pt.X, sy = pt.Y;
            // Offset perpendicular to the tangent direction.
            if (opt.Offset != 0.0)
            {
                sx += Math.Cos(pt.Angle + Math.PI / 2.0) * opt.Offset;
                sy += Math.Sin(pt.Angle + Math.PI / 2.0) * opt.Offset;
            }
            double station = LengthRealToNormalised(pt.Measure, inverted: false);
            bool isMajor = (opt.IncludeInitial && i == 0)
                || (opt.IncludeFinal && i == divs.Count - 1)
                || (opt.MajorInterval > 0.0 && IsCloseToMultiple(station, opt.MajorInterval, 1e-6));
            results.Add(new StationMark
            {
                X = sx, Y = sy, Angle = pt.Angle,
                Station = station,
                IsMajor = isMajor,
                MajorLabel = isMajor ? FormatMajor(station, opt) : "",
                MinorLabel = FormatMinor(station, opt),
                CurveElementIndex = 0,
            });
        }
        return results;
    }

    // Major label: station / 20 rounded when EstacaDe20 is set, otherwise the
    // km+metre pattern from FormatKmPlus.
    private static string FormatMajor(double station, StationOptions opt)
    {
        if (opt.EstacaDe20)
            return (Math.Round(station / 20.0)).ToString("0", System.Globalization.CultureInfo.InvariantCulture);
        return FormatKmPlus(station, opt.MajorFormat);
    }

    private static string FormatMinor(double station, StationOptions opt)
        => Math.Round(station).ToString("0", System.Globalization.CultureInfo.InvariantCulture);

    /// <summary>
    /// Formats a station as "km+metres" when <paramref name="pattern"/> starts with
    /// "0+000"; the number of fraction digits is taken from the pattern (e.g.
    /// "0+000.0" yields "42+742.3"). Other patterns are used as a plain numeric
    /// format string.
    /// </summary>
    private static string FormatKmPlus(double station, string pattern)
    {
        if (pattern != null && pattern.StartsWith("0+000"))
        {
            int fracLen = 0;
            int decPoint = pattern.IndexOf('.');
            if (decPoint >= 0) fracLen = pattern.Length - decPoint - 1;
            double sign = station < 0 ? -1 : 1;
            double abs = Math.Round(Math.Abs(station), fracLen);
            long kmPart = (long)Math.Floor(abs / 1000.0);
            double frac = abs - kmPart * 1000.0;
            string fracFmt = "000";
            if (fracLen > 0) fracFmt = "000." + new string('0', fracLen);
            string body = (sign < 0 ? "-" : "") + kmPart.ToString(System.Globalization.CultureInfo.InvariantCulture)
                + "+" + frac.ToString(fracFmt, System.Globalization.CultureInfo.InvariantCulture);
            return body;
        }
        return station.ToString(pattern ?? "0", System.Globalization.CultureInfo.InvariantCulture);
    }

    private static bool IsCloseToMultiple(double value, double step, double tol = 1e-6)
    {
        if (step == 0.0) return false;
        double q = FloorMod(value, step);
        return q < tol || (step - q) < tol;
    }

    private static double FloorMod(double a, double n)
    {
        return a - Math.Floor(a / n) * n;
    }

    // =======================================================================
    //  STATION EQUATIONS + LengthInitialValue + KmFromPoint
    // =======================================================================
    //
    //  A station equation is an offset in the station numbering recorded at a
    //  raw length (arc-length from the start) with a delta. Together with the
    //  Properties["LengthInitialValue"] base shift, the station numbering is
    //
    //     station = raw + LengthInitialValue + sum{ delta_i : raw_i <= raw }

    /// <summary>
    /// True if the element has a station-equation container.
    /// </summary>
    public bool HasStationEquations() => Properties != null && Properties.ContainsKey(K_STATION_EQUATIONS);

    /// <summary>
    /// Ensures the station-equation container exists, creating an empty
    /// <c>List&lt;double[]&gt;</c> when missing.
    /// </summary>
    public void EnsureStationEquations()
    {
        EnsureProperties();
        if (!Properties.ContainsKey(K_STATION_EQUATIONS))
            Properties[K_STATION_EQUATIONS] = new List<double[]>();
    }

    /// <summary>
    /// Removes all station equations from this element.
    /// </summary>
    public bool DeleteStationEquations()
    {
        if (Properties is null) return false;
        return Properties.Remove(K_STATION_EQUATIONS);
    }

    /// <summary>
    /// Adds a station equation at the given RAW length with the given DELTA.
    /// The list stays in insertion order; lookups sum every delta with raw &lt;= the
    /// queried raw, so the order does not matter.
    /// </summary>
    public void AddStationEquation(double raw, double delta)
    {
        EnsureStationEquations();
        // normalise to the mutable List<double[]> shape for in-place append
        var list = NormalizeEquationsToNativeList();
        list.Add(new[] { raw, delta });
    }

    /// <summary>
    /// Adds a station equation at <paramref name="raw"/> whose delta makes the
    /// station there read <paramref name="aheadStation"/>:
    /// <code>
    /// delta = ahead_station − RawToStation(raw)
    /// </code>
    /// </summary>
    public void AddEquationByAhead(double raw, double aheadStation)
    {
        double baseStation = RawToStation(raw);
        AddStationEquation(raw, aheadStation - baseStation);
    }

    /// <summary>
    /// Returns all recorded station equations in insertion order as a fresh
    /// <c>(raw, delta)</c> list.
    /// </summary>
    public List<(double RawBreak, double Delta)> GetStationEquations()
    {
        var result = new List<(double RawBreak, double Delta)>();
        if (Properties == null || !Properties.TryGetValue(K_STATION_EQUATIONS, out var raw) || raw is null)
            return result;

        if (raw is List<double[]> native)
        {
            foreach (var p in native)
                if (p != null && p.Length >= 2)
                    result.Add((p[0], p[1]));
            return result;
        }

        if (raw is JArray jarr)
        {
            // Deserialised shape: JArray of [raw, delta] pairs.
            foreach (var jToken in jarr)
            {
                if (jToken is not JArray pair || pair.Count < 2) continue;
                result.Add((pair[0].Value<double>(), pair[1].Value<double>()));
            }
            return result;
        }

        return result;
    }

    /// <summary>
    /// Returns the SUM of all station-equation deltas recorded at
    /// raw &lt;= <paramref name="raw"/>.
    /// </summary>
    public double GetDeltaAtRaw(double raw)
    {
        double acc = 0.0;
        foreach (var (r, d) in GetStationEquations())
            if (r <= raw) acc += d;
        return acc;
    }

    /// <summary>
    /// Converts a RAW length to its STATION value:
    /// <code>
    /// station = raw + LengthInitialValue + Σ{ delta_i : raw_i ≤ raw }
    /// </code>
    /// </summary>
    /// <param name="raw">Raw length from the element start.</param>
    public double RawToStation(double raw)
    {
        double lengthInitial = ReadDoubleProp(K_LENGTH_INITIAL_VALUE_LITERAL);
        return raw + lengthInitial + GetDeltaAtRaw(raw);
    }

    /// <summary>
    /// Converts a STATION value back to its RAW length by fixed-point iteration
    /// (5 passes).
    /// </summary>
    public double StationToRaw(double station)
    {
        double lengthInitial = ReadDoubleProp(K_LENGTH_INITIAL_VALUE_LITERAL);
        double baseS = lengthInitial;
        double raw = station;
        for (int i = 0; i < 5; i++)
        {
            double delta = GetDeltaAtRaw(raw);
            raw = station - baseS - delta;
        }
        return raw;
    }

    /// <summary>
    /// Projects the probe point onto the element and returns its station value
    /// with station equations applied.
    /// </summary>
    /// <param name="pt">Probe coordinate.</param>
    /// <param name="success">Set to <c>true</c> when the probe was projected.</param>
    /// <param name="distanceToEixo">Signed distance from the probe to the element.</param>
    /// <param name="limit">
    /// Optional maximum distance; beyond it the result is double.NaN. 0 disables the limit.
    /// </param>
    public double KmFromPointEquation(Point pt, out bool success, out double distanceToEixo, double limit = 0.0)
    {
        success = false;
        distanceToEixo = 0.0;
        if (pt == null) return double.NaN;

        var p = new Point(pt.x, pt.y);
        var pEix = p.EvaluateOnCurve(this, 1e-6);
        if (pEix == null || !pEix.WasFound) return double.NaN;
        if (limit > 0.0 && pEix.ExtensionToLine > limit) return double.NaN;

        success = true;
        distanceToEixo = -pEix.ExtensionToLineSigned;
        return RawToStation(pEix.ExtensionAlongLine);
    }

    // ---- small helpers ----------------------------------------------

    /// <summary>
    /// Returns the station-equation payload as a <c>List&lt;double[]&gt;</c>,
    /// converting it from the deserialised JArray shape when needed.
    /// </summary>
    private List<double[]> NormalizeEquationsToNativeList()
    {
        if (Properties!.TryGetValue(K_STATION_EQUATIONS, out var cur) && cur is List<double[]> a) return a;

        var list = new List<double[]>();
        foreach (var (raw, delta) in GetStationEquations()) list.Add(new[] { raw, delta });
        Properties[K_STATION_EQUATIONS] = list;
        return list;
    }

    /// <summary>Reads / writes Properties["alignment.type"]. Empty string when absent.</summary>
    public string Tipo
    {
        get => GetOwnProperty("alignment.type")?.ToString() ?? "";
        set
        {
            if (Properties is null) Properties = new Dictionary<string, object?>();
            if (string.IsNullOrEmpty(value)) Properties.Remove("alignment.type");
            else Properties["alignment.type"] = value;
        }
    }

    // =======================================================================
    //  KmFromPoint
    // =======================================================================

    /// <summary>
    /// Projects a probe point onto this element and returns the station value
    /// (using station equations when present, otherwise LengthInitial / LengthFactor).
    /// Out-params carry the signed distance from the element and the angle at the foot.
    /// </summary>
    public double GetKmFromPoint(Point pt, out bool success, out double distanceToEixo, out double angleAtEixo, double limit = 0.0)
    {
        success = false;
        distanceToEixo = 0.0;
        angleAtEixo = 0.0;
        if (pt == null) return double.NaN;
        if (HasStationEquations())
        {
            double v = KmFromPointEquation(pt, out success, out distanceToEixo, limit);
            if (success)
            {
                var ptEixo = new Point(pt.x, pt.y);
                var p = ptEixo.EvaluateOnCurve(this, 1e-6);
                angleAtEixo = p?.AngleAlongLine ?? 0.0;
            }
            return v;
        }

        var ptPt = new Point(pt.x, pt.y);
        var pEix = ptPt.EvaluateOnCurve(this, 1e-6);
        if (pEix == null || !pEix.WasFound) return double.NaN;
        if (limit > 0.0 && pEix.ExtensionToLine > limit) return double.NaN;

        success = true;
        distanceToEixo = -pEix.ExtensionToLineSigned;
        angleAtEixo = pEix.AngleAlongLine;
        return LengthRealToNormalised(pEix.ExtensionAlongLine, false);
    }

    /// <summary>
    /// Same station as <see cref="GetKmFromPoint"/> without the out-params.
    /// </summary>
    public double PtToKm(Point pt, double limit = 0.0)
    {
        bool ok;
        double d;
        double a;
        return GetKmFromPoint(pt, out ok, out d, out a, limit);
    }

    /// <summary>
    /// Station value formatted as "km+metres"; "" when the probe can't be
    /// projected onto the element.
    /// </summary>
    public string GetKmFromPointFormatted(Point pt, double limit = 0.0)
    {
        double v = GetKmFromPoint(pt, out bool ok, out _, out _, limit);
        return ok ? FormatKmPlus(v, "0+000") : "";
    }

    // =======================================================================
    //  CSV lookups by station.
    // =======================================================================

    /// <summary>
    /// Looks up a property of the element by station through its CSV table,
    /// falling back to the parent <see cref="Curve"/> when the element has no
    /// value. <paramref name="csvPropFound"/> is true when a CSV reference for the
    /// key was present; <paramref name="valueFound"/> is true when a non-empty
    /// value was returned.
    /// </summary>
    public string GetCsvInformation(double km, string item, out bool csvPropFound, out bool valueFound, bool tryFromParentIfNotFound = true)
    {
        csvPropFound = false; valueFound = false;
        if (string.IsNullOrEmpty(item)) return "";

        // 1: local property keyed by item.
        object? local = GetOwnProperty(item);
        string ret = TryProcv(km, local, out bool foundLoc, out bool valLoc);
        if (foundLoc) csvPropFound = true;
        if (valLoc && ret != "") { valueFound = true; return ret; }

        // 2: parent (Parent.Properties[item]).
        if (tryFromParentIfNotFound && Parent != null && Parent.Properties != null
            && Parent.Properties.TryGetValue(item, out object? fathers))
        {
            ret = TryProcv(km, fathers, out bool foundF, out _);
            if (foundF) csvPropFound = true;
            if (ret != "") valueFound = true;
            return ret;
        }

        return ret;
    }

    /// <summary>
    /// Overload without the found flags.
    /// </summary>
    public string GetCsvInformation(double km, string item, bool tryFromParentIfNotFound = true)
        => GetCsvInformation(km, item, out _, out _, tryFromParentIfNotFound);

    /// <summary>
    /// Returns the looked-up value parsed as a number; 0.0 on missing or
    /// unparseable values.
    /// </summary>
    public double GetCsvInformationDouble(double km, string item, bool tryFromParentIfNotFound = true)
    {
        string s = GetCsvInformation(km, item, tryFromParentIfNotFound);
        return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out double d) ? d : 0.0;
    }

    /// <summary>
    /// Projects a probe onto the element, then looks up the requested 
    /// item — "" when the probe can't be projected or the item is absent.
    /// </summary>
    public string GetCsvInformationPoint(Point pt, string item)
    {
        double km = PtToKm(pt);
        if (double.IsNaN(km)) return "";
        return GetCsvInformation(km, item, tryFromParentIfNotFound: true);
    }

    // ---- design speed / traffic convenience accessors ----

    /// <summary>
    /// Returns the design speed at the given station.
    /// </summary>
    public double GetVeloDiretrizFromKm(double km)
        => GetCsvInformationDouble(km, K_VELOCIDADE_DIRETRIZ);

    /// <summary>
    /// Returns the average daily traffic (VDM) at the given station.
    /// </summary>
    public double GetVdmFromKm(double km)
        => GetCsvInformationDouble(km, K_VDM_VIA);

    // ---- internals --------------------------------------------------

    /// <summary>Returns the alignment properties of this element.</summary>
    /// <param name="includeParent">Whether the parent curve's properties are also considered.</param>
    public Alignment.EixoProperties GetEixoProperties(bool includeParent = true)
        => Alignment.EixoProperties.FromCurveElement(this, includeParent);
        

    /// <summary>
    /// Returns a text dump for the projection of <paramref name="pt"/>: a
    /// "Km: XXX.X (real: NNN.N)" header, a blank line, and one "key = value" line
    /// per property. Values that reference a CSV file are replaced by the CSV
    /// lookup at the station. Non-scalar JSON values, "Acad.*" keys and the Id are
    /// skipped. Returns "not found" when the probe can't be projected.
    /// </summary>
    public string RetrieveCsvInformationAll(Point pt, out double estaca)
    {
        estaca = 0.0;
        if (pt == null || !IsValid) return "not found";

        var probe = new Point(pt.x, pt.y);
        var projected = probe.EvaluateOnCurve(this, 1e-6);
        if (projected == null || !projected.WasFound) return "not found";

        double real = projected.ExtensionAlongLine;
        double estaque = LengthRealToNormalised(real, false);
        estaca = Math.Round(estaque, 1);

        var sb = new System.Text.StringBuilder();
        sb.Append("Km: ").Append(estaca.ToString("0.0", CultureInfo.InvariantCulture));
        sb.Append(" (real: ").Append(real.ToString("0.0", CultureInfo.InvariantCulture)).Append(")\r\n\r\n");

        if (Properties != null)
        {
            foreach (var kv in Properties)
            {
                var key = kv.Key;
                string? valueText;

                if (kv.Value is JObject nested)
                {
                    // Nested data object: print its extracted data string, or a marker.
                    string extracted = CsvLookup.ExtractDataString(nested);
                    valueText = !string.IsNullOrEmpty(extracted) ? extracted : "[Object]";
                }
                else if (kv.Value is JToken tokenProp && tokenProp is not JValue)
                {
                    // Other non-scalar JSON shapes are not printed.
                    continue;
                }
                else if (key.StartsWith("Acad.", StringComparison.Ordinal) || key == K_ID)
                {
                    continue;
                }
                else
                {
                    var tokenText = kv.Value is JValue jv
                        ? Convert.ToString(jv.Value, CultureInfo.InvariantCulture) // scalar JValue
                        : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                    valueText = tokenText ?? "";
                }

                // CSV lookup when the value references a CSV file (never for RgbColor).
                bool isCsvRef = CsvLookup.IsCsvText(valueText, true);
                if (isCsvRef && key != K_RGBCOLOR)
                {
                    sb.Append(key).Append(" = ")
                      .Append(CsvLookup.ProcvFromCsv(estaque, valueText, true))
                      .Append("\r\n");
                }
                else
                {
                    sb.Append(key).Append(" = ").Append(valueText).Append("\r\n");
                }
            }
        }

        return sb.ToString();
    }

    /// <summary>Area = length * (this element's own width, or the supplied default when zero).</summary>
    public double AreaLinear(double defaultWidth = 0.0)
    {
        double w = ReadDoubleProp("Acad.ConstantWidth");
        return Length() * (w == 0.0 ? defaultWidth : w);
    }

    private object? GetOwnProperty(string key)
    {
        if (Properties is null) return null;
        return Properties.TryGetValue(key, out var v) ? v : null;
    }

    /// <summary>
    /// Looks up <paramref name="km"/> in the CSV table referenced by
    /// <paramref name="prop"/>. <paramref name="found"/> is true when the property
    /// is a CSV reference; <paramref name="lookupOk"/> reports the lookup result.
    /// </summary>
    private static string TryProcv(double km, object? prop, out bool found, out bool lookupOk)
    {
        found = false; lookupOk = false;
        if (prop is null) return "";

        if (!CsvLookup.IsCsvText(prop, true)) return "";

        found = true;
        return CsvLookup.ProcvFromCsv(km, prop, out lookupOk, true);
    }

    /// <summary>
    /// Inserts a vertex before position <paramref name="beforeIndex0Based"/>
    /// (0..Count). Returns false on an out-of-range index.
    /// </summary>
    public bool AddVertex(double x, double y, int beforeIndex0Based, double bulge = 0.0)
    {
        if (beforeIndex0Based < 0 || beforeIndex0Based > Vertices.Count) return false;
        Vertices.Insert(beforeIndex0Based, new Vertex(x, y, bulge));
        return true;
    }

    /// <summary>
    /// Adds a new vertex at (x, y) right after the start of the segment on which
    /// its projection falls. Returns false when the point can't be projected.
    /// </summary>
    public bool AddVertexClosest(double x, double y)
    {
        if (!IsValid) return false;
        var p = new Point(x, y);
        var pEixo = p.EvaluateOnCurve(this, 1e-6);
        if (pEixo == null || !pEixo.WasFound) return false;
        // Insert after foot's segment = before (segment+1)-th vertex.
        return AddVertex(x, y, pEixo.FoundAtSegment + 1, 0.0);
    }

    /// <summary>
    /// Replaces a vertex position (and optionally its bulge).
    /// </summary>
    /// <param name="bulge">null = preserve existing; non-null = override.</param>
    public bool SubstituteVertex(double x, double y, int index, double? bulge = null)
    {
        if (index < 0 || index >= Vertices.Count) return false;
        var v = Vertices[index];
        Vertices[index] = new Vertex(x, y, bulge ?? v.B);
        return true;
    }

    /// <summary>
    /// Removes a vertex. Returns false on an out-of-range index.
    /// </summary>
    public bool RemoveVertex(int index)
    {
        if (index < 0 || index >= Vertices.Count) return false;
        Vertices.RemoveAt(index);
        return true;
    }

    /// <summary>Removes the last vertex.</summary>
    public bool RemoveLastVertex() => RemoveVertex(Vertices.Count - 1);

    /// <summary>
    /// Index of the vertex nearest to the supplied probe point. Returns -1 on
    /// empty input.
    /// </summary>
    public int ClosestVertexIndex(Point pt)
    {
        if (pt == null || Vertices.Count == 0) return -1;
        int best = 0;
        double min = double.PositiveInfinity;
        for (int i = 0; i < Vertices.Count; i++)
        {
            double dx = Vertices[i].X - pt.x;
            double dy = Vertices[i].Y - pt.y;
            double d = dx * dx + dy * dy; // squared distance — same order as Sqrt; cheaper.
            if (d < min) { min = d; best = i; }
        }
        return best;
    }

    /// <summary>
    /// Closes an open element with a straight segment back to the first vertex.
    /// </summary>
    /// <param name="resetLastVertexBulge">true sets the last vertex's bulge to 0 so
    /// the closing segment is straight.</param>
    public CurveElement CloseWithStraightLine(bool resetLastVertexBulge = true)
    {
        if (!IsValid || IsClosed(FloatPrecision) || IsLine()) return this;
        if (resetLastVertexBulge)
        {
            var last = Vertices[Vertices.Count - 1];
            Vertices[Vertices.Count - 1] = new Vertex(last.X, last.Y, 0.0);
        }
        var first = Vertices[0];
        Vertices.Add(new Vertex(first.X, first.Y, 0.0));
        return this;
    }

    /// <summary>
    /// Shifts the start of a closed element by <paramref name="move"/> positions
    /// forwards (or backwards), keeping the closing vertex.
    /// </summary>
    /// <param name="move">Shift count (1..number of unique vertices).</param>
    public bool CycleVerticesClosedCurve(int move, bool backwards = false)
    {
        int totalNoDup = Vertices.Count - 1;
        if (move <= 0 || move > totalNoDup) return false;
        if (!IsClosed(FloatPrecision)) return false;

        var newVerts = new List<Vertex>(Vertices.Count);
        for (int i = 0; i < totalNoDup; i++)
        {
            int src = backwards
                ? ((i - move) % totalNoDup + totalNoDup) % totalNoDup
                : (i + move) % totalNoDup;
            newVerts.Add(Vertices[src]);
        }
        // Repeat the first vertex at the end (closedness invariant).
        newVerts.Add(new Vertex(newVerts[0].X, newVerts[0].Y, 0.0));
        Vertices = newVerts;
        return true;
    }

    /// <summary>
    /// Builds a 2-vertex straight line from explicit endpoints.
    /// </summary>
    public static CurveElement CreateLine(double x1, double y1, double x2, double y2)
    {
        var ce = new CurveElement();
        ce.AppendVertXYB(x1, y1, 0.0);
        ce.AppendVertXYB(x2, y2, 0.0);
        return ce;
    }

    /// <summary>
    /// Line from a start point, an angle and a distance.
    /// </summary>
    public static CurveElement CreateLineFromAngle(double x, double y, double angle, double distance)
        => CreateLine(x, y, x + distance * Math.Cos(angle), y + distance * Math.Sin(angle));

    /// <summary>
    /// Line centred on a midpoint, from angle and length.
    /// </summary>
    public static CurveElement CreateLineMid(double midX, double midY, double angle, double length)
    {
        double halfX = length / 2.0 * Math.Cos(angle);
        double halfY = length / 2.0 * Math.Sin(angle);
        return CreateLine(midX - halfX, midY - halfY, midX + halfX, midY + halfY);
    }

    /// <summary>
    /// Axis-aligned closed rectangle.
    /// </summary>
    public static CurveElement CreateRectangle(double bottomLeftX, double bottomLeftY, double width, double height)
    {
        var ce = new CurveElement();
        ce.AppendVertXYB(bottomLeftX, bottomLeftY, 0.0);
        ce.AppendVertXYB(bottomLeftX + width, bottomLeftY, 0.0);
        ce.AppendVertXYB(bottomLeftX + width, bottomLeftY + height, 0.0);
        ce.AppendVertXYB(bottomLeftX, bottomLeftY + height, 0.0);
        ce.CloseWithStraightLine(true);
        return ce;
    }

    /// <summary>Axis-aligned closed square.</summary>
    public static CurveElement CreateSquare(double bottomLeftX, double bottomLeftY, double side)
        => CreateRectangle(bottomLeftX, bottomLeftY, side, side);

    /// <summary>
    /// Closed regular polygon with vertices at <paramref name="distFromCenter"/>
    /// around <paramref name="centerX"/>/<paramref name="centerY"/>, starting at
    /// <paramref name="startAngle"/>.
    /// </summary>
    public static CurveElement CreatePolygon(int numSides, double distFromCenter, double centerX, double centerY, double startAngle = 0.0)
    {
        if (numSides < 3) throw new ArgumentOutOfRangeException(nameof(numSides), "polygon needs at least 3 sides");
        var ce = new CurveElement();
        double step = 2.0 * Math.PI / numSides;
        for (int i = 0; i <= numSides; i++)
        {
            double angle = step * i + startAngle;
            ce.AppendVertXYB(centerX + distFromCenter * Math.Cos(angle), centerY + distFromCenter * Math.Sin(angle), 0.0);
        }
        return ce;
    }

    /// <summary>
    /// Circle built as a 3-vertex POLYLINE of two half-circle arcs (bulge = 1).
    /// </summary>
    public static CurveElement CreateCircle(double centerX, double centerY, double radius)
    {
        var ce = new CurveElement();
        ce.AppendVertXYB(centerX - radius, centerY, 1.0);    // first half-circle
        ce.AppendVertXYB(centerX + radius, centerY, 1.0);    // second half-circle closing back
        ce.AppendVertXYB(centerX - radius, centerY, 0.0);    // close
        return ce;
    }

    /// <summary>
    /// Replaces the vertices from an interleaved [x1, y1, x2, y2, …] list.
    /// </summary>
    public bool FromXYList(params double[] xyPairs)
    {
        if (xyPairs is null || xyPairs.Length == 0 || xyPairs.Length % 2 != 0) return false;
        Vertices.Clear();
        for (int i = 0; i < xyPairs.Length; i += 2)
            Vertices.Add(new Vertex(xyPairs[i], xyPairs[i + 1], 0.0));
        return true;
    }

    /// <summary>
    /// Replaces the vertices from an interleaved [x1, y1, b1, x2, y2, b2, …] list.
    /// </summary>
    public bool FromXYBList(params double[] xybTriples)
    {
        if (xybTriples is null || xybTriples.Length == 0 || xybTriples.Length % 3 != 0) return false;
        Vertices.Clear();
        for (int i = 0; i < xybTriples.Length; i += 3)
            Vertices.Add(new Vertex(xybTriples[i], xybTriples[i + 1], xybTriples[i + 2]));
        return true;
    }

    /// <summary>
    /// Replaces the vertices from a <see cref="Points"/> collection (all straight segments).
    /// </summary>
    public CurveElement FromPoints(Points pts)
    {
        Vertices.Clear();
        if (pts != null)
            foreach (var p in pts.Point)
                Vertices.Add(new Vertex(p.x, p.y, 0.0));
        return this;
    }

    /// <summary>
    /// Copies a slice of <paramref name="source"/> into this element. Properties are
    /// copied too unless <paramref name="onlyVerts"/> is true.
    /// </summary>
    /// <param name="initialVert">0-based start.</param>
    /// <param name="finalVert">0-based end (inclusive). Defaults to last vertex.</param>
    public bool FromCurve(CurveElement source, int initialVert = 0, int? finalVert = null, bool onlyVerts = false)
    {
        if (source is null || !source.IsValid) return false;
        int final = finalVert ?? source.Vertices.Count - 1;
        if (initialVert < 0 || final >= source.Vertices.Count || final < initialVert) return false;

        Vertices.Clear();
        for (int i = initialVert; i <= final; i++) Vertices.Add(source.Vertices[i]);

        if (!onlyVerts) CopyPropertiesFrom(source);
        return true;
    }

    /// <summary>Copies source's Properties dict (values are shared, not cloned).</summary>
    public void CopyPropertiesFrom(CurveElement source)
    {
        Properties = new Dictionary<string, object?>(source?.Properties ?? new Dictionary<string, object?>());
    }

    /// <summary>
    /// Vertices as an interleaved [x1, y1, x2, y2, …] array.
    /// </summary>
    public double[] ToXYList()
    {
        if (!IsValid) return new double[0];
        var r = new double[Vertices.Count * 2];
        for (int i = 0; i < Vertices.Count; i++)
        {
            r[i * 2] = Vertices[i].X;
            r[i * 2 + 1] = Vertices[i].Y;
        }
        return r;
    }

    /// <summary>
    /// Vertices as an interleaved [x1, y1, b1, x2, y2, b2, …] array.
    /// </summary>
    public double[] ToXYBList()
    {
        if (!IsValid) return new double[0];
        var r = new double[Vertices.Count * 3];
        for (int i = 0; i < Vertices.Count; i++)
        {
            r[i * 3] = Vertices[i].X;
            r[i * 3 + 1] = Vertices[i].Y;
            r[i * 3 + 2] = Vertices[i].B;
        }
        return r;
    }

    /// <summary>
    /// All vertices except the last as a <see cref="Points"/> collection (bulges
    /// are not carried). With <paramref name="recordReferenceCurve"/> each point gets
    /// a back-reference in <c>Point.Properties["ref_curve"]</c>.
    /// </summary>
    public Points ToPoints(bool recordReferenceCurve = false)
    {
        var pts = new Points();
        for (int i = 0; i < Vertices.Count - 1; i++)
            pts.Point.Add(MakePoint(Vertices[i], recordReferenceCurve));
        return pts;
    }

    /// <summary>
    /// All vertices (or only the first and last with <paramref name="onlyExtremities"/>)
    /// as a <see cref="Points"/> collection, optionally with the back-reference.
    /// </summary>
    public Points ToPointsRef(bool recordReferenceCurve = false, bool onlyExtremities = false)
    {
        var pts = new Points();
        if (Vertices.Count == 0) return pts;
        if (onlyExtremities)
        {
            pts.Point.Add(MakePoint(Vertices[0], recordReferenceCurve));
            pts.Point.Add(MakePoint(Vertices[Vertices.Count - 1], recordReferenceCurve));
        }
        else
        {
            foreach (var v in Vertices) pts.Point.Add(MakePoint(v, recordReferenceCurve));
        }
        return pts;
    }

    private Point MakePoint(Vertex v, bool recordReferenceCurve)
    {
        var p = new Point(v.X, v.Y);
        if (recordReferenceCurve) p.Properties["ref_curve"] = this;
        return p;
    }

    /// <summary>
    /// Center of the arc when this element is a single 2-vertex arc; null otherwise.
    /// </summary>
    public Point ArcCenter()
    {
        if (!IsArc()) return null;
        if (!ComputeArcGeometry(Vertices[0], Vertices[1],
            out _, out _, out _, out double cx, out double cy, out _)) return null;
        return new Point(cx, cy);
    }

    /// <summary>
    /// Radius of a circle element (half the distance between its first two
    /// vertices); 0 when the element is not a circle.
    /// </summary>
    public double RadiusIfItsCircle()
    {
        if (!IsCircle()) return 0.0;
        double dx = Vertices[1].X - Vertices[0].X;
        double dy = Vertices[1].Y - Vertices[0].Y;
        return Math.Sqrt(dx * dx + dy * dy) / 2.0;
    }

    /// <summary>
    /// Quadrant points (East, North, West, South of each arc's circle) that lie
    /// on the arc segments of this element, without duplicates.
    /// </summary>
    public Points Quadrants()
    {
        var pts = new Points();
        var seen = new HashSet<(long, long)>(); // dedup at 1e-8 tolerance
        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            var va = Vertices[i];
            var vb = Vertices[i + 1];
            if (va.B == 0.0) continue;
            if (!ComputeArcGeometry(va, vb, out _, out double thetaR, out double R,
                out double cx, out double cy, out _)) continue;

            double alphaP1 = Math.Atan2(va.Y - cy, va.X - cx);
            int sign = va.B > 0 ? 1 : -1;
            foreach (double ca in new[] { 0.0, Math.PI / 2.0, Math.PI, 3 * Math.PI / 2.0 })
            {
                double swr = sign > 0 ? NormalizeAngle(ca - alphaP1) : NormalizeAngle(alphaP1 - ca);
                if (swr > 2 * Math.PI - 1e-7) swr = 0.0; // wrap-around → start of the arc
                if (swr > thetaR + 1e-7) continue;
                double x = cx + R * Math.Cos(ca);
                double y = cy + R * Math.Sin(ca);
                var key = ((long)Math.Round(x * 1e8), (long)Math.Round(y * 1e8));
                if (seen.Add(key)) pts.Point.Add(new Point(x, y));
            }
        }
        return pts;
    }

    private static double NormalizeAngle(double a)
    {
        const double TwoPi = 2.0 * Math.PI;
        double r = a % TwoPi;
        return r < 0 ? r + TwoPi : r;
    }

    /// <summary>
    /// True when two segments of the element cross anywhere other than at a
    /// shared endpoint (arc-aware, same primitives as <see cref="DoInt"/>).
    /// </summary>
    public bool IntersectItself(double prec = FloatPrecision)
    {
        if (!IsValid) return false;
        var bb = ComputeSegmentBBoxes(this);
        int n = Vertices.Count - 1;
        // Reuse a single candidate list across iterations.
        var candidates = new List<Point>();
        for (int i = 0; i < n; i++)
        {
            int jStart = i + 1;
            for (int j = jStart; j < n; j++)
            {
                if (bb[i].xmax < bb[j].xmin - prec
                    || bb[j].xmax < bb[i].xmin - prec
                    || bb[i].ymax < bb[j].ymin - prec
                    || bb[j].ymax < bb[i].ymin - prec) continue;
                candidates.Clear();
                IntersectSegments(Vertices[i], Vertices[i + 1], Vertices[j], Vertices[j + 1],
                                  prec, candidates);
                foreach (var pt in candidates)
                {
                    bool nearI = IsNearSegmentEndpoint(pt, i, prec);
                    bool nearJ = IsNearSegmentEndpoint(pt, j, prec);
                    if (nearI && nearJ) continue;
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>Inverse of <see cref="IntersectItself"/>.</summary>
    public bool IsConsistent() => !IntersectItself(FloatPrecision);

    private bool IsNearSegmentEndpoint(Point p, int segIndex, double prec)
    {
        var v1 = Vertices[segIndex];
        var v2 = Vertices[segIndex + 1];
        double tol = Math.Max(prec * 10.0, FloatPrecision);
        return (Math.Abs(p.x - v1.X) <= tol && Math.Abs(p.y - v1.Y) <= tol)
            || (Math.Abs(p.x - v2.X) <= tol && Math.Abs(p.y - v2.Y) <= tol);
    }

    /// <summary>
    /// True when any consecutive vertex pair has the same (X, Y) within
    /// <see cref="FloatPrecision"/>.
    /// </summary>
    public bool HasRepeatedCoords()
    {
        for (int i = 0; i < Vertices.Count - 1; i++)
        {
            if (Math.Abs(Vertices[i].X - Vertices[i + 1].X) <= FloatPrecision
                && Math.Abs(Vertices[i].Y - Vertices[i + 1].Y) <= FloatPrecision) return true;
        }
        return false;
    }

    /// <summary>
    /// True iff this element and <paramref name="other"/> share the same vertex count and
    /// every vertex matches within <paramref name="prec"/> on each of X, Y, B.
    /// </summary>
    public bool IsCoincidentWith(CurveElement other, double prec = FloatPrecision)
    {
        if (other is null || !other.IsValid || !IsValid) return false;
        if (Vertices.Count != other.Vertices.Count) return false;
        for (int i = 0; i < Vertices.Count; i++)
        {
            if (Math.Abs(Vertices[i].X - other.Vertices[i].X) > prec
                || Math.Abs(Vertices[i].Y - other.Vertices[i].Y) > prec
                || Math.Abs(Vertices[i].B - other.Vertices[i].B) > prec) return false;
        }
        return true;
    }

    /// <summary>
    /// True if any two segments of this element coincide within
    /// <paramref name="prec"/> (in the same or the opposite direction).
    /// </summary>
    public bool DoesOverlapItselfCompletely(double prec = FloatPrecision)
    {
        int n = Vertices.Count - 1;
        for (int i = 0; i < n; i++)
            for (int j = i + 1; j < n; j++)
                if (SegmentsEqual(i, j, prec)) return true;
        return false;
    }

    private bool SegmentsEqual(int i, int j, double prec)
    {
        var a = Vertices[i];
        var b = Vertices[i + 1];
        var c = Vertices[j];
        var d = Vertices[j + 1];
        bool same = Math.Abs(a.X - c.X) <= prec && Math.Abs(a.Y - c.Y) <= prec
                 && Math.Abs(b.X - d.X) <= prec && Math.Abs(b.Y - d.Y) <= prec
                 && Math.Abs(a.B - c.B) <= prec;
        if (same) return true;
        // Also count reversed pairing as a duplicate.
        bool rev = Math.Abs(a.X - d.X) <= prec && Math.Abs(a.Y - d.Y) <= prec
                 && Math.Abs(b.X - c.X) <= prec && Math.Abs(b.Y - c.Y) <= prec
                 && Math.Abs(a.B + c.B) <= prec;
        return rev;
    }

    /// <summary>
    /// Sets every vertex's bulge to 0 → straight polyline at the same XY positions.
    /// </summary>
    public CurveElement RemoveBulges()
    {
        for (int i = 0; i < Vertices.Count; i++)
        {
            var v = Vertices[i];
            if (v.B != 0.0) Vertices[i] = new Vertex(v.X, v.Y, 0.0);
        }
        return this;
    }

    /// <summary>
    /// True when this element has 5 vertices (4 unique + closing).
    /// </summary>
    public bool IsQuadrilatero() => Vertices.Count == 5;

    /// <summary>
    /// Axis-aligned rectangle test: after removing duplicate vertices the element
    /// must have 5 vertices, and vertices 0 and 2 must each share X and Y with
    /// their neighbours.
    /// </summary>
    public bool IsRectangleReal()
    {
        RemoveDuplicateVertices(FloatPrecision);
        if (!IsQuadrilatero()) return false;
        var v = Vertices;
        int prev = v.Count - 2;      // == 3
        return (Near(v[0].X, v[prev].X) || Near(v[0].X, v[1].X))
            && (Near(v[0].Y, v[prev].Y) || Near(v[0].Y, v[1].Y))
            && (Near(v[2].X, v[3].X) || Near(v[2].X, v[1].X))
            && (Near(v[2].Y, v[3].Y) || Near(v[2].Y, v[1].Y));

        static bool Near(double a, double b) => Math.Abs(a - b) <= FloatPrecision;
    }

    /// <summary>
    /// Interior angle AT the vertex with index <paramref name="i"/>, in radians.
    /// For a closed element <paramref name="i"/> wraps around; for an open element it
    /// must be an interior vertex (1..VertsCount-2). Returns <c>double.NaN</c>
    /// otherwise or when the element has fewer than 3 vertices.
    /// </summary>
    public double InteriorAngleVtx(int i)
    {
        int n = Vertices.Count;
        if (n < 3) return double.NaN;

        bool closed = IsClosed(FloatPrecision);
        int prev, next;
        if (closed)
        {
            int w = n - 1; // number of unique vertices (last == first).
            int m = ((i % w) + w) % w;
            prev = (m - 1 + w) % w;
            next = (m + 1) % w;
            i = m;
        }
        else
        {
            if (i <= 0 || i >= n - 1) return double.NaN;
            prev = i - 1;
            next = i + 1;
        }

        var a = Vertices[prev];
        var b = Vertices[i];
        var c = Vertices[next];

        double angAB = Math.Atan2(b.Y - a.Y, b.X - a.X);
        double angBC = Math.Atan2(c.Y - b.Y, c.X - b.X);
        double signed = NormalizeSignedAngle(angBC - angAB);

        double interior = (closed && IsClockwise())
            ? Math.PI + signed
            : Math.PI - signed;

        return NormalizeAngle(interior);
    }

    /// <summary>
    /// Bisector angle at vertex <paramref name="index"/>: incoming segment angle plus
    /// half the interior angle (minus for a clockwise closed element), in [0, 2π).
    /// </summary>
    public double BisectorAngle(int index)
    {
        double interior = InteriorAngleVtx(index);
        if (double.IsNaN(interior)) return double.NaN;
        double inAng = IncomingSegmentAngle(index);
        return NormalizeAngle(IsClosed(FloatPrecision) && IsClockwise()
            ? inAng - interior / 2.0
            : inAng + interior / 2.0);
    }

    /// <summary>
    /// Twin of <see cref="BisectorAngle"/> with the opposite rotational sign.
    /// </summary>
    public double BisectorAngleXYOpposite(int index)
    {
        double interior = InteriorAngleVtx(index);
        if (double.IsNaN(interior)) return double.NaN;
        double inAng = IncomingSegmentAngle(index);
        return NormalizeAngle(IsClosed(FloatPrecision) && IsClockwise()
            ? inAng + interior / 2.0
            : inAng - interior / 2.0);
    }

    private double IncomingSegmentAngle(int index)
    {
        int n = Vertices.Count;
        int aIdx, bIdx;
        if (index > 0) { aIdx = index - 1; bIdx = index; }
        else { aIdx = n - 2; bIdx = n - 1; }
        return Math.Atan2(Vertices[bIdx].Y - Vertices[aIdx].Y, Vertices[bIdx].X - Vertices[aIdx].X);
    }

    private static double NormalizeSignedAngle(double a)
    {
        while (a > Math.PI) a -= 2.0 * Math.PI;
        while (a <= -Math.PI) a += 2.0 * Math.PI;
        return a;
    }

    /// <summary>
    /// For a closed, non-self-intersecting element with arcs whose plain chords
    /// DO self-intersect, finds the smallest number of divisions per arc (2..
    /// <paramref name="maxAttempt"/>) whose tesselation does not self-intersect.
    /// <paramref name="factorFound"/> is that number, 0 when there are no arcs,
    /// or -1 when none is found / not applicable.
    /// </summary>
    public CurveElement MinimumConsistentClosedCurveTesslation(out int factorFound, int maxAttempt = 10)
    {
        factorFound = -1;
        if (!IsClosed(FloatPrecision)) return null;
        if (IntersectItself(FloatPrecision)) return null;
        if (!HasArc())
        {
            factorFound = 0;
            return null;
        }

        var chords = new CurveElement { Vertices = new List<Vertex>(Vertices) };
        chords.RemoveBulges();
        if (!chords.IntersectItself(FloatPrecision)) return null;

        for (int f = 2; f <= maxAttempt; f++)
        {
            var tess = Tesselate(0.05, f, false, false);
            if (!tess.IntersectItself(FloatPrecision))
            {
                factorFound = f;
                return tess;
            }
        }
        return null;
    }

    /// <summary>
    /// Closed rectangle around the element; with a non-zero <paramref name="angle"/>
    /// the rectangle is aligned to that rotation.
    /// </summary>
    public CurveElement BoundingBoxRect(double angle = 0.0, bool copyProperties = false)
    {
        if (!IsValid) return null;

        if (angle != 0.0)
        {
            var rotated = new CurveElement { Vertices = new List<Vertex>(Vertices) };
            rotated.Rotate(angle, 0.0, 0.0);
            var box = rotated.BoundingBoxRect(0.0, false);
            box?.Rotate(-angle, 0.0, 0.0);
            if (box != null && copyProperties) box.CopyPropertiesFrom(this);
            return box;
        }

        GetBoundingBox(out double xmin, out double xmax, out double ymin, out double ymax, out _, out _);
        var rect = CreateRectangle(xmin, ymin, xmax - xmin, ymax - ymin);
        if (copyProperties) rect.CopyPropertiesFrom(this);
        return rect;
    }

    /// <summary>Bounding-box width.</summary>
    public double BboxWidth()
    {
        GetBoundingBox(out _, out _, out _, out _, out double width, out _);
        return width;
    }

    /// <summary>Bounding-box height.</summary>
    public double BboxHeight()
    {
        GetBoundingBox(out _, out _, out _, out _, out _, out double height);
        return height;
    }

    /// <summary>Bounding-box diagonal length.</summary>
    public double BBoxDiagonal()
    {
        GetBoundingBox(out _, out _, out _, out _, out double width, out double height);
        return Math.Sqrt(width * width + height * height);
    }

    public Point BottomLeft() => BBoxPoint(0.0, 0.0);
    public Point BottomCenter() => BBoxPoint(0.5, 0.0);
    public Point BottomRight() => BBoxPoint(1.0, 0.0);
    public Point MiddleLeft() => BBoxPoint(0.0, 0.5);
    public Point MiddleCenter() => BBoxPoint(0.5, 0.5);
    public Point MiddleRight() => BBoxPoint(1.0, 0.5);
    public Point TopLeft() => BBoxPoint(0.0, 1.0);
    public Point TopCenter() => BBoxPoint(0.5, 1.0);
    public Point TopRight() => BBoxPoint(1.0, 1.0);

    private Point BBoxPoint(double fx, double fy)
    {
        GetBoundingBox(out double xmin, out _, out double ymin, out _, out double width, out double height);
        return new Point(xmin + width * fx, ymin + height * fy);
    }

    /// <summary>
    /// New element made of <paramref name="quantity"/> segments starting at vertex
    /// <paramref name="initial"/> (properties copied); null when out of range.
    /// </summary>
    public CurveElement SegsToCurveElement(int initial, int quantity)
    {
        if (initial < 0 || quantity < 1 || initial + quantity >= Vertices.Count) return null;

        var result = new CurveElement();
        for (int i = initial; i <= initial + quantity; i++) result.Vertices.Add(Vertices[i]);
        result.CopyPropertiesFrom(this);
        return result;
    }

    /// <summary>
    /// Appends the vertices of <paramref name="other"/> to this element. When this
    /// element's last vertex coincides with other's first, they are merged (taking
    /// other's bulge). When this element is invalid, other's vertices are added only
    /// if <paramref name="ifThisIsInvalidAddAsNew"/> is true.
    /// </summary>
    public CurveElement AppendCurveVtxs(CurveElement other, bool ifThisIsInvalidAddAsNew = false)
    {
        if (other == null || !other.IsValid) return this;
        if (!IsValid)
        {
            if (ifThisIsInvalidAddAsNew) Vertices.AddRange(other.Vertices);
            return this;
        }

        int start = 0;
        var last = Vertices[Vertices.Count - 1];
        var first = other.Vertices[0];
        if (Math.Abs(last.X - first.X) <= FloatPrecision && Math.Abs(last.Y - first.Y) <= FloatPrecision)
        {
            Vertices[Vertices.Count - 1] = new Vertex(last.X, last.Y, first.B);
            start = 1;
        }
        for (int i = start; i < other.Vertices.Count; i++) Vertices.Add(other.Vertices[i]);
        return this;
    }

    /// <summary>
    /// Removes interior vertices between two straight segments whose directions
    /// differ by at most <paramref name="precAngleDegrees"/> (0 means 1 degree).
    /// Returns the number of vertices removed.
    /// </summary>
    public int RemoveCollinearVertices(double precAngleDegrees = 1.0)
    {
        if (precAngleDegrees == 0.0) precAngleDegrees = 1.0;
        if (!IsValid) return 0;

        double tol = precAngleDegrees * Math.PI / 180.0;
        int removed = 0;
        for (int i = Vertices.Count - 2; i >= 1; i--)
        {
            var prev = Vertices[i - 1];
            var cur = Vertices[i];
            var next = Vertices[i + 1];
            if (Math.Abs(cur.B) >= 0.001 || Math.Abs(prev.B) >= 0.001) continue;

            double angIn = Math.Atan2(cur.Y - prev.Y, cur.X - prev.X);
            double angOut = Math.Atan2(next.Y - cur.Y, next.X - cur.X);
            if (AngleClose(angIn, angOut, tol))
            {
                Vertices.RemoveAt(i);
                removed++;
            }
        }
        return removed;
    }

    private static bool AngleClose(double a, double b, double tol)
    {
        double d = a - b;
        while (d > Math.PI) d -= 2.0 * Math.PI;
        while (d < -Math.PI) d += 2.0 * Math.PI;
        return Math.Abs(d) <= tol;
    }

    /// <summary>
    /// Joins this open element with <paramref name="other"/> at whichever pair of
    /// ends touch within <paramref name="prec"/>, reversing pieces as needed.
    /// Returns a new element, or null when they are closed or don't touch.
    /// </summary>
    public CurveElement AppendCoords(CurveElement other, double prec = 0.001, bool keepThisProperties = true)
    {
        if (other == null || !IsValid || !other.IsValid) return null;
        if (IsClosed(FloatPrecision) || other.IsClosed(FloatPrecision)) return null;

        var thisFirst = FirstVertex;
        var thisLast = LastVertex;
        var otherFirst = other.FirstVertex;
        var otherLast = other.LastVertex;

        CurveElement head, tail;
        if (Touch(thisLast, otherFirst))
        {
            head = CloneOf(this);
            tail = CloneOf(other);
        }
        else if (Touch(thisLast, otherLast))
        {
            head = CloneOf(this);
            tail = CloneOf(other);
            tail.Reverse();
        }
        else if (Touch(thisFirst, otherLast))
        {
            head = CloneOf(other);
            tail = CloneOf(this);
        }
        else if (Touch(thisFirst, otherFirst))
        {
            head = CloneOf(this);
            head.Reverse();
            tail = CloneOf(other);
        }
        else return null;

        var joint = head.LastVertex;
        var tailFirst = tail.Vertices[0];
        tail.Vertices[0] = new Vertex(joint.X, joint.Y, tailFirst.B);
        head.AppendCurveVtxs(tail, false);
        if (keepThisProperties)
            head.Properties = new Dictionary<string, object>(Properties ?? new Dictionary<string, object>());
        return head;

        bool Touch(Vertex a, Vertex b) => Math.Abs(a.X - b.X) <= prec && Math.Abs(a.Y - b.Y) <= prec;
    }

    private static CurveElement CloneOf(CurveElement ce) => new CurveElement
    {
        Vertices = new List<Vertex>(ce.Vertices),
        Properties = new Dictionary<string, object>(ce.Properties ?? new Dictionary<string, object>()),
    };

    /// <summary>
    /// AutoCAD script that draws this element as a PLINE (arcs given by their
    /// start direction).
    /// </summary>
    public string ToAcadScript()
    {
        var sb = new StringBuilder("_.PLINE\r");
        int last = Vertices.Count - 1;
        for (int i = 0; i <= last; i++)
        {
            var v = Vertices[i];
            sb.Append("_NON ").Append(Num(v.X)).Append(",").Append(Num(v.Y)).Append("\r");
            bool isArc = v.B != 0.0;
            if (i == 0)
            {
                if (isArc) sb.Append("_ARC\r");
            }
            else
            {
                bool prevArc = Vertices[i - 1].B != 0.0;
                if (isArc && !prevArc) sb.Append("_ARC\r");
                if (!isArc && prevArc) sb.Append("_LINE\r");
            }
            if (isArc && i < last)
            {
                sb.Append("_DIRECTION\r");
                sb.Append(Num(ArcInitialAngleDeg(v, Vertices[i + 1]))).Append("\r");
            }
        }
        sb.Append("\r");
        return sb.ToString();
    }

    /// <summary>Start tangent direction of an arc segment, in degrees.</summary>
    private static double ArcInitialAngleDeg(Vertex v1, Vertex v2)
    {
        if (!ComputeArcGeometry(v1, v2, out _, out _, out _, out _, out _, out double alpha1)) return 0.0;
        double tangent = alpha1 + Math.PI / 2.0 * Math.Sign(v1.B);
        return tangent * 180.0 / Math.PI;
    }

    private static string Num(double v) => v.ToString(CultureInfo.InvariantCulture);

    // ---- length normalisation (station = raw * factor + initial) ----

    public double LengthFactor
    {
        get => ReadDoubleProp(K_CURVE_FACTOR);
        set
        {
            EnsureProperties();
            Properties[K_CURVE_FACTOR] = value;
        }
    }

    public double LengthInitial
    {
        get => ReadDoubleProp(K_CURVE_INITIAL);
        set
        {
            EnsureProperties();
            Properties[K_CURVE_INITIAL] = value;
        }
    }

    public double LengthFinal => LengthFactor * Length() + LengthInitial;

    /// <summary>LengthFactor, or 1 when it is not set.</summary>
    public double EffectiveLengthFactor => LengthFactor == 0.0 ? 1.0 : LengthFactor;

    public double LengthNormalized() => EffectiveLengthFactor * Length() + LengthInitial;

    /// <summary>
    /// Converts a raw length to a station. With station equations they are applied;
    /// otherwise station = measure * factor + initial (measured from the end when
    /// <paramref name="inverted"/>). Returns -1 for measures outside the element.
    /// </summary>
    public double LengthRealToNormalised(double measure, bool inverted = false)
    {
        if (HasStationEquations())
        {
            if (inverted)
                throw new NotSupportedException("inverted measure with station equations has no defined semantics (VBA Stops here too).");
            return RawToStation(measure);
        }

        double total = Length();
        if (inverted) measure = total - measure;
        if (measure > total && Math.Abs(measure - total) > FloatPrecision) return -1.0;
        if (measure < -FloatPrecision) return -1.0;
        return measure * EffectiveLengthFactor + LengthInitial;
    }

    /// <summary>
    /// Converts a station to a raw length; -1 when beyond the end of the element.
    /// </summary>
    public double LengthNormalisedToReal(double station, bool inverted = false)
    {
        double raw = (station - LengthInitial) / EffectiveLengthFactor;
        if (HasStationEquations()) raw = StationToRaw(station);
        else if (inverted) raw = Length() - raw;
        if (raw > Length() + 1e-6) return -1.0;
        return raw;
    }

    /// <summary>Sets LengthFactor so the final station equals <paramref name="targetFinal"/>.</summary>
    public void SetLengthFinalChangeFactor(double targetFinal)
    {
        double total = Length();
        if (total <= 0.0) return;
        LengthFactor = (targetFinal - LengthInitial) / total;
    }

    public void SetLengthFinalChangeInitial(double value)
    {
        LengthInitial = LengthFinal - value;
    }

    /// <summary>
    /// Station at the projection of (x, y); NaN when it can't be computed.
    /// </summary>
    public double StationAtPoint(double x, double y, out bool onCurve)
    {
        onCurve = false;
        double measure = PointToMeasure(new Point(x, y), out bool found);
        if (double.IsNaN(measure)) return double.NaN;

        onCurve = found;
        double station = LengthRealToNormalised(measure, false);
        if (station < 0.0) return double.NaN;
        return station;
    }

    public double StationAtPoint(double x, double y) => StationAtPoint(x, y, out _);

    /// <summary>Point at the given station; null when beyond the element.</summary>
    public Point PointAtStation(double station)
    {
        double raw = LengthNormalisedToReal(station, false);
        if (raw < 0.0) return null;
        return GetPointAtMeasure(raw, true);
    }

    private double ReadDoubleProp(string key)
    {
        if (Properties == null) return 0.0;
        if (!Properties.TryGetValue(key, out var value) || value == null) return 0.0;
        try
        {
            return Convert.ToDouble(value, CultureInfo.InvariantCulture);
        }
        catch (FormatException)
        {
            return 0.0;
        }
        catch (InvalidCastException)
        {
            return 0.0;
        }
        catch (OverflowException)
        {
            return 0.0;
        }
    }

    private void EnsureProperties()
    {
        if (Properties == null) Properties = new Dictionary<string, object>();
    }

    // ---- offset ----

    public bool OffsetSupportsArcs => true;

    /// <summary>
    /// Parallel copy at <paramref name="distance"/> (positive to the left of the
    /// direction). Straight segments are moved along their normal and joined at
    /// their intersections; arcs keep their center and change radius. Returns null
    /// when an arc radius would collapse.
    /// </summary>
    public CurveElement Offset(double distance)
    {
        if (Vertices == null || Vertices.Count < 2) return null;
        if (distance == 0.0) return CloneVertices();

        bool closed = IsClosed(FloatPrecision);
        var pts = new List<Vertex>(Vertices);
        if (closed && pts.Count >= 2 && Same(pts[0], pts[pts.Count - 1])) pts.RemoveAt(pts.Count - 1);
        int n = pts.Count;
        if (n < 2) return null;

        int segCount = closed ? n : n - 1;
        var segs = new SegOffset[segCount];
        for (int i = 0; i < segCount; i++)
        {
            var a = pts[i];
            var b = pts[(i + 1) % n];
            if (a.B != 0.0 && ComputeArcGeometry(a, b, out _, out _, out double r, out double cx, out double cy, out _))
            {
                double newR = r - Math.Sign(a.B) * distance;
                if (newR < FloatPrecision) return null;
                double k = newR / r;
                segs[i] = new SegOffset
                {
                    Usable = true, Straight = false,
                    Sx = cx + (a.X - cx) * k, Sy = cy + (a.Y - cy) * k,
                    Ex = cx + (b.X - cx) * k, Ey = cy + (b.Y - cy) * k,
                };
            }
            else
            {
                double dx = b.X - a.X, dy = b.Y - a.Y;
                double len = Math.Sqrt(dx * dx + dy * dy);
                if (len < 1e-12)
                {
                    segs[i] = new SegOffset { Usable = false };
                    continue;
                }
                dx /= len;
                dy /= len;
                double nx = -dy, ny = dx;
                segs[i] = new SegOffset
                {
                    Usable = true, Straight = true, Dx = dx, Dy = dy,
                    Sx = a.X + distance * nx, Sy = a.Y + distance * ny,
                    Ex = b.X + distance * nx, Ey = b.Y + distance * ny,
                };
            }
        }

        var result = new CurveElement();
        CopyPropertiesTo(result);
        for (int i = 0; i < n; i++)
        {
            int prevSeg = closed ? (i - 1 + segCount) % segCount : i - 1;
            int nextSeg = i < segCount ? i : -1;
            bool hasPrev = prevSeg >= 0 && segs[prevSeg].Usable;
            bool hasNext = nextSeg >= 0 && segs[nextSeg].Usable;
            double x, y;
            if (hasPrev && hasNext)
            {
                if (segs[prevSeg].Straight && segs[nextSeg].Straight
                    && LineLineIntersect(segs[prevSeg].Ex, segs[prevSeg].Ey, segs[prevSeg].Dx, segs[prevSeg].Dy,
                                         segs[nextSeg].Sx, segs[nextSeg].Sy, segs[nextSeg].Dx, segs[nextSeg].Dy,
                                         out x, out y))
                {
                    result.Vertices.Add(new Vertex(x, y, pts[i].B));
                    continue;
                }
                x = (segs[prevSeg].Ex + segs[nextSeg].Sx) / 2.0;
                y = (segs[prevSeg].Ey + segs[nextSeg].Sy) / 2.0;
            }
            else if (hasNext)
            {
                x = segs[nextSeg].Sx;
                y = segs[nextSeg].Sy;
            }
            else if (hasPrev)
            {
                x = segs[prevSeg].Ex;
                y = segs[prevSeg].Ey;
            }
            else
            {
                x = pts[i].X;
                y = pts[i].Y;
            }
            result.Vertices.Add(new Vertex(x, y, pts[i].B));
        }

        if (closed && result.Vertices.Count > 0)
        {
            var first = result.Vertices[0];
            result.Vertices.Add(new Vertex(first.X, first.Y, 0.0));
        }
        return result;
    }

    private CurveElement CloneVertices()
    {
        var copy = new CurveElement();
        CopyPropertiesTo(copy);
        foreach (var v in Vertices) copy.Vertices.Add(v);
        return copy;
    }

    private void CopyPropertiesTo(CurveElement other)
    {
        if (Properties == null) return;
        foreach (var kv in Properties) other.Properties[kv.Key] = kv.Value;
    }

    private static bool Same(Vertex a, Vertex b)
        => Math.Abs(a.X - b.X) < FloatPrecision && Math.Abs(a.Y - b.Y) < FloatPrecision;

    /// <summary>Intersection of two infinite lines given by point and direction.</summary>
    private static bool LineLineIntersect(double px1, double py1, double dx1, double dy1,
                                          double px2, double py2, double dx2, double dy2,
                                          out double x, out double y)
    {
        x = 0.0;
        y = 0.0;
        double cross = dx1 * dy2 - dy1 * dx2;
        if (Math.Abs(cross) < 1e-12) return false;
        double t = ((px2 - px1) * dy2 - (py2 - py1) * dx2) / cross;
        x = px1 + t * dx1;
        y = py1 + t * dy1;
        return true;
    }

    /// <summary>
    /// Offsets a closed element to both sides and returns the one with the larger
    /// bounding box (the outward one).
    /// </summary>
    public CurveElement OffsetClosedOutward(double distance)
    {
        if (!IsValid || !IsClosed(FloatPrecision)) return null;

        double d = Math.Abs(distance);
        if (d == 0.0) return CloneVertices();

        var left = Offset(d);
        var right = Offset(-d);
        if (left == null) return right;
        if (right == null) return left;
        return BBoxArea(left) >= BBoxArea(right) ? left : right;
    }

    private static double BBoxArea(CurveElement ce)
    {
        ce.GetBoundingBox(out double xmin, out double xmax, out double ymin, out double ymax, out _, out _);
        return (xmax - xmin) * (ymax - ymin);
    }

    private struct SegOffset
    {
        public bool Usable;
        public bool Straight;
        public double Sx;
        public double Sy;
        public double Ex;
        public double Ey;
        public double Dx;
        public double Dy;
    }
}
