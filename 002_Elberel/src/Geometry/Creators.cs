namespace Geometry
{
    /// <summary>Factory helpers that build curve elements from points.</summary>
    public static class Creators
    {
        /// <summary>Straight 2-vertex element from <paramref name="a"/> to <paramref name="b"/>.</summary>
        public static CurveElement CreateLine2Points(Point a, Point b)
            => CurveElement.CreateLine(a.x, a.y, b.x, b.y);
    }
}
