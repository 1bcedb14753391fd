using System;

namespace Geometry
{
    /// <summary>
    /// Stores the result of a fast positional evaluation of a <see cref="Point"/> against a
    /// <see cref="CurveElement"/>: which segment / arc was found, the closest projection point,
    /// and derived geometry such as angle along the line.
    /// </summary>
    public class PointParamsOnCurve
    {
        /// <summary>
        /// Reference to the <see cref="CurveElement"/> this evaluation was performed against.
        /// Null if the point was not yet evaluated or if no valid curve was found.
        /// </summary>
        public CurveElement? ReferenceCurve { get; set; } = null;
        // ── Segment identification ────────────────────────────────────

        /// <summary>
        /// Index of the segment (0-based) in the <see cref="CurveElement.Vertices"/> list
        /// whose projection is closest to this point.
        /// -1 if no valid segment was found.
        /// </summary>
        public int FoundAtSegment { get; set; } = -1;

        /// <summary>Arc bulge (b = tan(θ/4)) of the found segment. Negative = clockwise.</summary>
        public double BulgeOnSegFound { get; set; } = 0.0;

        /// <summary>Arc radius of the found segment. Zero if that segment is straight.</summary>
        public double ArcRadius { get; set; } = 0.0;

        /// <summary>
        /// Arc internal angle θ in radians of the found segment.
        /// </summary>
        public double ArcInternalAngle { get; set; } = 0.0;


        // ── Projection results ─────────────────────────────────────────

        /// <summary>
        /// Arc length (measure along the full curve element) from its start to the
        /// projection point (foot) of this point on the found segment.
        /// </summary>
        public double ExtensionAlongLine { get; set; } = 0.0;

        /// <summary>
        /// Angle (radians) of the tangent at the projection foot along the curve,
        /// measured counter-clockwise from the positive X axis.
        /// </summary>
        public double AngleAlongLine { get; set; } = 0.0;

        /// <summary>
        /// Unsigned perpendicular distance from this point to the curve element.
        /// </summary>
        public double ExtensionToLine { get; set; } = 0.0;

        /// <summary>
        /// Signed perpendicular distance from this point to the curve element.
        /// Positive value → point is on the left side of the curve walk direction
        /// (counter-clockwise convention).
        /// Negative value → point is on the right side of the curve
        /// (clockwise convention).
        /// </summary>
        public double ExtensionToLineSigned { get; set; } = 0.0;

        /// <summary>True when the projection foot falls on a vertex of the curve.</summary>
        public bool OnVertex { get; set; } = false;

        /// <summary>
        /// Tangent angle of the segment arriving at the projection vertex (incoming).
        /// Only meaningful when <see cref="OnVertex"/> is true.
        /// </summary>
        public double OnVtxAngleIncoming { get; set; } = 0.0;

        /// <summary>
        /// Tangent angle of the segment departing from the projection vertex (outgoing).
        /// Only meaningful when <see cref="OnVertex"/> is true.
        /// </summary>
        public double OnVtxAngleUpcoming { get; set; } = 0.0;

        // ── Acquisition metadata ────────────────────────────────────────

        /// <summary>
        /// How the projection was found — useful for debugging and algorithm validation.
        /// </summary>
        public AcquisitionMethod AcquisitionMethod { get; set; } = AcquisitionMethod.NotEvaluated;

        /// <summary>
        /// True when this evaluation found a valid segment / vertex from which all
        /// derived angles and distances are meaningful.
        /// </summary>
        public bool WasFound { get; set; } = false;

        // ── Clone ───────────────────────────────────────────────────────

        /// <summary>Shallow clone — <see cref="ReferenceCurve"/> reference is shared.</summary>
        public PointParamsOnCurve Clone() => new PointParamsOnCurve
        {
            FoundAtSegment = FoundAtSegment,
            BulgeOnSegFound = BulgeOnSegFound,
            ArcRadius = ArcRadius,
            ArcInternalAngle = ArcInternalAngle,
            ExtensionAlongLine = ExtensionAlongLine,
            AngleAlongLine = AngleAlongLine,
            ExtensionToLine = ExtensionToLine,
            ExtensionToLineSigned = ExtensionToLineSigned,
            OnVertex = OnVertex,
            OnVtxAngleIncoming = OnVtxAngleIncoming,
            OnVtxAngleUpcoming = OnVtxAngleUpcoming,
            AcquisitionMethod = AcquisitionMethod,
            WasFound = WasFound,
            ReferenceCurve = ReferenceCurve
        };
    }
}
