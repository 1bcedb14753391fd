using DotSpatial.Projections;

namespace ElbeRel.Core.Coordinates;
public static class CoordinateConverter
{
    internal const string DsPrefix = "DS:";

    /// <summary>
    /// Where does (E,N) lie on the map? Result classifies why so the caller
    /// can fall back to the JS placement rather than guess silently.
    /// </summary>
    public sealed class ConvertResult
    {
        public ConvertStatus Status { get; internal set; }
        public double X { get; internal set; }   // easting / projected X
        public double Y { get; internal set; }   // northing / projected Y
        public int Epsg { get; internal set; }   // resolved EPSG (0 if none)
        public string Note { get; internal set; }
        public bool Ok => Status == ConvertStatus.Converted;
        public override string ToString() =>
            Status == ConvertStatus.Converted ? $"Converted(EPSG:{Epsg}, E={X:F3}, N={Y:F3})" : $"{Status} ({Note})";
    }

    public enum ConvertStatus
    {
        Converted,    // DotSpatial resolved and reprojected
        UseFallback,  // unrecognized/custom CS — the JS path applies
        Error,        // DotSpatial threw on a recognized system (caller falls back + notes)
    }

    /// <summary>
    /// Convert a projected coordinate (in the source CS) to (lat, lng) WGS84 using the SAME
    /// resolver chain as the forward path, in reverse.
    /// Returns false if the CS isn't recognized by the native resolver (caller falls back).
    /// </summary>
    public static bool ProjectedToLatLng(string csString, double x, double y, out double lat, out double lng)
    {
        lat = 0; lng = 0;
        if (csString != null && csString.StartsWith(DsPrefix, StringComparison.OrdinalIgnoreCase))
            return KnownSystems.ProjectedToLatLng(csString.Substring(DsPrefix.Length), x, y, out lat, out lng);
        var res = EpsgResolver.ResolveFromCsString(csString);
        if (!res.IsResolved) return false;
        try
        {
            var src = GetProjection(res.Epsg);
            var pts = new[] { x, y };
            Reproject.ReprojectPoints(pts, null, src, _wgs84, 0, 1);
            lng = pts[0]; lat = pts[1];
            return true;
        }
        catch { return false; }
    }

    // Explicit-WKT reverse convert.
    public static bool ProjectedToLatLngWkt(string wkt, double x, double y, out double lat, out double lng)
    {
        lat = 0; lng = 0;
        if (string.IsNullOrWhiteSpace(wkt)) return false;
        try
        {
            var src = ProjectionInfo.FromEsriString(wkt);
            var pts = new[] { x, y };
            Reproject.ReprojectPoints(pts, null, src, _wgs84, 0, 1);
            lng = pts[0]; lat = pts[1];
            return true;
        }
        catch { return false; }
    }

    private static readonly ProjectionInfo _wgs84 = ProjectionInfo.FromEpsgCode(4326);
    private static readonly Dictionary<int, ProjectionInfo> _csCache = new();
    private static readonly object _lock = new();

    /// <summary>
    /// Convert (lat, lngDeg) → projected (E, N) in the source CS, OR report why not.
    /// Resolution order: known system key ("DS:" prefix) → native EPSG → (caller falls back to JS).
    /// </summary>
    public static ConvertResult LatLngToProjected(string csString, double lat, double lng)
    {
        if (csString != null && csString.StartsWith(DsPrefix, StringComparison.OrdinalIgnoreCase))
            return KnownSystems.LatLngToProjected(csString.Substring(DsPrefix.Length), lat, lng);
        var res = EpsgResolver.ResolveFromCsString(csString);
        if (!res.IsResolved)
            return new ConvertResult { Status = ConvertStatus.UseFallback, Note = res.ToString() };

        try
        {
            var src = GetProjection(res.Epsg);
            var pts = new[] { lng, lat }; // DotSpatial point order is (X=lng, Y=lat)
            Reproject.ReprojectPoints(pts, null, _wgs84, src, 0, 1);
            return new ConvertResult { Status = ConvertStatus.Converted, X = pts[0], Y = pts[1], Epsg = res.Epsg, Note = $"EPSG:{res.Epsg}" };
        }
        catch (Exception ex)
        {
            return new ConvertResult { Status = ConvertStatus.Error, Epsg = res.Epsg, Note = "DotSpatial failed: " + ex.GetType().Name + ": " + ex.Message };
        }
    }

