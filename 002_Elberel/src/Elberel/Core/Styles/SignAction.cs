namespace ElbeRel.Core.Styles
{
    // Ação a implantar por PSet que ainda não existe no AutoCAD (ComboBoxes
    // "Implantar"/"Manter"/"Remover" de cada linha do tab de Psets do
    // legado). Só afeta o que é EXECUTADO ao APLICAR o estilo: slot na Diff
    // e evento "apply" vão com a ação crua do objeto.
    public enum SignAction
    {
        Implantar,
        Manter,
        Remover,
    }
}
