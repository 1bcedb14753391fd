using System;
using System.Collections.Generic;

namespace Geometry
{
    public struct Vertex
    {
        public double X;
        public double Y;
        public double B; // bulge to the next vertex

        public Vertex(double x, double y, double b = 0)
        {
            X = x; Y = y; B = b;
        }
    }

    public class Point
    {
        // ── Constants ───────────────────────────────────────────────────
        private const double FloatPrecision = 1e-06;

        // Property key constants (avoid magic strings)
        private const string K_ACAD_LAYER = "Acad.Layer";
        private const string K_ACAD_TEXT = "Acad.Text";
        private const string K_BLOCK_NAME = "block.name";
        private const string K_TEXT_HEIGHT = "text.height";
        private const string K_TEXT_ALIGN_PT = "text.alignmentPoint";

        // ── Coordinates ─────────────────────────────────────────────────
        public double x { get; set; }
        public double y { get; set; }
        public double z { get; set; }

        // ── Attributes ──────────────────────────────────────────────────
        public Dictionary<string, object> Properties { get; set; } = new Dictionary<string, object>();

        // ── Relational evaluation lists ──────────────────────────────────
        /// <summary>Positional relation to each <see cref="CurveElement"/> evaluated via <see cref="EvaluateOnCurve"/>.</summary>
        public List<PointParamsOnCurve> ParametersOnCurve { get; set; } = new List<PointParamsOnCurve>();

        /// <summary>Precise 3-state position to each <see cref="CurveElement"/> evaluated via <see cref="EvaluateOnCurve"/>.</summary>
        public List<PointPositionToCurve> PositionToCurve { get; set; } = new List<PointPositionToCurve>();

        // ── Constructors ────────────────────────────────────────────────
        public Point(double x, double y) { this.x = x; this.y = y; }
        public Point(double x, double y, double z) { this.x = x; this.y = y; this.z = z; }
        public override string ToString() => $"({x}, {y})";

        // ── Serialisation ────────────────────────────────────────────────

        /// <summary>Populates this Point from a JSON Point object string and returns true if successful.</summary>
        public bool FromCapJson(string json)
        {
            if (string.IsNullOrWhiteSpace(json)) return false;

            Points collection = new Points();

            if (!collection.FromCapJson(json)) return false;
            if (collection.Point.Count == 0) return false;

            // Apply the first point loaded
            Point loaded = collection.Point[0];
            x = loaded.x;
            y = loaded.y;
            Properties = loaded.Properties;

            return true;
        }

        /// <summary>Serialises this Point as a JSON Point object (path-pts format).</summary>
        public string ToCapJson(bool formatted = true)
        {
            Points collection = new Points();
            collection.Point.Add(this);
            return collection.ToCapJson(formatted);
        }

        // ── Evaluation helpers ───────────────────────────────────────────

        /// <summary>
        /// Returns the <see cref="PointParamsOnCurve"/> at <paramref name="index"/> in the stored list,
        /// or <c>null</c> if not available.
        /// </summary>
        public PointParamsOnCurve? ParametersOnCurveAt(int index = 0) =>
            index >= 0 && index < ParametersOnCurve.Count ? ParametersOnCurve[index] : null;

        /// <summary>
        /// Returns the <see cref="PointPositionToCurve"/> at <paramref name="index"/> in the stored list,
        /// or <c>null</c> if not available.
        /// </summary>
        public PointPositionToCurve? PositionToCurveAt(int index = 0) =>
            index >= 0 && index < PositionToCurve.Count ? PositionToCurve[index] : null;

        /// <summary>Creates an empty <see cref="PointParamsOnCurve"/> and adds it to the list.</summary>
        public PointParamsOnCurve ParametersOnCurveAdd(PointParamsOnCurve? poc = null)
        {
            PointParamsOnCurve current = poc ?? new PointParamsOnCurve();
            ParametersOnCurve.Add(current);
            return current;
        }

        /// <summary>Creates an empty <see cref="PointPositionToCurve"/> and adds it to the list.</summary>
        public PointPositionToCurve PositionToCurveAdd(PointPositionToCurve? ptc = null)
        {
            PointPositionToCurve current = ptc ?? new PointPositionToCurve();
            PositionToCurve.Add(current);
            return current;
        }

        /// <summary>Clears both evaluation lists, preparing the point to be evaluated against new curves.</summary>
        public void ResetEvaluations()
        {
            ParametersOnCurve.Clear();
            PositionToCurve.Clear();
        }

