namespace ElbeRel.Ui;

// Variante de cor do tema.
public enum CapThemeVariant
{
    Dark,
    Light,
}
