using System;
using System.Collections.Generic;
using ElbeRel.Core.Projects;
using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Vertical
{
    public sealed class VerticalInsertResult
    {
        public bool Success { get; set; }
        public string Message { get; set; } = "";
        /// <summary>Handle of the inserted sign block.</summary>
        public string Handle { get; set; } = "";
        public ResolvedPlaca Resolved { get; set; } = new ResolvedPlaca();

        public static VerticalInsertResult Fail(string m, ResolvedPlaca r = null) =>
            new VerticalInsertResult { Success = false, Message = m, Resolved = r ?? new ResolvedPlaca() };
    }

    /// <summary>
    /// Inserts one vertical sign: resolve the sign, place it beside the eixo, insert the block
    /// through the host with the station ("EST") and a new id ("ElbeRel.Id") as attributes.
    /// </summary>
    public static class VerticalInserter
    {
        public static VerticalInsertResult Insert(Project project, IVerticalHost host, VerticalInsertRequest req)
        {
            if (host == null) return VerticalInsertResult.Fail("No host.");
            if (req == null || string.IsNullOrWhiteSpace(req.Name)) return VerticalInsertResult.Fail("No sign selected.");

            ResolvedPlaca placa = PlacaResolver.Resolve(project, host, req.Name, "dwg");
            if (!placa.Found) return VerticalInsertResult.Fail(placa.Message, placa);

            AlignToEixo(project, req);
            VerticalPlacement pl = VerticalPlacement.Compute(req);
            var attrs = new Dictionary<string, string>
            {
                ["EST"] = req.Station ?? "",
                ["ElbeRel.Id"] = Guid.NewGuid().ToString("N"),
            };
            double scale = req.Escala <= 0 ? 1.0 : req.Escala;
            bool ok = host.InsertSignBlock(placa, pl.InsertionPoint, pl.RotationRadians, scale, attrs, out string handle);
            return new VerticalInsertResult
            {
                Success = ok,
                Message = ok ? "Sign " + placa.Name + " inserted." : "Host failed to insert sign " + placa.Name + ".",
                Handle = handle ?? "",
                Resolved = placa,
            };
        }

        // With an alignment set in the project, the picked point goes onto it and takes its heading.
        private static void AlignToEixo(Project project, VerticalInsertRequest req)
        {
            Curve eixo = project?.LoadEixo();
            if (eixo == null || eixo.CurveElements.Count == 0 || req.EixoPoint == null) return;
            CurveElement ce = eixo.CurveElements[0];
            PointParamsOnCurve mp = req.EixoPoint.Clone().EvaluateOnCurve(ce, 1e-6);
            if (mp == null || !mp.WasFound) return;
            req.EixoPoint = ce.GetPointAtMeasure(mp.ExtensionAlongLine, true) ?? req.EixoPoint;
            req.EixoAngle = ce.TangentAngleAtMeasure(mp.ExtensionAlongLine);
        }
    }
}
