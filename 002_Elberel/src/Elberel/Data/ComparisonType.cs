namespace ElbeRel.Data;

// Operador de comparação — `ComparisonType` legado (`CapDataClass.cs`).
// Usado por `GetSelectionSpace` (a antiga `SelecionarPorStringLogica`).
// Os valores numéricos batem com o legado: a UI casa o operador pelo
// `ComboBoxItem.Content` ("<",">","=", …).
public enum ComparisonType
{
    LessThan = -2,            // <
    LessThanOrEqual = -1,     // <=
    EqualTo = 0,              // =
    GreaterThanOrEqual = 1,   // >=
    GreaterThan = 2,          // >
    NotEqualTo = 3,           // !=
    BetweenInclusive = 4,     // >=..<=
    BetweenExclusive = 5,     // >..<
}
