namespace ElbeRel.Licensing;

// Idioma da UI do CADCap — `ElbeRelCulture.CultureString` do legado
// (ElbeRelCulture.cs), usado por `FormCapLicense.SetCulture`. Os valores
// NÃO são strings de CultureInfo (a da Espanha é "es-CO"); só "pt_BR" é enum
// no resource.
public enum CapCulture
{
    English,    // "en-US": o `default` de SetCulture
    Brazil,     // "pt_BR"
    Spanish,    // "es-CO"
}
