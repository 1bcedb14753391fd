using System;
using ElbeRel.Cad;
using Geometry;
using Geometry.Marking;
using Point = Geometry.Point;

namespace ElbeRel.Marking
{
    /// <summary>
    /// Glues the non-modal <see cref="ZigzagForm"/> to the host: picks the path by the form's
    /// <see cref="ZigzagSelectionMode"/>, runs <see cref="ZigzagMaker"/> and draws the strokes on the layer.
    /// </summary>
    public sealed class ZigzagController
    {
        readonly ILivePreviewHost _host;
        readonly ZigzagForm _form;

        public ZigzagController(ILivePreviewHost host, ZigzagForm form)
        {
            _host = host;
            _form = form;
            form.DesenharClicked += (s, e) => Draw();
        }

        void Draw()
        {
            ZigzagRequest req = _form.BuildRequest();
            _form.Hide();
            try
            {
                CurveElement path = PickPath(ZigzagMaker.RequiredPathLength(req.LineLength, req.Sets));
                if (path == null || !path.IsValid)
                {
                    _form.SetStatus("No path picked.");
                    return;
                }
                Curve zigzag = ZigzagMaker.Make(path, req);
                if (zigzag.Count == 0)
                {
                    _form.SetStatus("The path is too short for a zig-zag.");
                    return;
                }
                _host.DrawBatch(zigzag.CurveElements, _form.LayerName);
                _host.Refresh();
                _form.SetStatus($"{zigzag.Count} line(s) drawn.");
            }
            catch (Exception ex)
            {
                _form.SetStatus("Zig-zag failed: " + ex.Message);
            }
            finally
            {
                _form.Show();
            }
        }

        /// <summary>The path the zig-zag runs along: the whole picked curve, or <paramref name="length"/>
        /// of it from a picked point, or a straight run of that length from a point towards a direction.</summary>
        CurveElement PickPath(double length)
        {
            switch (_form.Mode)
            {
                case ZigzagSelectionMode.EntirePath:
                    return _host.PickCurve("Select the path", false);
                case ZigzagSelectionMode.PointDirection:
                    Point start = _host.PickPoint("Start point");
                    if (start == null) return null;
                    Point dir = _host.PickPointFrom("Direction", start);
                    if (dir == null) return null;
                    return CurveElement.CreateLineFromAngle(start.x, start.y, Math.Atan2(dir.y - start.y, dir.x - start.x), length);
                default:
                    CurveElement c = _host.PickCurve("Select the path", false);
                    if (c == null) return null;
                    Point p = _host.PickPoint("Start point on the path");
                    if (p == null) return null;
                    double m = c.PointToMeasure(p, out _);
                    return double.IsNaN(m) ? null : c.SubByMeasure(m, Math.Min(m + length, c.Length()));
            }
        }
    }
}
