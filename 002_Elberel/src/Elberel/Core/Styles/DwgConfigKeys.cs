namespace ElbeRel.Core.Styles;

/// <summary>
/// Keys of the drawing's configuration dictionary.
/// </summary>
public static class DwgConfigKeys
{
    public const string DictionaryName  = "elberel";
    public const string Style           = "elberel.dwg.style";
    public const string StyleOwner      = "elberel.dwg.style.owner";
}
