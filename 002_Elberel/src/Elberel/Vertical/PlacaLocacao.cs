namespace ElbeRel.Vertical;

// Locação da placa (Sign.cs legado).
public enum PlacaLocacao
{
    Undef,
    ParalelaAoEixoLinhaSuporteQuebrada,
    ParalelaAoEixoLinhaSuporteDireta,
    PerpendicularAoEixo,
}
