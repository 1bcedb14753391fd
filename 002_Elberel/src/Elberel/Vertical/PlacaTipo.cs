namespace ElbeRel.Vertical;

// Tipo da placa (PlacaTipo.cs legado).
public enum PlacaTipo
{
    Undef,
    Regulamentacao,
    Advertencia,
    Informativa,
    Servicos,
    Indicativa,
    Turistica,
    Educativa,
}
