namespace ElbeRel.Utils;

// Eixos afetados ao posicionar pela referência.
public enum RefPlacerAxis
{
    All,
    OnlyX,
    OnlyY,
}
