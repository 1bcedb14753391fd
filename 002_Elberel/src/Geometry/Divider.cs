using System.Collections.Generic;

namespace Geometry
{
    /// <summary>One sample of <see cref="CurveElement.Divider"/>: position, tangent angle, measure and segment.</summary>
    public class DividerSample
    {
        public double X, Y, Angle, Measure;
        public int SegmentIndex;
    }

    /// <summary>Options of <see cref="CurveElement.Divider"/>.</summary>
    public class DividerOptions
    {
        /// <summary>True: the spacing argument is the number of divisions.</summary>
        public bool DivideMode;
        public bool OnlyOne, AddInitialPoint, AddFinalPoint;
        /// <summary>Offset of the first sample along the element.</summary>
        public double StartAt;
        /// <summary>Tolerance at segment ends.</summary>
        public double Precision = 1e-9;
    }

    /// <summary>What the divider window asks <see cref="DividerAssistant.Plan"/> for.</summary>
    public class DividerAssistantRequest
    {
        public double SegmentOrDivisions, LengthenAbsolute, LengthenFactor, StartAt, Offset, AngleAddRad, BlockScale;
        public DividerSpacingMode SpacingMode;
        public DividerObject Object;
        public bool OnlyOne, AddInitial, AddFinal, Rotate;
        public string BlockName = "";
    }

    /// <summary>One point or block placed by <see cref="DividerAssistant.Plan"/>.</summary>
    public class DividerPlacement
    {
        public double X, Y, Angle, Measure, Scale;
        public int SegmentIndex;
        public string BlockName;
    }

    /// <summary>Outcome of <see cref="DividerAssistant.Plan"/>.</summary>
    public class DividerAssistantResult
    {
        public string Message = "";
        public bool Ok;
        public CurveElement ProcessedPath;
        public double Readout;
        public List<CurveElement> Pieces = new List<CurveElement>();
        public List<DividerPlacement> Placements = new List<DividerPlacement>();
    }
}
