using System.Collections.Generic;
using ElbeRel.Core.Coordinates;
using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Cad;

// Host contract consumed by algorithm modules: interactive picks (points +
// curve selections with the backing curve metadata), prompts, and drawing
// primitives used for markers/preview.
public interface ICadHost : ICadUi
{
    Point PickPoint(string prompt);
    CurveElement PickCurve(string prompt, bool rememberForErase = true);
    (CurveElement, CurveElement)? PickTwoCurves(string prompt);
    List<CurveElement> PickCurves(string prompt, bool rememberForErase = true);
    double? PromptDouble(string prompt, double defaultValue);

    // Drawing primitives the modules use for in-canvas feedback: draw a curve
    // (preview or committed result), mark a sample/selection point, and erase
    // the picks/selections the module drew.
    void Draw(CurveElement curve);
    void DrawAll(IEnumerable<CurveElement> curves);
    void MarkPoint(Point pt);
    void EraseLastPicked();
    void EraseAllPicked();
}
