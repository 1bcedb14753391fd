namespace Geometry.Capsign;

// Categoria de um `SignIssue`. Só `Misspelling`/`UnknownWord`
// constituem *erro* (bloqueiam a compilação — decisão de projeto); o resto é
// advisory. Os núcleos posteriores (acentuação, toponymos, métrica) reusam o enum.
public enum SignIssueKind
{
    // Palavra sem os acentos atribuíveis.
    MissingAccent,

    // Erro ortográfico confirmado (NetSpell.SpellChecker — `Check == false`).
    Misspelling,

    // Token maiúsculo bem formado e não dicionarizado: sugestão de toponymo/sigla
    // (parecer: o dicionário pt_BR não cobre topônimo brasileiro — bloqueio é errado).
    PossibleToponym,

    // Qualquer outra palavra desconhecida do checker.
    UnknownWord,
}
