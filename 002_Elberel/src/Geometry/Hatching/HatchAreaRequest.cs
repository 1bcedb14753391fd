namespace Geometry.Hatching
{
    /// <summary>
    /// Parâmetros da tracejagem de uma área.
    /// </summary>
    public sealed class HatchAreaRequest
    {
        /// <summary>Passo entre faixas: Spacing mais a largura da faixa quando
        /// Spacing é o intervalo livre.</summary>
        public double EffectiveStep => Spacing + (SpacingIsFreeGap ? StripeWidth : 0.0);

        /// <summary>Cópia para a direção cruzada (ângulo + 90°).</summary>
        internal HatchAreaRequest CloneForCross() => new()
        {
            Spacing = SpacingY > 0 ? SpacingY : Spacing,   // SpacingY se definido, senão Spacing
            SpacingIsFreeGap = SpacingIsFreeGap,
            StripeWidth = StripeWidth,
            BoundaryGap = BoundaryGap,
            Angle = Angle + System.Math.PI / 2.0,
            OriginX = OriginX,
            OriginY = OriginY,
            LimitLength = LimitLength,
        };

        public double Spacing = 1.5;
        /// <summary><c>true</c> = <see cref="Spacing"/> é o intervalo livre entre faixas.</summary>
        public bool SpacingIsFreeGap = true;
        public double StripeWidth = 0.4;
        public double BoundaryGap = 0.0;
        public double Angle = 0.0;
        public double OriginX = 0.0;
        public double OriginY = 0.0;
        public double LimitLength = 0.01;

        public bool CrossHatch = false;
        /// <summary>Espaçamento na direção cruzada; <c>0</c> = <see cref="Spacing"/>.</summary>
        public double SpacingY = 0.0;
        public bool Rectangles = false;
        public bool RectanglesAlternate = false;
        public bool RectanglesTrim = true;
    }
}