        /// <summary>
        /// Evaluates the found segment / vertex and all positional relations to a <see cref="CurveElement"/>,
        /// stores the results in <see cref="ParametersOnCurve"/> and <see cref="PositionToCurve"/>,
        /// and returns the populated <see cref="PointParamsOnCurve"/>.
        /// </summary>
        /// <param name="ce">The curve element to evaluate against. May be null or invalid, in which
        /// case both output objects are stored with <see cref="AcquisitionMethod.WasNotFound"/> /
        /// <see cref="PositionState.NotInit"/>.</param>
        /// <param name="onCurveTolerance">
        /// Maximum extension to the line (in drawing units) still considered ON the curve.
        /// Defaults to <see cref="FloatPrecision"/>.
        /// </param>
        public PointParamsOnCurve EvaluateOnCurve(CurveElement ce, double onCurveTolerance = FloatPrecision)
        {
            // --- guard: no valid input ---
            if (ce == null || !ce.IsValid)
            {
                var _poc = new PointParamsOnCurve
                {
                    AcquisitionMethod = AcquisitionMethod.WasNotFound,
                    ReferenceCurve = ce
                };
                var _ptc = new PointPositionToCurve
                {
                    State = PositionState.NotInit,
                    Methodology = FoundMethodology.WasNotFound,
                    ReferenceCurve = ce
                };

                ParametersOnCurve.Add(_poc);
                PositionToCurve.Add(_ptc);
                return _poc;
            }

            PointParamsOnCurve poc = ComputePoc(ce);
            PointPositionToCurve ptc = ComputePtc(ce, poc, onCurveTolerance);

            ParametersOnCurve.Add(poc);
            PositionToCurve.Add(ptc);

            return poc;
        }

        /// <summary>
        /// Evaluates only the 3-state position (<see cref="PointPositionToCurve"/>) of this point
        /// against one <see cref="CurveElement"/> without storing any <see cref="PointParamsOnCurve"/>.
        /// Useful when parameterisation data is not needed.
        /// </summary>
        public PointPositionToCurve EvaluatePositionOnly(CurveElement ce, double onCurveTolerance = FloatPrecision)
        {
            if (ce == null || !ce.IsValid)
            {
                var _ptc = new PointPositionToCurve
                {
                    State = PositionState.NotInit,
                    Methodology = FoundMethodology.WasNotFound,
                    ReferenceCurve = ce
                };
                PositionToCurve.Add(_ptc);
                return _ptc;
            }

            PointParamsOnCurve poc = ComputePoc(ce);
            PointPositionToCurve ptc = ComputePtc(ce, poc, onCurveTolerance);
            PositionToCurve.Add(ptc);
            return ptc;
        }

        // ── Parameterisation core ────────────────────────────────────────

        /// <summary>
        /// Finds the best closest segment / vertex of <paramref name="ce"/> to this point
        /// and returns a populated <see cref="PointParamsOnCurve"/>.
        /// </summary>
        private PointParamsOnCurve ComputePoc(CurveElement ce)
        {
            var result = new PointParamsOnCurve { ReferenceCurve = ce };

            double bestSignedDist = double.PositiveInfinity;
            int bestSeg = -1;
            double bestParTotal = 0.0;
            bool bestPerp = false;
            double bestAlong = 0.0;

            // Accumulated measure along the element at the start of each segment.
            double cumAlong = 0.0;

            for (int i = 0; i < ce.Vertices.Count - 1; i++)
            {
                Vertex vi = ce.Vertices[i];
                Vertex vj = ce.Vertices[i + 1];

                CurveElement.ProjectOnSegment(vi, vj, this, out double parTotal, out double signedDist, out bool perp);

                if (signedDist < bestSignedDist)
                {
                    bestSignedDist = signedDist;
                    bestSeg = i;
                    bestParTotal = parTotal;
                    bestPerp = perp;
                    bestAlong = cumAlong;   // arc length up to start of this segment
                }

                cumAlong += CurveElement.SegmentLength(vi, vj);
            }

            // No valid segment was found.
            if (bestSeg < 0)
            {
                result.AcquisitionMethod = AcquisitionMethod.WasNotFound;
                return result;
            }

            result.WasFound = true;
            result.FoundAtSegment = bestSeg;
            result.ExtensionAlongLine = bestAlong + bestParTotal;
            result.ExtensionToLine = bestSignedDist;
            result.AngleAlongLine = ce.TangentAngleAtMeasure(result.ExtensionAlongLine);

            // Capture bulge / arc metrics for the winning segment
            Vertex winV1 = ce.Vertices[bestSeg];
            Vertex winV2 = ce.Vertices[bestSeg + 1];
            result.BulgeOnSegFound = winV1.B;
            if (winV1.B != 0.0)
            {
                CurveElement.ComputeArcGeometry(winV1, winV2, out _, out double internalAngle, out double radius, out _, out _, out _);
                result.ArcRadius = radius;
                result.ArcInternalAngle = internalAngle;
            }

            // Signed distance: positive = left (CCW), negative = right (CW)
            result.ExtensionToLineSigned = ce.SignedDistanceToCurve(this);

            // On-vertex determination
            double segLen = CurveElement.SegmentLength(winV1, winV2);
            result.OnVertex = bestParTotal < FloatPrecision || Math.Abs(bestParTotal - segLen) < FloatPrecision;
            if (result.OnVertex)
            {
                int vtxIdx = bestParTotal < FloatPrecision ? bestSeg : bestSeg + 1;
                result.OnVtxAngleIncoming = vtxIdx > 0
                    ? ce.TangentAngleAtMeasure(MeasureAtVertex(ce, vtxIdx) - FloatPrecision)
                    : result.AngleAlongLine;
                result.OnVtxAngleUpcoming = vtxIdx < ce.Vertices.Count - 1
                    ? ce.TangentAngleAtMeasure(MeasureAtVertex(ce, vtxIdx) + FloatPrecision)
                    : result.AngleAlongLine;
            }

            // Classify the method used to find this projection
            if (bestSignedDist < 1e-09)
                result.AcquisitionMethod = AcquisitionMethod.WasAlreadyOnCurve;
            else if (bestPerp)
                result.AcquisitionMethod = AcquisitionMethod.Perpendicular;
            else
                result.AcquisitionMethod = AcquisitionMethod.ClosestVertex;

            return result;
        }

