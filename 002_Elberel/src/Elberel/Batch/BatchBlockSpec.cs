namespace ElbeRel.Batch;

/// <summary>Parsed Insert Block batch -> list of row data.</summary>
public sealed class BatchBlockSpec
{
    /// <summary>Empty = use the per-row block name.</summary>
    public string? FixedBlockName;
    /// <summary>Parse X/Y as lat-lon decimal.</summary>
    public bool LatLon;
    public List<string[]> Rows = [];

    public int ColBlock = -1, ColX = -1, ColY = -1, ColAngle = -1, ColScale = -1;
    /// <summary>Attribute column name -> grid column index.</summary>
    public Dictionary<string, int> Attributes = new(StringComparer.OrdinalIgnoreCase);
}
