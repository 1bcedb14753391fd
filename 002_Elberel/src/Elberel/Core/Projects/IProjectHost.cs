using System.Collections.Generic;
using Geometry;

namespace ElbeRel.Core.Projects;

/// <summary>
/// Native-CAD adapter seam. No CAD API types are referenced from the core.
/// </summary>
public interface IProjectHost
{
    string? ReadDwgConfigItem(string key);
    bool WriteDwgConfigItem(string key, string value);
    IReadOnlyDictionary<string, string> ReadAllDwgConfigItems();

    string LibraryLocalPath { get; }
    string DwgPath { get; }
    string DwgName { get; }
    bool IsDwgSaved { get; }

    bool UseCivil3DCoordSys { get; }

    /// <summary>Look up the Civil 3D coordinate system name.</summary>
    string AcquireCivil3DCoordSys();

    /// <summary>Draw a curve in the active database.</summary>
    int DrawCurve(Curve curve);

    bool TryGeoToLatLng(double x, double y, out double lat, out double lng);
    bool TryLatLngToModel(double lat, double lng, out double x, out double y);
}

/// <summary>Regional defaults for a project.</summary>
public enum ProjectCulture { Generic, Brazil, UnitedKingdom }
