using System;
using System.Collections.Generic;
using Clipper2Lib;
using Geometry;
using P = Geometry.Point;
using Cur = Geometry.Curve;
using CE = Geometry.CurveElement;

namespace CapTrack
{
	/// <summary>
	/// <see cref="IPolygonUnion"/> over Clipper2's C# port.
	///
	/// Operates in double precision (PathD works in the curve's own units directly), with
	/// <see cref="Precision"/> passed through to Clipper2's union and offset operations.
	/// </summary>
	public sealed class Clipper2PolygonUnion : IPolygonUnion
	{
		public int Precision { get; set; } = 6;

		public Cur Union(System.Collections.Generic.IEnumerable<Cur> parts, double inflate = 0.0)
		{
			PathsD subject = new PathsD();
			if (parts != null)
			{
				foreach (Cur part in parts)
				{
					if (part == null)
						continue;
					foreach (CE ce in part.CurveElements)
					{
						PathD path = ToPathD(ce);
						if (path.Count >= 3)
							subject.Add(path);
					}
				}
			}
			Cur result = new Cur();
			if (subject.Count == 0)
				return result;
			PathsD unioned = Clipper.Union(subject, new PathsD(), FillRule.NonZero, Precision);
			if (inflate > 0.0 && unioned.Count > 0)
			{
				// round-joined outward offset of the unioned polygons
				unioned = Clipper.InflatePaths(unioned, inflate, JoinType.Round, EndType.Polygon, 2.0, Precision);
			}
			foreach (PathD ring in unioned)
			{
				if (ring.Count < 3)
					continue;
				CE ce = new CE();
				foreach (PointD p in ring)
					ce.AppendVertXYB(p.x, p.y, 0.0);
				// close the element by repeating the first point
				ce.AppendVertXYB(ring[0].x, ring[0].y, 0.0);
				result.AddCurveElement(ce);
			}
			return result;
		}

		/// <summary>Polygon path from the element's vertices. Drops a closing-vertex
		/// duplicate (first==last) so no duplicate seam vertex enters the union.</summary>
		private static PathD ToPathD(CE ce)
		{
			PathD path = new PathD();
			System.Collections.Generic.List<Vertex> verts = ce.Vertices;
			int count = verts.Count;
			if (count == 0)
				return path;
			if (count >= 2 && verts[0].X == verts[count - 1].X && verts[0].Y == verts[count - 1].Y)
				count--;
			for (int i = 0; i < count; i++)
				path.Add(new PointD(verts[i].X, verts[i].Y));
			return path;
		}
	}
}
