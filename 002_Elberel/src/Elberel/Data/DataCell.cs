namespace ElbeRel.Data;

/// <summary>A DataSource cell value with its number format (e.g. "0.00") and an optional CAD layer tag.</summary>
public sealed class DataCell
{
    public object Data { get; }
    public string Format { get; }
    public string Layer { get; }

    public DataCell(object data, string format, string layer)
    {
        Data = data;
        Format = format;
        Layer = layer;
    }

    public override string ToString() => DataSource.GetDataFormatted(this);
}
