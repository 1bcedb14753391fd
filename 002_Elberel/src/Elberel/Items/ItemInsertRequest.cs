/*
 * Holds the settings for one item insertion, read by ItemInserter and ItemPlacement. When
 * ApenasCarregar is set, the insert stops after loading the block and no other field is read.
 * Otherwise the host is asked for a base point in every Mode except Station.
 */
namespace ElbeRel.Items
{
    public sealed class ItemInsertRequest
    {
        public string ItemName { get; set; } = "";
        public ItemPlacementMode Mode { get; set; } = ItemPlacementMode.RealPoint;
        public double Station { get; set; } = 0.0;
        public double Deslocamento { get; set; } = 0.0;
        public double Afastamento { get; set; } = 0.0;
        public ItemBordo Lado { get; set; } = ItemBordo.Direito;
        public ItemAngleMode AngleMode { get; set; } = ItemAngleMode.ParalelaAoEixo;
        /// <summary>
        /// Given in degrees. It is converted to radians and added to the axis-based rotation;
        /// Decrescente then adds a further π.
        /// </summary>
        public double RotacaoGrausExtra { get; set; } = 0.0;
        public bool Decrescente { get; set; } = false;
        /// <summary>
        /// ItemInserter replaces a zero or negative scale (here or in EscalaY) with 1.0.
        /// </summary>
        public double EscalaX { get; set; } = 1.0;
        public double EscalaY { get; set; } = 1.0;
        public bool Include2D { get; set; } = true;
        public bool Include3D { get; set; } = false;
        public bool ApenasCarregar { get; set; } = false;

        public ItemInsertRequest() { }

        public ItemInsertRequest(string itemName)
        {
            // A null name is stored as empty, so Insert fails with "No item selected." instead of
            // throwing.
            ItemName = itemName ?? "";
        }

        /// <summary>True if the mode requires going back to the workspace to pick an input.</summary>
        public bool NeedsPickedInput => Mode != ItemPlacementMode.Station;
    }
}
