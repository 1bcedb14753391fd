using System.Collections.Generic;

namespace CapTrack;

// União de polígonos, com inflação opcional das partes.
public interface IPolygonUnion
{
    Geometry.Curve Union(IEnumerable<Geometry.Curve> parts, double inflate = 0d);
}
