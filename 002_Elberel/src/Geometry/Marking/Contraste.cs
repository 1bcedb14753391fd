namespace Geometry.Marking
{
    /// <summary>Auxiliares do contraste: largura alargada e escala do tipo de linha.</summary>
    public static class Contraste
    {
        public const double LongLineThreshold = 500.0;
        public const double LongLineTypeScale = 1.000333;

        public static double WidenedWidth(double currentWidth, double contrast)
            => currentWidth + contrast * 2.0;

        public static double LineTypeScaleFor(double length)
            => length > LongLineThreshold ? LongLineTypeScale : 1.0;
    }
}
