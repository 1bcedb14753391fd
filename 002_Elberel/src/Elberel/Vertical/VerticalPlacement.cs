using System;
using Point = Geometry.Point;

namespace ElbeRel.Vertical
{
    /// <summary>Where the sign goes: the eixo point moved by the offset to the chosen side, rotated to the eixo.</summary>
    public sealed class VerticalPlacement
    {
        public Point InsertionPoint { get; set; }
        public double RotationRadians { get; set; }

        public static VerticalPlacement Compute(VerticalInsertRequest req)
        {
            // Right side is to the right of the heading (-90°), left side +90°.
            double side = req.Lado == BordoLado.Esquerdo ? Math.PI / 2 : -Math.PI / 2;
            Point p = (req.EixoPoint ?? new Point(0, 0)).Clone();
            if (req.Afastamento != 0) p.TranslateAngle(req.Afastamento, req.EixoAngle + side, false, false);
            double rot = req.EixoAngle + (req.Locacao == PlacaLocacao.PerpendicularAoEixo ? Math.PI / 2 : 0);
            return new VerticalPlacement { InsertionPoint = p, RotationRadians = rot };
        }
    }
}
