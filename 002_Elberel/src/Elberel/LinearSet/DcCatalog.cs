using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ElbeRel.LinearSet;

/// <summary>LinearSet (Diretriz) catalog logic: request URLs and parsing of the server folder
/// listing, the local catalog, and the favorites list.</summary>
public static class DcCatalog
{
    /// <summary>Catalog API base URL: setting "dc.apiUrl" (a stand-in on 127.0.0.1 for runs).</summary>
    public static string ApiUrl => ElbeRel.Core.UserPreferences.Read("dc.apiUrl", "https://catalogapi.example/");
    public const string Favorites = "*FAVORITES*";
    public const string PrefFavorites = "dc.favorites";

    public static string BuildUrl(string folder = "", string file = "")
    {
        var url = ApiUrl + "dc?";
        var args = new List<string>();
        if (!string.IsNullOrEmpty(folder)) args.Add("folder=" + Uri.EscapeDataString(folder));
        if (!string.IsNullOrEmpty(file)) args.Add("file=" + Uri.EscapeDataString(file));
        return url + string.Join("&", args);
    }

    /// <summary>The API answers the <c>dc?</c> folder listing as an array of folder names. Some
    /// backends hand back an object whose property names are the folders; accept both.</summary>
    public static List<string> ParseListing(string json)
    {
        var names = new List<string>();
        if (string.IsNullOrWhiteSpace(json)) return names;
        try
        {
            var token = Newtonsoft.Json.Linq.JToken.Parse(json);
            if (token is Newtonsoft.Json.Linq.JArray arr)
            {
                foreach (var item in arr)
                {
                    if (item is Newtonsoft.Json.Linq.JValue v && v.Value != null) names.Add(v.Value.ToString());
                    else if (item is Newtonsoft.Json.Linq.JObject o)
                        foreach (var prop in o.Properties()) { names.Add(prop.Name); break; }
                }
            }
            else if (token is Newtonsoft.Json.Linq.JObject obj)
            {
                foreach (var prop in obj.Properties()) names.Add(prop.Name);
            }
        }
        catch (Newtonsoft.Json.JsonException) { /* treated as empty listing */ }
        return names;
    }

    public static List<string> ListLocalFolders(string pastaDc)
    {
        var names = new List<string>();
        try
        {
            if (string.IsNullOrEmpty(pastaDc) || !Directory.Exists(pastaDc)) return names;
            names.Add("..");
            foreach (var dir in Directory.GetDirectories(pastaDc)) names.Add(Path.GetFileName(dir));
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            // An unreadable directory is just an empty/partial list, never an error worth
            // reporting for a single catalog panel.
        }
        return names;
    }

    public static List<string> ListLocalFiles(string pastaDc, string folder)
    {
        var names = new List<string>();
        try
        {
            if (folder == "..") folder = "";
            var dir = string.IsNullOrEmpty(folder) ? pastaDc : Path.Combine(pastaDc ?? "", folder);
            if (string.IsNullOrEmpty(dir) || !Directory.Exists(dir)) return names;
            foreach (var file in Directory.GetFiles(dir, "*.txt")) names.Add(Path.GetFileNameWithoutExtension(file));
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            // As above: a single unreadable directory never fails the whole listing.
        }
        return names;
    }

    public static string LoadLocal(string pastaDc, string folder, string name)
    {
        try
        {
            if (folder == "..") folder = "";
            var dir = string.IsNullOrEmpty(folder) ? pastaDc : Path.Combine(pastaDc ?? "", folder);
            var p = Path.Combine(dir ?? "", name + ".txt");
            return File.Exists(p) ? File.ReadAllText(p) : "";
        }
        catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
        {
            return "";
        }
    }

    // -- Favorites: stored as "Pasta\Arquivo" or "\Pasta\Arquivo" (leading "\" = local entry),
    // separated by ";" in the single user-wide favorites preference.

    public static List<string> ListFavorites() =>
        (ElbeRel.Core.UserPreferences.Read(PrefFavorites, "") ?? "")
        .Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries)
        .Select(s => s.Trim()).Where(s => s.Length > 0).Distinct().ToList();

    public static void AddFavorite(string entry)
    {
        if (string.IsNullOrWhiteSpace(entry)) return;
        var all = ListFavorites();
        if (all.Contains(entry)) return;
        all.Add(entry);
        WriteFavorites(all);
    }

    public static void RemoveFavorite(string entry)
    {
        var all = ListFavorites();
        if (!all.Remove(entry)) return;
        WriteFavorites(all);
    }

    private static void WriteFavorites(IEnumerable<string> entries) =>
        ElbeRel.Core.UserPreferences.Write(PrefFavorites, string.Join(";", entries));

    /// <summary>Splits a stored favorite entry back into (folder, name); entries with a leading
    /// "\" get <paramref name="isLocal"/> = true.</summary>
    public static bool TryParseFavorite(string entry, out bool isLocal, out string folder, out string name)
    {
        isLocal = false;
        folder = "";
        name = "";
        if (string.IsNullOrWhiteSpace(entry)) return false;
        var e = entry;
        if (e.StartsWith(@"\")) { isLocal = true; e = e.Substring(1); }
        var sep = e.IndexOf('\\');
        if (sep < 0) return false;
        folder = e.Substring(0, sep);
        name = e.Substring(sep + 1);
        return name.Length > 0;
    }
}
