using System;
using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Items
{
    public static class ItemPlacement
    {
        /// <summary>
        /// Resolves where an item should be placed, starting from a resolved
        /// input point (basePoint) and its station (if any) on the center line.
        /// </summary>
        public static ItemPlacementResult Resolve(CurveElement eixo, ItemInsertRequest req, Point basePoint = null)
        {
            bool hasEixo = eixo != null && eixo.IsValid;
            bool isPointMode = req.Mode == ItemPlacementMode.Station || req.Mode == ItemPlacementMode.StationFromPoint;

            // 1) Station: direct (Station mode) or projected from the input point; NaN if none.
            double station = double.NaN;
            if (req.Mode == ItemPlacementMode.Station)
            {
                station = req.Station;
            }
            else if (basePoint != null && hasEixo)
            {
                var mp = basePoint.Clone().EvaluateOnCurve(eixo, 1e-6);
                station = (mp != null && mp.WasFound) ? mp.ExtensionAlongLine : double.NaN;

                if (req.Mode == ItemPlacementMode.StationFromPoint && !double.IsNaN(station))
                    station += req.Deslocamento;
            }

            // 2) Insertion point: on the axis when the mode is station-based and a
            //    station was found; otherwise the raw base point.
            Point insertionPoint;
            if (isPointMode && hasEixo && !double.IsNaN(station))
                insertionPoint = eixo.GetPointAtMeasure(station, true) ?? basePoint?.Clone() ?? new Point(0, 0);
            else
                insertionPoint = basePoint?.Clone() ?? new Point(0, 0);

            // 3) Tangent to the axis at that station (0 if no station).
            double tangentAngle = (hasEixo && !double.IsNaN(station)) ? eixo.TangentAngleAtMeasure(station) : 0.0;

            // 4) Offset (afastamento perpendicular to the axis), by edge.
            Point finalPoint = insertionPoint.Clone();
            if (req.Afastamento != 0 && hasEixo)
            {
                double side = req.Lado == ItemBordo.Esquerdo ? 1.0 : -1.0;
                finalPoint.TranslateAngle(req.Afastamento, tangentAngle + side * (Math.PI / 2.0));
            }

            // 5) Block rotation (radians) by angle mode + extra rotation in degrees.
            double rotation;
            switch (req.AngleMode)
            {
                case ItemAngleMode.OrtogonalAoEixo: rotation = tangentAngle + Math.PI / 2.0; break;
                case ItemAngleMode.Livre:           rotation = 0.0; break;
                default:                            rotation = tangentAngle; break;  // ParalelaAoEixo
            }
            double rotationRadians = rotation + (req.RotacaoGrausExtra * Math.PI / 180.0) + (req.Decrescente ? Math.PI : 0.0);

            return new ItemPlacementResult
            {
                InsertionPoint = finalPoint,
                RotationRadians = rotationRadians,
                Station = station
            };
        }
    }
}