    /// <summary>Convert (lat, lng) into the projected CS given directly by its EPSG code.</summary>
    public static ConvertResult LatLngToProjected(int epsg, double lat, double lng)
    {
        try
        {
            var src = GetProjection(epsg);
            var pts = new[] { lng, lat };
            Reproject.ReprojectPoints(pts, null, _wgs84, src, 0, 1);
            return new ConvertResult { Status = ConvertStatus.Converted, X = pts[0], Y = pts[1], Epsg = epsg, Note = $"EPSG:{epsg}" };
        }
        catch (Exception ex)
        {
            return new ConvertResult { Status = ConvertStatus.Error, Epsg = epsg, Note = "DotSpatial failed: " + ex.GetType().Name + ": " + ex.Message };
        }
    }

    /// <summary>Reverse convert from the projected CS given directly by its EPSG code.</summary>
    public static bool ProjectedToLatLng(int epsg, double x, double y, out double lat, out double lng)
    {
        lat = 0; lng = 0;
        try
        {
            var src = GetProjection(epsg);
            var pts = new[] { x, y };
            Reproject.ReprojectPoints(pts, null, src, _wgs84, 0, 1);
            lng = pts[0]; lat = pts[1];
            return true;
        }
        catch { return false; }
    }

    /// <summary>Convert with an already resolved DotSpatial ProjectionInfo.</summary>
    internal static ConvertResult LatLngToProjectedInfo(ProjectionInfo target, double lat, double lng)
    {
        try
        {
            var pts = new[] { lng, lat };
            Reproject.ReprojectPoints(pts, null, _wgs84, target, 0, 1);
            return new ConvertResult
            {
                Status = ConvertStatus.Converted,
                X = pts[0],
                Y = pts[1],
                Epsg = target.AuthorityCode,
                Note = target.AuthorityCode > 0 ? $"EPSG:{target.AuthorityCode}" : "known system"
            };
        }
        catch (Exception ex)
        {
            return new ConvertResult
            {
                Status = ConvertStatus.Error,
                Epsg = target.AuthorityCode,
                Note = "DotSpatial failed: " + ex.GetType().Name + ": " + ex.Message
            };
        }
    }

    /// <summary>Reverse with an already resolved DotSpatial ProjectionInfo.</summary>
    internal static bool ProjectedToLatLngInfo(ProjectionInfo target, double x, double y, out double lat, out double lng)
    {
        lat = 0; lng = 0;
        try
        {
            var pts = new[] { x, y };
            Reproject.ReprojectPoints(pts, null, target, _wgs84, 0, 1);
            lng = pts[0]; lat = pts[1];
            return true;
        }
        catch { return false; }
    }

    private static ProjectionInfo GetProjection(int epsg)
    {
        lock (_lock)
        {
            if (_csCache.TryGetValue(epsg, out var ci)) return ci;
            var pi = ProjectionInfo.FromEpsgCode(epsg);
            _csCache[epsg] = pi;
            return pi;
        }
    }

    /// <summary>
    /// Convert with explicit WKT from a user-selected GIS CS. DotSpatial’s
    /// FromEsriString handles PROJCS/GEOGCS .prj text; no EPSG table. Never throws.
    /// </summary>
    public static ConvertResult LatLngToProjectedWkt(string wkt, double lat, double lng)
    {
        if (string.IsNullOrWhiteSpace(wkt))
            return new ConvertResult { Status = ConvertStatus.UseFallback, Note = "empty WKT" };
        try
        {
            var src = ProjectionInfo.FromEsriString(wkt);
            var pts = new[] { lng, lat };
            Reproject.ReprojectPoints(pts, null, _wgs84, src, 0, 1);
            return new ConvertResult { Status = ConvertStatus.Converted, X = pts[0], Y = pts[1], Epsg = 0, Note = "explicit WKT" };
        }
        catch (Exception ex)
        {
            return new ConvertResult { Status = ConvertStatus.Error, Note = "WKT convert failed: " + ex.GetType().Name + ": " + ex.Message };
        }
    }
}
