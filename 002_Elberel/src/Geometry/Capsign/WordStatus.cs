namespace Geometry.Capsign;

// Resultado da classificação de uma palavra pelo `WordChecker` (antes de
// compor com o `toponyms.txt`). Espelha `NetSpell.SpellChecker.SpellRuleError`.
public enum WordStatus
{
    // Sem erro: ou está no dicionário, ou só difere em caixa de uma entrada válida.
    Known,

    // Só difere na acentuação de uma entrada do dicionário (sugestão para acentuar).
    MissingAccent,

    // Não é uma palavra conhecida.
    Unknown,
}
