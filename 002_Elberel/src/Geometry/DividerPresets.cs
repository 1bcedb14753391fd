/*
 * Holds a fixed list of named divider settings and copies a chosen one onto a
 * DividerAssistantRequest. Find picks a preset by name, ignoring case, and ApplyTo overwrites the
 * request's spacing, start, offset, block and flag fields with its values.
 */
using System;
using System.Collections.Generic;

namespace Geometry
{
    /// <summary>Built-in divider presets.</summary>
    public sealed class DividerPreset
    {
        public string Name = "";
        public double Segment, StartAt, Offset;
        public string BlockName = "", Layer = "";
        public double AngleAddDeg;
        public double BlockScale = 1.0;
        public bool OnlyOne, DivideMode, Rotate, AddInitial, AddFinal;

        /// <summary>
        /// Overwrites the listed fields and leaves the rest of the request, such as its lengthen
        /// settings, as they were; a null request is ignored.
        /// </summary>
        public void ApplyTo(DividerAssistantRequest req)
        {
            if (req == null) return;
            req.SegmentOrDivisions = Segment;
            req.StartAt = StartAt;
            req.Offset = Offset;
            req.BlockName = BlockName ?? "";
            // Degrees to radians: 270 becomes 3π/2, about 4.712.
            req.AngleAddRad = AngleAddDeg * Math.PI / 180.0;
            req.BlockScale = BlockScale;
            req.OnlyOne = OnlyOne;
            req.SpacingMode = DivideMode ? DividerSpacingMode.Divide : DividerSpacingMode.Measure;
            req.Rotate = Rotate;
            req.AddInitial = AddInitial;
            req.AddFinal = AddFinal;
            // Always set to Block, whatever the request held before.
            req.Object = DividerObject.Block;
        }
    }

    public static class DividerPresets
    {
        /// <summary>
        /// Fields that are not given keep their initial values, so every entry has BlockScale 1.
        /// Every entry except the last uses measure-mode spacing; the last divides the path into 15
        /// parts.
        /// </summary>
        public static readonly IReadOnlyList<DividerPreset> BuiltIns = new[]
        {
            new DividerPreset { Name = "DISTANCE MARKER", Segment = 10, StartAt = 0, Offset = 0, BlockName = "DISTANCE_MARKER", AngleAddDeg = 270, Rotate = true },
            new DividerPreset { Name = "NORTE 1 FOLHA", Segment = 350, StartAt = 330, Offset = 100, BlockName = "NORTE", Rotate = false },
            new DividerPreset { Name = "NORTE 2 FOLHAS", Segment = 350, StartAt = 330, Offset = 25, BlockName = "NORTE", Rotate = false },
            new DividerPreset { Name = "COTAS VIA", Segment = 350, StartAt = 175, Offset = 0, BlockName = "COTAS_VIA", Rotate = true },
            new DividerPreset { Name = "SENTIDOS P.SIMPLES", Segment = 350, StartAt = 175, Offset = 0, BlockName = "SENTIDOS", Rotate = true },
            new DividerPreset { Name = "SENTIDOS P.DUPLA", Segment = 350, StartAt = 175, Offset = 0, BlockName = "SENTIDOS P DUPLA", Rotate = true },
            new DividerPreset { Name = "TACHÃO EM CÍRCULO", Segment = 15, StartAt = 0, Offset = 0.4, BlockName = "TACHAO", DivideMode = true, Rotate = true },
        };

        /// <summary>
        /// Returns the first name match, ignoring case, or null when the name is null or empty or
        /// nothing matches.
        /// </summary>
        public static DividerPreset Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            foreach (var p in BuiltIns)
                if (string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)) return p;
            return null;
        }
    }
}
