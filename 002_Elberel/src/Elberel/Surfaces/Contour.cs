using System.Collections.Generic;
using Geometry;

namespace ElbeRel.Surfaces
{
    /// <summary>
    /// Contour poly-lines at one elevation.
    /// </summary>
    public sealed class Contour
    {
        public double Elevation;
        public List<Points> Polylines = new List<Points>();
    }
}