        /// <summary>Computes the arc measure (in drawing units) at the start of vertex <paramref name="vtxIndex"/>.</summary>
        private static double MeasureAtVertex(CurveElement ce, int vtxIndex)
        {
            double m = 0.0;
            for (int k = 0; k < vtxIndex; k++)
                m += CurveElement.SegmentLength(ce.Vertices[k], ce.Vertices[k + 1]);
            return m;
        }

        // ── Positional test core ─────────────────────────────────────────

        /// <summary>
        /// Determines the precise 3-state position of this point relative to <paramref name="ce"/>,
        /// using results already computed in <paramref name="poc"/> and applying
        /// <paramref name="onCurveTolerance"/>.
        /// </summary>
        private PointPositionToCurve ComputePtc(CurveElement ce, PointParamsOnCurve poc, double onCurveTolerance)
        {
            var result = new PointPositionToCurve { ReferenceCurve = ce, WasEvaluated = true };

            // ── Case 1: On-curve ────────────────────────────────────────
            if (poc.WasFound && poc.ExtensionToLine < onCurveTolerance)
            {
                result.State = poc.OnVertex ? PositionState.OnVertex : PositionState.OnSegment;
                result.Methodology = ce.IsClosed() ? FoundMethodology.OnCurveClosed : FoundMethodology.OnCurveOpen;
                return result;
            }

            // ── Case 2: Off-curve — closed polygon ──────────────────────
            if (ce.IsClosed())
            {
                bool isCW = ce.IsClockwise();

                // Use a reversed clone so the raycast is always on a CCW polygon.
                bool isInside;
                if (isCW)
                {
                    CurveElement ccw = CloneForOrientation(ce);
                    ccw.Reverse();
                    isInside = ccw.Contains(this);
                }
                else
                {
                    isInside = ce.Contains(this);
                }

                result.State = isInside ? PositionState.LeftOrInside : PositionState.RightOrOutside;
                result.Methodology = FoundMethodology.ClosedCurve;
                return result;
            }

            // ── Case 3: Off-curve — open polyline ───────────────────────
            // SignConvention: positive = left (CCW), negative = right (CW)
            result.State = poc.ExtensionToLineSigned >= 0.0 ? PositionState.LeftOrInside : PositionState.RightOrOutside;
            result.Methodology = FoundMethodology.Perpendicular;
            return result;
        }

        /// <summary>
        /// Returns a lightweight clone of <paramref name="ce"/> holding copies of its vertices —
        /// used to avoid mutating the original when forcing orientation.
        /// </summary>
        private static CurveElement CloneForOrientation(CurveElement ce)
        {
            var clone = new CurveElement();
            foreach (var v in ce.Vertices)
                clone.Vertices.Add(v);
            return clone;
        }

        // ── Property helpers ────────────────────────────────────────────

