/*
 * Converts the linear series of EixoProperties to and from a long-format DataSource table.
 * ToDataSource writes one Item/Station/Value row per breakpoint. FromDataSource rebuilds the
 * series through Set, row by row. Point series are neither written nor read here.
 */
using System.Collections.Generic;
using System.Globalization;
using ElbeRel.Data;

namespace Geometry.Alignment
{
    // EixoProperties <-> DataSource em formato longo (Item, Station, Value), uma linha por breakpoint linear.
    public partial class EixoProperties
    {
        internal const string COL_ITEM = "Item";
        internal const string COL_STATION = "Station";
        internal const string COL_VALUE = "Value";

        public DataSource ToDataSource()
        {
            var ds = new DataSource();
            foreach (KeyValuePair<string, StationSeries> kv in Series)
                foreach (StationSeries.Breakpoint bp in kv.Value.Breakpoints)
                    ds.AddRow((COL_ITEM, kv.Key), (COL_STATION, bp.Station), (COL_VALUE, bp.Value));
            return ds;
        }

        public static EixoProperties FromDataSource(DataSource ds)
        {
            var ep = new EixoProperties();
            if (ds == null) return ep;
            // Rows are read 1-based, from 1 through RowsCount inclusive.
            for (int r = 1; r <= ds.RowsCount(); r++)
            {
                string item = ds.GetCellData(r, COL_ITEM);
                if (string.IsNullOrEmpty(item)) continue;
                // The station is parsed with the invariant culture and without thousands
                // separators, so "12.5" reads as 12.5 but "12,5" skips the row.
                if (!double.TryParse(ds.GetCellData(r, COL_STATION), NumberStyles.Float, CultureInfo.InvariantCulture, out double st)) continue;
                ep.Set(item, st, ds.GetCellData(r, COL_VALUE));
            }
            return ep;
        }
    }
}
