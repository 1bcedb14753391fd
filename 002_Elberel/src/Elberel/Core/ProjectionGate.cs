using System;
using System.IO;
using DotSpatial.Projections;

namespace ElbeRel.Core;

/// <summary>Projection startup gate.</summary>
public static class ProjectionGate
{
    /// <summary>Executes the reprojection proof (EPSG 4326 -> 31983 on the
    /// demo coordinates) and returns a human-readable diagnostic. It never
    /// throws: exceptions are returned as diagnostic text.</summary>
    public static string Run()
    {
        try
        {
            var source = ProjectionInfo.FromEpsgCode(4326);
            var target = ProjectionInfo.FromEpsgCode(31983);

            var xy = new[] { -47.78625, -9.52391 };
            Reproject.ReprojectPoints(xy, null, source, target, 0, 1);

            return $"OK out(E,N)=({xy[0]:F3},{xy[1]:F3})";
        }
        catch (Exception ex)
        {
            string msg = "FAILED " + ex.GetType().Name + ": " + ex.Message;
            if (ex is FileNotFoundException fnf) msg += " | missing: " + fnf.FileName;
            if (ex.InnerException != null)
                msg += " | inner: " + ex.InnerException.GetType().Name + ": " + ex.InnerException.Message;
            return msg;
        }
    }
}