        public string LayerName
        {
            get => GetStringProp(K_ACAD_LAYER);
            set => Properties[K_ACAD_LAYER] = value;
        }

        public string Text
        {
            get => GetStringProp(K_ACAD_TEXT);
            set => Properties[K_ACAD_TEXT] = value;
        }

        public string BlockName
        {
            get => GetStringProp(K_BLOCK_NAME);
            set => Properties[K_BLOCK_NAME] = value;
        }

        public bool IsText() => !string.IsNullOrEmpty(Text);
        public bool IsBlock() => !string.IsNullOrEmpty(BlockName);

        private string GetStringProp(string key) =>
            Properties != null && Properties.TryGetValue(key, out object? val) && val != null
                ? val.ToString()!
                : "";

        // ── Validity / comparison ───────────────────────────────────────

        public bool IsValid() => true;

        public bool Equal(Point? pt, double prec = FloatPrecision, bool includeZ = false)
        {
            if (pt == null) return false;
            bool xyEqual = FloatCompare(pt.x, x, prec) && FloatCompare(pt.y, y, prec);
            return includeZ ? xyEqual && FloatCompare(pt.z, z, prec) : xyEqual;
        }

        private static bool FloatCompare(double a, double b, double prec)
        {
            if (a == b) return true;
            return a - prec < b && a + prec > b;
        }

        // ── Clone ───────────────────────────────────────────────────────

        public Point Clone()
        {
            var p = new Point(x, y, z);
            if (Properties != null)
                p.Properties = new Dictionary<string, object>(Properties);

            // Deep-clone the evaluation lists
            foreach (var poc in ParametersOnCurve)
                p.ParametersOnCurve.Add(poc?.Clone() ?? new PointParamsOnCurve());

            foreach (var ptc in PositionToCurve)
                p.PositionToCurve.Add(ptc?.Clone() ?? new PointPositionToCurve());

            return p;
        }

        // ── Parsing / serialisation ─────────────────────────────────────

        public Point FromXY(double x, double y)
        {
            this.x = x; this.y = y;
            return this;
        }

        public Point FromXYZ(double x, double y, double z)
        {
            this.x = x; this.y = y; this.z = z;
            return this;
        }

        public Point FromDblArray(IList<double>? a)
        {
            if (a == null || a.Count < 2) return this;
            x = a[0]; y = a[1];
            if (a.Count >= 3) z = a[2];
            return this;
        }

        public bool FromCsvText(string? s, bool includeZ = false, bool invert = false)
        {
            if (string.IsNullOrWhiteSpace(s)) return false;
            var parts = s.Split(',');
            if (parts.Length < 2) return false;

            if (invert) { x = Val2(parts[1]); y = Val2(parts[0]); }
            else { x = Val2(parts[0]); y = Val2(parts[1]); }

            if (includeZ && parts.Length >= 3) z = Val2(parts[2]);
            return true;
        }

        public double[] ToDblArray() => new[] { x, y, z };

        public string ToCoordString(string fmt = "0.000", bool lonLat = true, bool includeZ = false)
        {
            string fx = x.ToString(fmt, System.Globalization.CultureInfo.InvariantCulture);
            string fy = y.ToString(fmt, System.Globalization.CultureInfo.InvariantCulture);
            string fz = includeZ ? "," + z.ToString(fmt, System.Globalization.CultureInfo.InvariantCulture) : "";
            return lonLat ? fx + "," + fy + fz : fy + "," + fx + fz;
        }

        // ── Geometric transforms ─────────────────────────────────────────

        public Point Translate(double distance, double angle)
        {
            x += distance * Math.Cos(angle);
            y += distance * Math.Sin(angle);
            return this;
        }

        public Point TranslateXY(double dx, double dy, bool ignoreIfItsText = false, double dz = 0)
        {
            x += dx; y += dy;
            if (dz != 0) z += dz;

            if (!ignoreIfItsText && IsText() && Properties != null &&
                Properties.TryGetValue(K_TEXT_ALIGN_PT, out object? ap) && ap is Point apt)
            {
                apt.TranslateXY(dx, dy, true);
            }
            return this;
        }

        /// <summary>
        /// Translates the point perpendicular to the curve direction at its projection point.
        /// When no explicit angle is given and <paramref name="useInternalAngleIfPresent"/> is true,
        /// the stored <see cref="PointParamsOnCurve.AngleAlongLine"/> is used.
        /// </summary>
        public Point TranslateAngle(double value, double? angle = null,
            bool invertAngle = false, bool useInternalAngleIfPresent = true)
        {
            double a;
            if (useInternalAngleIfPresent)
            {
                double internalAngle = ParametersOnCurveAt()?.AngleAlongLine ?? 0.0;
                a = angle == null ? internalAngle : internalAngle + angle.Value;
            }
            else
            {
                a = angle ?? 0.0;
            }

            if (invertAngle) a += Math.PI;
            x += Math.Cos(a) * value;
            y += Math.Sin(a) * value;
            return this;
        }

