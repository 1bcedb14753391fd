/*
 * Turns a divider request into point placements or path pieces along a copy of a CurveElement.
 * Plan validates the request, optionally stretches the copy to a target length, and extends it for
 * a negative start. It then samples the copy with Divider and either cuts it at the sample
 * measures through Partition or turns each sample into a placement with offset, rotation and
 * optional block data.
 */
using System.Collections.Generic;

namespace Geometry
{
    public static class DividerAssistant
    {
        public static DividerAssistantResult Plan(CurveElement path, DividerAssistantRequest req)
        {
            var result = new DividerAssistantResult();
            if (req == null) { result.Message = "No request."; return result; }
            if (path == null || !path.IsValid) { result.Message = "No valid path."; return result; }
            if (req.SegmentOrDivisions <= 0) { result.Message = "Segment / divisions must be greater than zero."; return result; }

            // All later steps act on this copy, so the caller's path keeps its own vertex list and
            // property dictionary.
            var working = Clone(path);
            double target = working.Length();
            // An absolute length wins over a factor; a factor that is not positive, or equals 1
            // within 1e-12, leaves the length unchanged.
            if (req.LengthenAbsolute > 0) target = req.LengthenAbsolute;
            else if (req.LengthenFactor > 0 && System.Math.Abs(req.LengthenFactor - 1.0) > 1e-12) target = working.Length() * req.LengthenFactor;

            if (System.Math.Abs(target - working.Length()) > 1e-9)
            {
                var lengthened = working.LengthenMid(target);
                if (lengthened == null || !lengthened.IsValid) { result.Message = "Lengthen produced invalid geometry."; return result; }
                working = lengthened;
            }

            double startAt = req.StartAt;
            if (startAt < 0)
            {
                // A start of -5 on a path 100 long asks for a path 105 long and then divides from
                // 0; if no valid path comes back, the request is rejected.
                var wrapped = working.Lengthen(working.Length() - startAt, true);
                if (wrapped == null || !wrapped.IsValid) { result.Message = "Negative start not allowed for closed geometry."; return result; }
                working = wrapped;
                startAt = 0;
            }

            result.ProcessedPath = working;

            var opts = new DividerOptions
            {
                DivideMode = req.SpacingMode == DividerSpacingMode.Divide,
                StartAt = startAt,
                OnlyOne = req.OnlyOne,
                AddInitialPoint = req.AddInitial,
                AddFinalPoint = req.AddFinal && !working.IsClosed(1e-9)
            };
            var samples = working.Divider(req.SegmentOrDivisions, opts);
            result.Ok = samples.Count > 0;
            result.Message = result.Ok ? "OK" : "Not possible to determine, review values.";
            // The path length divided by the request value, for example 700 / 350 = 2.
            if (req.SegmentOrDivisions != 0) result.Readout = working.Length() / req.SegmentOrDivisions;

            if (req.Object == DividerObject.Sectionate)
            {
                result.Pieces = Partition(working, samples);
                return result;
            }

            double scale = req.BlockScale <= 0 ? 1.0 : req.BlockScale;
            foreach (var s in samples)
            {
                double x = s.X, y = s.Y;
                if (req.Offset != 0)
                {
                    // The normal is the tangent turned 90 degrees counterclockwise, so a positive
                    // Offset shifts to the left of travel: at angle 0, an Offset of 2 moves a
                    // point from (x, y) to (x, y + 2).
                    double n = s.Angle + System.Math.PI / 2.0;
                    x += System.Math.Cos(n) * req.Offset;
                    y += System.Math.Sin(n) * req.Offset;
                }
                // AngleAddRad applies even when Rotate is false, giving a fixed angle.
                double angle = (req.Rotate ? s.Angle : 0.0) + req.AngleAddRad;
                var placement = new DividerPlacement { X = x, Y = y, Angle = angle, Measure = s.Measure, SegmentIndex = s.SegmentIndex };
                if (req.Object == DividerObject.Block)
                {
                    placement.BlockName = req.BlockName;
                    placement.Scale = scale;
                }
                result.Placements.Add(placement);
            }
            return result;
        }

        /// <summary>
        /// Cuts at 0, at each sample measure lying more than 1e-6 inside the ends, and at the
        /// total, then sorts them. Samples at 0, 35, 70 and 100 on a path 100 long give the pieces
        /// 0-35, 35-70 and 70-100. Gaps of 1e-6 or less, such as duplicate measures, are skipped,
        /// as are invalid sub-paths.
        /// </summary>
        static List<CurveElement> Partition(CurveElement path, IReadOnlyList<DividerSample> samples)
        {
            var list = new List<CurveElement>();
            double total = path.Length();
            var cuts = new List<double> { 0.0 };
            foreach (var s in samples)
                if (s.Measure > 1e-6 && s.Measure < total - 1e-6) cuts.Add(s.Measure);
            cuts.Add(total);
            cuts.Sort();
            for (int i = 0; i < cuts.Count - 1; i++)
            {
                double a = cuts[i], b = cuts[i + 1];
                if (b - a <= 1e-6) continue;
                var sub = path.SubByMeasure(a, b, 1e-9);
                if (sub != null && sub.IsValid) list.Add(sub);
            }
            return list;
        }

        static CurveElement Clone(CurveElement ce)
        {
            return new CurveElement
            {
                Vertices = new List<Vertex>(ce.Vertices),
                Properties = ce.Properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(ce.Properties),
            };
        }
    }
}
