/*
 * Enumerations shared by the Clipper2 clipping and offsetting code. The public enums pick the
 * boolean operation, fill rule, join style and end style, and report point-in-polygon and
 * triangulation outcomes. The internal enums tag edges, horizontals, intersections and vertices
 * inside the library.
 */
using System;

namespace Clipper2Lib
{
    public enum ClipType
    {
        NoClip,
        Intersection,
        Union,
        Difference,
        Xor,
    }

    internal enum EdgeContainsResult
    {
        neither,
        left,
        right,
    }

    internal enum EdgeKind
    {
        loose,
        ascend,
        descend,
    }

    public enum EndType
    {
        Polygon,
        Joined,
        Butt,
        Square,
        Round,
    }

    public enum FillRule
    {
        EvenOdd,
        NonZero,
        Positive,
        Negative,
    }

    internal enum HorzPosition
    {
        Bottom,
        Middle,
        Top,
    }

    internal enum IntersectKind
    {
        none,
        collinear,
        intersect,
    }

    public enum JoinType
    {
        Miter,
        Square,
        Bevel,
        Round,
    }

    internal enum JoinWith
    {
        None,
        Left,
        Right,
    }

    public enum PathType
    {
        Subject,
        Clip,
    }

    /// <summary>
    /// IsOn is 0, so it is also the value of a default-initialised PointInPolygonResult.
    /// </summary>
    [Flags]
    public enum PointInPolygonResult
    {
        IsOn = 0,
        IsInside = 1,
        IsOutside = 2,
    }

    public enum TriangulateResult
    {
        success,
        fail,
        noPolygons,
        pathsIntersect,
    }

    /// <summary>
    /// Each flag above None is a distinct power of two, so a vertex can hold several at once. For
    /// example, OpenStart combined with LocalMin is 1 + 8 = 9, and each flag is read back with a
    /// bitwise AND.
    /// </summary>
    [Flags]
    internal enum VertexFlags
    {
        None = 0,
        OpenStart = 1,
        OpenEnd = 2,
        LocalMax = 4,
        LocalMin = 8,
    }
}