        public Point TranslateAngleAddInternal(double value, double angleToAdd = 0,
            bool invertAngle = false)
        {
            double a = angleToAdd + (ParametersOnCurveAt()?.AngleAlongLine ?? 0.0);
            if (invertAngle) a += Math.PI;
            x += Math.Cos(a) * value;
            y += Math.Sin(a) * value;
            return this;
        }

        public Point Rotate(double angle, Point? origin)
        {
            double ox = origin?.x ?? 0;
            double oy = origin?.y ?? 0;

            double xRot, yRot;
            if (ox == 0 && oy == 0)
            {
                xRot = x * Math.Cos(angle) - y * Math.Sin(angle);
                yRot = x * Math.Sin(angle) + y * Math.Cos(angle);
            }
            else
            {
                xRot = ox + (x - ox) * Math.Cos(angle) - (y - oy) * Math.Sin(angle);
                yRot = oy + (x - ox) * Math.Sin(angle) + (y - oy) * Math.Cos(angle);
            }
            x = xRot; y = yRot;
            return this;
        }

        public Point RotateCenterPoint(double angle)
        {
            return this;
        }

        public Point Scale(double scaleX = 1, double scaleY = 1, Point? reference = null)
        {
            double refX = reference?.x ?? 0;
            double refY = reference?.y ?? 0;

            x = refX + (x - refX) * scaleX;
            y = refY + (y - refY) * scaleY;

            if (IsText() && Properties != null)
            {
                if (Properties.TryGetValue(K_TEXT_ALIGN_PT, out object? ap) && ap is Point apt)
                    apt.Scale(scaleX, scaleY, reference);

                if (Properties.TryGetValue(K_TEXT_HEIGHT, out object? th))
                    Properties[K_TEXT_HEIGHT] = ToDouble(th) * (scaleX + scaleY) / 2.0;
            }
            return this;
        }

        public Point SwapXY()
        {
            (x, y) = (y, x);
            return this;
        }

        /// <summary>
        /// Stands the point up around the X axis.
        ///
        /// For any angle θ the rotation in the Y-Z plane is:
        ///   y' = y·cos(θ) - z·sin(θ)
        ///   z' = y·sin(θ) + z·cos(θ)
        /// </summary>
        /// <param name="angle">Vertical rotation angle θ in radians.</param>
        /// <param name="origin">Sequential-rotation origin (default: world origin).</param>
        public Point StandUpX(double angle, Point? origin)
        {
            double ox = origin?.y ?? 0;
            double oz = origin?.z ?? 0;
            double dy = y - ox;
            double dz = z - oz;

            y = ox + dy * Math.Cos(angle) - dz * Math.Sin(angle);
            z = oz + dy * Math.Sin(angle) + dz * Math.Cos(angle);
            return this;
        }

        // ── Arithmetic helpers ───────────────────────────────────────────

        public Point PointAdd(Point pt) => new Point(x + pt.x, y + pt.y);
        public Point PointSubtract(Point pt) => new Point(x - pt.x, y - pt.y);
        public Point PointDelta(Point pt) => new Point(x - pt.x, y - pt.y);

        // ── Private utilities ────────────────────────────────────────────
        public Point AddXY(double dx, double dy)
        {
            x += dx;
            y += dy;
            return this;
        }
        /// <summary>
        /// Parses a string to double: comma is treated as the decimal separator —
        /// both "," and "." are accepted.
        /// </summary>
        private static double Val2(string s)
        {
            if (string.IsNullOrWhiteSpace(s)) return 0.0;
            s = s.Trim();

            // Try plain (invariant) parse first
            if (double.TryParse(s,
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out double v))
                return v;

            // Replace comma with dot and retry
            if (double.TryParse(s.Replace(',', '.'),
                    System.Globalization.NumberStyles.Float,
                    System.Globalization.CultureInfo.InvariantCulture,
                    out v))
                return v;

            return 0.0;
        }

        /// <summary>Converts an object value to double without using Convert class.</summary>
        private static double ToDouble(object? o) => o switch
        {
            double d => d,
            int i => i,
            float f => f,
            _ => Val2(o?.ToString() ?? "")
        };
    }
}
