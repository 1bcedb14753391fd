namespace ElbeRel.Vertical;

// Placa encontrada pelo PlacaResolver: o arquivo da pasta de placas ou o bloco já no desenho.
public sealed class ResolvedPlaca
{
    public bool Found { get; set; }
    /// <summary>Found in the conventional-signs folder.</summary>
    public bool IsConvencional { get; set; }
    /// <summary>Found as a block already in the drawing (no file).</summary>
    public bool InDrawing { get; set; }
    /// <summary>Block name: the file name without extension, or the drawing block's name.</summary>
    public string Name { get; set; } = "";
    public string FilePath { get; set; } = "";
    /// <summary>Why the sign was not found (empty when found).</summary>
    public string Message { get; set; } = "";
}
