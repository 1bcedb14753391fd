using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ElbeRel.Core;

public static class UserPreferences
{
    private const string FileName = "elberel.config";
    private const string Tag = "General";
    private static readonly object _lock = new();

    /// <summary>When set, all reads/writes use this absolute path instead
    /// of the deploy-directory location.</summary>
    public static string OverridePath;

    private static string FilePath()
    {
        if (!string.IsNullOrEmpty(OverridePath)) return OverridePath;
        string dir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        return Path.Combine(dir ?? "", FileName);
    }

    /// <summary>Absolute path to the config file (for diagnostics).</summary>
    public static string ConfigPath => FilePath();

    /// <summary>Reads every item. Items may be at the root level or nested
    /// under the General tag. Root level takes priority on name collisions.</summary>
    public static Dictionary<string, string> ReadAll()
    {
        var result = new Dictionary<string, string>();
        try
        {
            var path = FilePath();
            if (!File.Exists(path)) return result;
            var root = JObject.Parse(File.ReadAllText(path));
            // Nested under General.
            if (root[Tag] is JObject inner)
                foreach (var prop in inner.Properties())
                    result[prop.Name] = prop.Value?.ToString() ?? "";
            // Root-level (overrides nested).
            foreach (var prop in root.Properties())
            {
                if (prop.Name == Tag && prop.Value is JObject) continue;
                result[prop.Name] = prop.Value?.ToString() ?? "";
            }
        }
        catch { }
        return result;
    }

    /// <summary>Reads a single item; falls back to General, then fallback.</summary>
    public static string Read(string item, string fallback = "")
    {
        try
        {
            var path = FilePath();
            if (!File.Exists(path)) return fallback;
            var root = JObject.Parse(File.ReadAllText(path));
            string v = root[item]?.ToString();
            if (string.IsNullOrEmpty(v))
                v = (root[Tag] as JObject)?[item]?.ToString();
            return string.IsNullOrEmpty(v) ? fallback : v;
        }
        catch { return fallback; }
    }

    /// <summary>Writes one item at the root level, leaving every other item
    /// untouched.</summary>
    public static bool Write(string item, string value)
    {
        lock (_lock)
        {
            try
            {
                var path = FilePath();
                JObject root;
                try
                {
                    root = File.Exists(path)
                        ? JObject.Parse(File.ReadAllText(path))
                        : new JObject();
                }
                catch { root = new JObject(); }

                root[item] = value;
                File.WriteAllText(path, root.ToString(Formatting.Indented));
                return true;
            }
            catch { return false; }
        }
    }
}
