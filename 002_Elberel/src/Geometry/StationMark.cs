namespace Geometry
{
    /// <summary>One station tick to attach along a path.</summary>
    public sealed class StationMark
    {
        public double X, Y;
        /// <summary>Alignment (tangent) angle in radians.</summary>
        public double Angle;
        public double Station;
        /// <summary>Major ticks carry a label (e.g. "20+000"); minor ticks just a small line.</summary>
        public bool IsMajor;
        public string MajorLabel;
        /// <summary>Label for a minor tick.</summary>
        public string MinorLabel;
        public int CurveElementIndex;
    }

    public sealed class StationOptions
    {
        public double MinorInterval = 100.0, MajorInterval = 1000.0;
        public bool EstacaDe20 = false;
        public string MajorFormat = "0+000";
        public double Offset = 0.0;
        public bool IncludeInitial = false, IncludeFinal = false;
    }
}
