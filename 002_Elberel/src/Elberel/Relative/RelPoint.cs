namespace ElbeRel.Relative;

// Ponto do layout relativo (âncora de um RelRect).
public readonly struct RelPoint
{
    public readonly double X;
    public readonly double Y;

    public RelPoint(double x, double y)
    {
        X = x;
        Y = y;
    }
}
