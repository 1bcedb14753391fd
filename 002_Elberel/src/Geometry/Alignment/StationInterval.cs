using System.Globalization;

namespace Geometry.Alignment
{
    /// <summary>A closed interval of stations along an alignment, kept with Start &lt;= End.</summary>
    public struct StationInterval
    {
        public double Start { get; }
        public double End { get; }
        public double Length => End - Start;

        public StationInterval(double start, double end)
        {
            Start = start <= end ? start : end;
            End = start <= end ? end : start;
        }

        public override string ToString() =>
            "[" + Start.ToString("0.###", CultureInfo.InvariantCulture) + ";" + End.ToString("0.###", CultureInfo.InvariantCulture) + "]";
    }
}
