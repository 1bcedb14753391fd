using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Items
{
    public sealed class ItemInsertResult
    {
        public bool Success { get; set; }
        public string Message { get; set; } = "";
        /// <summary>Handle of the inserted block (if inserted). Empty if only loaded.</summary>
        public string Handle { get; set; } = "";
        public ItemPlacementResult Placement { get; set; }

        public static ItemInsertResult Fail(string m) => new ItemInsertResult { Success = false, Message = m };
    }

    /// <summary>
    /// Orchestrates item insertion: resolve placement, then insert the block.
    /// All host interaction goes through IItemInsertHost.
    /// </summary>
    public static class ItemInserter
    {
        /// <summary>
        /// Full flow: get axis → resolve input point if the mode requires picking →
        /// resolve placement → insert (or just load).
        /// </summary>
        public static ItemInsertResult Insert(IItemInsertHost host, ItemInsertRequest req)
        {
            if (host == null) return ItemInsertResult.Fail("No host.");
            if (req == null || string.IsNullOrEmpty(req.ItemName)) return ItemInsertResult.Fail("No item selected.");

            // Load only: no insertion and no picking of any kind.
            if (req.ApenasCarregar)
                return new ItemInsertResult { Success = host.LoadBlock(req.ItemName), Message = "Load only." };

            var eixo = host.GetEixo();

            Point basePoint = null;
            if (req.NeedsPickedInput)
            {
                basePoint = host.PickBasePoint(req.Mode);
                if (basePoint == null) return ItemInsertResult.Fail("No input point.");
            }

            var placement = ItemPlacement.Resolve(eixo, req, basePoint);

            double sx = req.EscalaX <= 0 ? 1.0 : req.EscalaX;
            double sy = req.EscalaY <= 0 ? 1.0 : req.EscalaY;

            bool ok = host.InsertItem(req.ItemName, placement.InsertionPoint,
                placement.RotationRadians, sx, sy, req.Include3D, out string handle);

            return new ItemInsertResult
            {
                Success = ok,
                Message = ok ? "Inserted." : "Host failed to insert.",
                Handle = handle ?? "",
                Placement = placement
            };
        }
    }
}
