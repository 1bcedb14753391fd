namespace ElbeRel.LinearSet;

// Item de settlement (block) a inserir: três campos lidos por posição —
// `dc.Block[i]` do legado, sem foreach.
public struct DcBlockPlacement
{
    public string Name;
    public double Offset;
    public DcType Type;
}
