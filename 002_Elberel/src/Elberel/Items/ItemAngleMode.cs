namespace ElbeRel.Items;

// Radio "Paralela ao eixo"/"Ortogonal ao eixo"/"Livre" da fileForm legada.
public enum ItemAngleMode
{
    ParalelaAoEixo,
    OrtogonalAoEixo,
    Livre,
}
