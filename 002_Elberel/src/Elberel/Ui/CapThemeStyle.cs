namespace ElbeRel.Ui;

// Estilo da janela do tema.
public enum CapThemeStyle
{
    Mica,
    Borderless,
    Flat,
}
