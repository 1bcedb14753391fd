namespace Geometry.Marking
{
    /// <summary>
    /// Pedido de passagem de peões (marca transversal): listras, filetes de cedência
    /// e tachas opcionais.
    /// </summary>
    public sealed class ZebraCrossRequest
    {
        /// <summary>Variante de alto contraste (fundo preto).</summary>
        public bool BlackContrast;
        /// <summary>Largura das listras (0,4 ou 0,5 m).</summary>
        public double StripeWidth = 0.5;
        /// <summary>Comprimento da passagem (defeito 4).</summary>
        public double CrossingLength = 4.0;
        /// <summary>Vão mínimo inicial (defeito 1,1 m).</summary>
        public double InitialMin = 1.1;
        public bool IncludeZebra = true;
        public bool IncludeGiveWay = true;
        /// <summary>Filetes de cedência com 0,4 m de largura, 1,3 m de distância e 0,2 m do lancil.</summary>
        public double GiveWayWidth = 0.4;
        public double GiveWayDistance = 1.3;
        public double GiveWayFromKerb = 0.2;
        /// <summary>Formato dos filetes de cedência.</summary>
        public bool GiveWayFormat = true;
        /// <summary>Incluir tachas.</summary>
        public bool IncludeStuds = true;
        /// <summary>Distância entre tachas (0,2 m).</summary>
        public double StudGap = 0.2;
        /// <summary>Ancoragem das listras — Central por defeito.</summary>
        public ZebraAnchor Anchor = ZebraAnchor.Central;
    }
}
