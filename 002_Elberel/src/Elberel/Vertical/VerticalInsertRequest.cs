using System;
using Point = Geometry.Point;

namespace ElbeRel.Vertical
{
    /// <summary>One sign to insert: its name, the point and heading on the eixo, side, offset, placement, scale and station.</summary>
    public sealed class VerticalInsertRequest
    {
        public string Name { get; set; } = "";
        public Point EixoPoint { get; set; } = new Point(0, 0);
        /// <summary>Heading of the eixo at <see cref="EixoPoint"/>, radians.</summary>
        public double EixoAngle { get; set; }
        public double Afastamento { get; set; }
        public BordoLado Lado { get; set; } = BordoLado.Direito;
        public PlacaLocacao Locacao { get; set; } = PlacaLocacao.ParalelaAoEixoLinhaSuporteDireta;
        public double Escala { get; set; } = 1.0;
        public string Station { get; set; } = "";

        public VerticalInsertRequest(string name)
        {
            Name = name ?? "";
        }

        public static string LocacaoToString(PlacaLocacao l) => l.ToString();

        public static PlacaLocacao LocacaoFromString(string s) =>
            Enum.TryParse(s ?? "", true, out PlacaLocacao l) ? l : PlacaLocacao.Undef;
    }
}
