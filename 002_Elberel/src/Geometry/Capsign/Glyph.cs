/*
 * Holds Before, After and Body values plus vertex contours; HasGeometry is true when at least one
 * contour exists.
 */
using System.Collections.Generic;

namespace Geometry.Capsign
{
	public class Glyph
	{
		public double Before, After, Body;
		public List<List<Vertex>> Contours = new List<List<Vertex>>();
		public bool HasGeometry { get { return Contours.Count > 0; } }
	}
}
