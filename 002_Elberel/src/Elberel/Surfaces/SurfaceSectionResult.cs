using Geometry;

namespace ElbeRel.Surfaces
{
    /// <summary>Result of a cut: true profile poly-line + the on-plan cut line that produced it.</summary>
    public sealed class SurfaceSectionResult
    {
        public double Length;
        public bool Success;
        /// <summary>x = running distance along the cut, y = elevation.</summary>
        public CurveElement Profile = new CurveElement();
        /// <summary>The on-plan cut line (for viewport overlay).</summary>
        public Points PlanPoints = new Points();
    }
}
