using System.Collections.Generic;
using ElbeRel.Coloring;
using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Cad;

/// <summary>
/// Extension of <see cref="ICadHost"/> for tools that need *interactive* UX:
/// live preview while the user hovers over their next pick, reversible
/// batches of drawn curves, and a point pick anchored to a base point.
/// </summary>
public interface ILivePreviewHost : ICadHost, ICadUi
{
    /// <summary>Hover-preview pick. The picked point is returned through
    /// <paramref name="pickedPoint"/>.</summary>
    CurveElement? PickCurveAt(string prompt, out Point pickedPoint);

    /// <summary>Point pick relative to <paramref name="basePoint"/>.</summary>
    Point PickPointFrom(string prompt, Point basePoint);

    /// <summary>Draw a batch of curves at a specific color/layer; remove it
    /// by calling <see cref="Erase"/>.</summary>
    IDrawnBatch DrawBatch(IEnumerable<CurveElement> curves, string layer, int colorIndex = -1);

    /// <summary>Erase a previously drawn batch.</summary>
    void Erase(IDrawnBatch batch);

    void Refresh();
}
