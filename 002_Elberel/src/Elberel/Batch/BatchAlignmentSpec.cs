/*
 * Holds the settings for placing blocks along an alignment. Either X/Y columns or station and
 * offset columns locate each row. FixedBlockName or ColBlock supplies the block name.
 */
using System;
using System.Collections.Generic;

namespace ElbeRel.Batch
{
    /// <summary>Spec for a batch block insert along an alignment.</summary>
    public sealed class BatchAlignmentSpec
    {
        public List<string[]> Rows = new List<string[]>();
        public string FixedBlockName;   // null = use ColBlock
        public int ColBlock = -1;
        public bool CoordsMode;         // true = X/Y coordinates, false = station+offset
        public bool LatLon;             // true = X and Y hold longitude and latitude
        /// <summary>
        /// Every column index starts at -1, meaning no column is chosen.
        /// </summary>
        public int ColX = -1, ColY = -1, ColStation = -1, ColOffset = -1, ColLado = -1;
        public double StationUnit = 1000;   // metres per station unit (km by default)
        /// <summary>
        /// Defaults to 0.
        /// </summary>
        public double InitialStation;
        /// <summary>block attribute tag -> paste column index (0-based, A=0)</summary>
        public Dictionary<string, int> Attributes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);
    }
}
