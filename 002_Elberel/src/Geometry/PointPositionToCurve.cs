namespace Geometry
{
    /// <summary>
    /// Stores the precise relational state of a <see cref="Point"/> to a <see cref="CurveElement"/>:
    /// whether the point lies on the line (and at which vertex / segment), or off-curve
    /// (left/inside or right/outside).
    /// </summary>
    public class PointPositionToCurve
    {
        /// <summary>
        /// Reference to the <see cref="CurveElement"/> this position is evaluated against.
        /// Gives the class direct visibility into the curve geometry for sub-element analysis
        /// without requiring the parameterisation step first.
        /// </summary>
        public CurveElement? ReferenceCurve { get; set; } = null;

        /// <summary>The three possible spatial states of the point relative to the curve.</summary>
        public PositionState State { get; set; } = PositionState.NotInit;

        /// <summary>Details the methodology used to conclude the <see cref="State"/>.</summary>
        public FoundMethodology Methodology { get; set; } = FoundMethodology.NotEvaluated;

        /// <summary>True when this object has been populated by an evaluation call.</summary>
        public bool WasEvaluated { get; set; } = false;

        /// <summary>True when the point lies exactly on any vertex or segment of the curve.</summary>
        public bool IsOnCurve => State == PositionState.OnSegment || State == PositionState.OnVertex;

        /// <summary>True when the point lies on a curve segment (not at an endpoint).</summary>
        public bool IsOnCurveSegment => State == PositionState.OnSegment;

        /// <summary>True when the point lies exactly on a curve vertex (endpoint).</summary>
        public bool IsOnCurveVertex => State == PositionState.OnVertex;

        /// <summary>True when the point is off the curve (either inside or outside).</summary>
        public bool IsOffCurve => State == PositionState.LeftOrInside || State == PositionState.RightOrOutside;

        /// <summary>Alias for <see cref="PositionState.LeftOrInside"/>. Use when the element is closed.</summary>
        public bool IsInside => State == PositionState.LeftOrInside;

        /// <summary>Alias for <see cref="PositionState.RightOrOutside"/>. Use when the element is closed.</summary>
        public bool IsOutside => State == PositionState.RightOrOutside;

        /// <summary>Alias for <see cref="PositionState.LeftOrInside"/>. Use when the element is open (directional tracking).</summary>
        public bool IsAtLeft => State == PositionState.LeftOrInside;

        /// <summary>Alias for <see cref="PositionState.RightOrOutside"/>. Use when the element is open (directional tracking).</summary>
        public bool IsAtRight => State == PositionState.RightOrOutside;

        public PointPositionToCurve Clone() => new PointPositionToCurve
        {
            State = State,
            Methodology = Methodology,
            WasEvaluated = WasEvaluated,
            ReferenceCurve = ReferenceCurve
        };

        public override string ToString() => State switch
        {
            PositionState.NotInit => "not initialised",
            PositionState.OnVertex => "on curve: vertex",
            PositionState.OnSegment => "on curve: segment",
            PositionState.LeftOrInside => "off curve: left or inside",
            PositionState.RightOrOutside => "off curve: right or outside",
            _ => "undefined state"
        };
    }
}
