/*
 * Builds a lazily filled catalog of projected coordinate systems by reflecting over DotSpatial's
 * KnownCoordinateSystems.Projected, and lets callers convert into or out of any entry by its key.
 * EnsureCatalog finds the category objects once. Systems turns one category into sorted entries on
 * first request and also indexes them in _byKey. ConvertibleSystems then keeps only entries that
 * survive a trial reprojection. The conversion methods resolve a key through Find, which loads the
 * key's category on demand, so a key works even if its category was never listed. All caches share
 * _lock.
 */
using System.Reflection;
using DotSpatial.Projections;

namespace ElbeRel.Core.Coordinates;

/// <summary>
/// Catalog of DotSpatial’s KnownCoordinateSystems.Projected, enumerated by reflection.
/// The dropdown uses categories + display names only; the hidden ProjectionInfo is resolved
/// by key on selection.
/// </summary>
public static class KnownSystems
{
    public sealed class Entry
    {
        public string Category { get; }
        public string Key { get; }   // "<category>/<field name>" – stable id for the dropdown
        public string Name { get; }
        /// <summary>
        /// Zero when the projection has no authority code.
        /// </summary>
        public int Epsg => Projection?.AuthorityCode ?? 0;
        internal ProjectionInfo Projection { get; }

        internal Entry(string category, string key, string name, ProjectionInfo projection)
        {
            Category = category;
            Key = key;
            Name = name;
            Projection = projection;
        }
    }

    /// <summary>
    /// One lock guards every cache below. Monitor locks are reentrant, so nested locking on this
    /// thread does not deadlock.
    /// </summary>
    private static readonly object _lock = new();
    private static readonly Dictionary<string, List<Entry>> _byCategory = new();
    private static readonly Dictionary<string, Entry> _byKey = new();

    // Cache enumeration — enumerate the category objects once.
    private const BindingFlags FieldFlags = BindingFlags.Public | BindingFlags.Instance;
    /// <summary>
    /// _categoryObjects is assigned before _categoryNames, and the non-null _categoryNames is the
    /// "catalog ready" flag, so a reader never sees names without their objects.
    /// </summary>
    private static List<KeyValuePair<string, object>>? _categoryObjects;
    private static List<string>? _categoryNames;
    private static List<Entry>? _all;

    private static void EnsureCatalog()
    {
        // Double-checked: the unlocked test avoids taking the lock after the first build, and the
        // locked test stops two threads from both building.
        if (_categoryNames != null) return;
        lock (_lock)
        {
            if (_categoryNames != null) return;
            var projectedType = typeof(KnownCoordinateSystems).GetProperty("Projected")!.GetValue(null)!;
            var objs = new List<KeyValuePair<string, object>>();
            foreach (var prop in projectedType.GetType().GetProperties())
            {
                // Properties of type string[] are not category objects, so they are skipped.
                if (prop.PropertyType == typeof(string[]))
                    continue;
                object? catObj;
                try { catObj = prop.GetValue(projectedType); } catch { continue; }
                if (catObj == null) continue;
                // An object counts as a category only if it has at least one public instance field
                // of type ProjectionInfo.
                if (!catObj.GetType().GetFields(FieldFlags).Any(f => f.FieldType == typeof(ProjectionInfo)))
                    continue;
                objs.Add(new KeyValuePair<string, object>(prop.Name, catObj));
            }
            _categoryObjects = objs;
            // Names are sorted case-insensitively for display; _categoryObjects keeps reflection
            // order.
            _categoryNames = objs.Select(c => c.Key)
                .OrderBy(n => n, StringComparer.OrdinalIgnoreCase)
                .ToList();
        }
    }

    public static IReadOnlyList<string> Categories()
    {
        EnsureCatalog();
        return _categoryNames!;
    }

    /// <summary>Systems in one flat dropdown category; resolves ProjectionInfo lazily.</summary>
    public static IReadOnlyList<Entry> Systems(string category)
    {
        EnsureCatalog();
        // A null category returns a fresh empty list and is not cached.
        if (category == null) return new List<Entry>();
        lock (_lock)
        {
            if (_byCategory.TryGetValue(category, out var cached))
                return cached;

            // For an unknown name, FirstOrDefault yields a default pair with a null Value, so an
            // empty list is cached under that name.
            var kv = _categoryObjects!.FirstOrDefault(c => c.Key == category);
            var list = new List<Entry>();
            if (kv.Value != null)
            {
                foreach (var f in kv.Value.GetType().GetFields(FieldFlags))
                {
                    if (f.FieldType != typeof(ProjectionInfo)) continue;
                    ProjectionInfo pi;
                    try { pi = (ProjectionInfo?)f.GetValue(kv.Value)!; }
                    catch { continue; }
                    if (pi == null) continue;
                    // Falls back to the field name when the projection has no name.
                    string name = string.IsNullOrEmpty(pi.Name) ? f.Name : pi.Name;
                    string key = category + "/" + f.Name;
                    var e = new Entry(category, key, name, pi);
                    list.Add(e);
                    // Registering each key here is what lets Find resolve keys later.
                    _byKey[key] = e;
                }
                list = list.OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList();
            }
            _byCategory[category] = list;
            return list;
        }
    }

