namespace ElbeRel.Surfaces
{
    /// <summary>One TIN face: three corners (x, y, z).</summary>
    public sealed class TinTriangle
    {
        public double P1X, P1Y, P1Z, P2X, P2Y, P2Z, P3X, P3Y, P3Z;

        public TinTriangle(double p1x, double p1y, double p1z, double p2x, double p2y, double p2z,
                           double p3x, double p3y, double p3z)
        {
            P1X = p1x; P1Y = p1y; P1Z = p1z;
            P2X = p2x; P2Y = p2y; P2Z = p2z;
            P3X = p3x; P3Y = p3y; P3Z = p3z;
        }
    }
}
