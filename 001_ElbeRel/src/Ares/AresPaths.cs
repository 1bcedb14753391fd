/*
 * Defines one string constant naming the ARES payload registry value.
 */
namespace ElbeRel.Ares;

/// <summary>
/// ARES plugin install settings.
/// </summary>
public static class AresPaths
{
    public const string PayloadRegistryValue = "ELBEREL_PATH_ARES";
}