    public static IReadOnlyList<Entry> AllSystems()
    {
        EnsureCatalog();
        lock (_lock)
        {
            // The list is built outside the lock, so concurrent first callers may each build it;
            // the last assignment wins.
            if (_all != null) return _all;
        }
        var acc = new List<Entry>();
        foreach (var cat in Categories())
            acc.AddRange(Systems(cat));
        var ordered = acc.OrderBy(e => e.Name, StringComparer.OrdinalIgnoreCase).ToList();
        lock (_lock)
        {
            _all = ordered;
        }
        return ordered;
    }

    /// <summary>
    /// Per-category cache of entries that passed CanConvert, filled by ConvertibleSystems.
    /// </summary>
    private static readonly Dictionary<string, List<Entry>> _convertible = new();

    /// <summary>
    /// Only systems we can USE via LatLngToProjected. Some systems fail to reproject, so we
    /// validate each once at a safe test point and drop the rest from the dropdown entirely.
    /// </summary>
    public static IReadOnlyList<Entry> ConvertibleSystems(string category)
    {
        EnsureCatalog();
        if (category == null) return new List<Entry>();
        lock (_lock)
        {
            if (_convertible.TryGetValue(category, out var cached)) return cached;
        }
        // Trial conversions run outside the lock, so a slow reprojection does not block other
        // catalog calls.
        var good = new List<Entry>();
        foreach (var e in Systems(category))
            if (CanConvert(e)) good.Add(e);
        lock (_lock)
        {
            _convertible[category] = good;     // cache so every call reuses it
        }
        return good;
    }

    private static bool CanConvert(Entry e)
    {
        try
        {
            var pi = e.Projection;
            // Safe test point: the system’s own central meridian and latitude of origin,
            // moved away from the poles and the equator so geographic systems stay finite.
            double lon = pi.CentralMeridian ?? 0;
            double lat = pi.LatitudeOfOrigin ?? 0;
            // A missing origin becomes 0 and then 10, as does 90 (rejected as polar). An origin of
            // 45 stays 45. A missing central meridian becomes 0.
            if (double.IsNaN(lat) || lat <= -85 || lat >= 85) lat = 0;   // near a pole → invalid spot
            if (lat == 0) lat = 10;                                       // pick a spot away from the singularity
            if (double.IsNaN(lon)) lon = 0;
            var r = CoordinateConverter.LatLngToProjectedInfo(pi, lat, lon);
            // The entry passes only if the result is Converted and both X and Y are finite.
            return r.Ok && !double.IsNaN(r.X) && !double.IsInfinity(r.X)
                        && !double.IsNaN(r.Y) && !double.IsInfinity(r.Y);
        }
        catch { return false; }
    }

    /// <summary>Convert into the known system stored under <paramref name="key"/>.</summary>
    public static CoordinateConverter.ConvertResult LatLngToProjected(string key, double lat, double lng)
    {
        var e = Find(key);
        // An unknown key reports UseFallback rather than Error, so callers fall back instead of
        // treating it as a failure.
        if (e == null)
            return new CoordinateConverter.ConvertResult { Status = CoordinateConverter.ConvertStatus.UseFallback, Note = "unknown system key" };
        return CoordinateConverter.LatLngToProjectedInfo(e.Projection, lat, lng);
    }

    public static bool ProjectedToLatLng(string key, double x, double y, out double lat, out double lng)
    {
        lat = 0;
        lng = 0;
        var e = Find(key);
        // For an unknown key the method returns false with lat and lng both left at 0.
        if (e == null) return false;
        return CoordinateConverter.ProjectedToLatLngInfo(e.Projection, x, y, out lat, out lng);
    }

    private static Entry? Find(string key)
    {
        if (string.IsNullOrEmpty(key)) return null;
        lock (_lock)
        {
            if (_byKey.TryGetValue(key, out var hit)) return hit;
        }
        // For a key such as "Cat/Field", category "Cat" is loaded through Systems and the lookup
        // is retried. Keys with no slash, or with a slash at position 0, return null.
        int slash = key.IndexOf('/');
        if (slash > 0)
        {
            Systems(key.Substring(0, slash));
            lock (_lock)
            {
                if (_byKey.TryGetValue(key, out var hit)) return hit;
            }
        }
        return null;
    }
}
