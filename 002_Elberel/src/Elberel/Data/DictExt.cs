/*
 * Looks up a key, yielding null instead of throwing when absent.
 */
namespace ElbeRel.Data;

internal static class DictExt
{
    public static object? GetValueOrDefaultObj(this Dictionary<string, object> d, string key)
        => d.TryGetValue(key, out var v) ? v : null;
}
