namespace ElbeRel.LinearSet;

// Linha de `<Definition>` do `.set`: Definition.cs legado
// (Faixa=0, Placa=1, Item=2).
public enum DcType
{
    Faixa,
    Placa,
    Item,
}
