// Stand-in for DotSpatial.Projections (not served): ProjectionInfo and Reproject with the members
// elberel.core calls. The maths is ProjNET's; EPSG codes are looked up in EpsgDefinitions.
using System;
using System.Globalization;
using ProjNet.CoordinateSystems;
using ProjNet.CoordinateSystems.Transformations;

namespace DotSpatial.Projections
{
    /// <summary>A coordinate system: geographic (degrees, lon/lat order) or projected (metres).</summary>
    public class ProjectionInfo
    {
        private static readonly CoordinateSystemFactory Factory = new CoordinateSystemFactory();

        internal CoordinateSystem Cs { get; private set; }

        /// <summary>EPSG code, or 0 when the system was given as text without one.</summary>
        public int AuthorityCode { get; set; }

        public string Name { get; set; }

        public double? CentralMeridian => Parameter("central_meridian");

        public double? LatitudeOfOrigin => Parameter("latitude_of_origin");

        private double? Parameter(string name)
        {
            if (!(Cs is ProjectedCoordinateSystem p)) return null;
            var par = p.Projection.GetParameter(name);
            return par == null ? (double?)null : par.Value;
        }

        /// <summary>The system of an EPSG code; throws when the code is not defined here.</summary>
        public static ProjectionInfo FromEpsgCode(int code)
        {
            string wkt = EpsgDefinitions.Wkt(code);
            if (wkt == null) throw new ArgumentOutOfRangeException(nameof(code), "EPSG:" + code.ToString(CultureInfo.InvariantCulture) + " is not defined");
            var pi = FromEsriString(wkt);
            pi.AuthorityCode = code;
            return pi;
        }

        /// <summary>Parses a WKT / .prj text (OGC or ESRI flavour).</summary>
        public static ProjectionInfo FromEsriString(string esriString)
        {
            var cs = Factory.CreateFromWkt(esriString);
            int code = 0;
            if (string.Equals(cs.Authority, "EPSG", StringComparison.OrdinalIgnoreCase)) code = (int)cs.AuthorityCode;
            return new ProjectionInfo { Cs = cs, Name = cs.Name, AuthorityCode = code };
        }

        public override string ToString() => Name;
    }

    /// <summary>Reprojects packed x,y arrays in place.</summary>
    public static class Reproject
    {
        private static readonly CoordinateTransformationFactory Factory = new CoordinateTransformationFactory();

        public static void ReprojectPoints(double[] xy, double[] z, ProjectionInfo source, ProjectionInfo dest, int startIndex, int numPoints)
        {
            var math = Factory.CreateFromCoordinateSystems(source.Cs, dest.Cs).MathTransform;
            for (int i = startIndex; i < startIndex + numPoints; i++)
            {
                double x = xy[2 * i], y = xy[2 * i + 1], h = z == null ? 0 : z[i];
                math.Transform(ref x, ref y, ref h);
                if (double.IsNaN(x) || double.IsNaN(y) || double.IsInfinity(x) || double.IsInfinity(y))
                    throw new InvalidOperationException("point " + i + " cannot be reprojected to " + dest.Name);
                xy[2 * i] = x; xy[2 * i + 1] = y;
                if (z != null) z[i] = h;
            }
        }
    }
}
