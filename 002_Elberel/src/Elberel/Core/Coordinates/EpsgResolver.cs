namespace ElbeRel.Core.Coordinates;

/// <summary>
/// Resolves a parsed ElbeRel CS to an EPSG code. Native UTM strings (hemisphere + zone) have
/// exact EPSG equivalents per datum. Returns Unresolved (caller falls back) rather than
/// guessing.
/// </summary>
public static class EpsgResolver
{
    public enum ResolveStatus { Resolved, Unresolved }

    public sealed class EpsgResult
    {
        public ResolveStatus Status { get; internal set; }
        public int Epsg { get; internal set; }
        public string? Note { get; internal set; }
        public bool IsResolved => Status == ResolveStatus.Resolved;
        public override string ToString() => IsResolved ? $"Resolved(EPSG:{Epsg})" : "Unresolved -> FALLBACK (" + Note + ")";
    }

    // SIRGAS2000 UTM: 31960+zone (South 17..25), 31954+zone (North 11..22). SAD69 legacy:
    // 29170+zone (South), 29150+zone (North), same zone ranges.
    private static bool SouthZoneOk(int z) => z >= 17 && z <= 25;
    private static bool NorthZoneOk(int z) => z >= 11 && z <= 22;

    private static EpsgResult Ok(int epsg, string note) => new() { Status = ResolveStatus.Resolved, Epsg = epsg, Note = note };
    private static EpsgResult No(string note) => new() { Status = ResolveStatus.Unresolved, Note = note };

    /// <summary>
    /// Map a datum, hemisphere and UTM zone to its EPSG code. Unknown → Unresolved (caller falls back).
    /// </summary>
    /// <param name="datum">ElbeRel datum bucket (SIRGAS2000, SAD69, or unknown).</param>
    /// <param name="hemi">North/South hemisphere flag.</param>
    /// <param name="zone">UTM zone number (1-60).</param>
    /// <returns>Native EPSG code for the UTM zone, or Unresolved if out of range.</returns>
    public static EpsgResult Resolve(ElbeRelCsParser.Datum datum, ElbeRelCsParser.Hemisphere hemi, int zone)
    {
        bool south = hemi == ElbeRelCsParser.Hemisphere.South;
        if (datum == ElbeRelCsParser.Datum.Sirgas2000)
        {
            if (south && SouthZoneOk(zone)) { int e = 31960 + zone; return Ok(e, $"SIRGAS S z{zone}"); }
            if (!south && NorthZoneOk(zone)) { int e = 31954 + zone; return Ok(e, $"SIRGAS N z{zone}"); }
            return No($"SIRGAS zone {zone} {(south ? "S" : "N")} out of EPSG range");
        }
        if (datum == ElbeRelCsParser.Datum.Sad69)
        {
            if (south && SouthZoneOk(zone)) { int e = 29170 + zone; return Ok(e, $"SAD69 S z{zone}"); }
            if (!south && NorthZoneOk(zone)) { int e = 29150 + zone; return Ok(e, $"SAD69 N z{zone}"); }
            return No($"SAD69 zone {zone} {(south ? "S" : "N")} out of EPSG range");
        }
        return No($"datum {datum} not handled");
    }

    /// <summary>
    /// Resolve a ElbeRel <c>coordinateSystem</c> string (e.g. <c>"EPSG:31983"</c>, <c>"UTM-23S"</c>,
    /// <c>"SIRGAS2000.23S.23NO"</c>).
    /// </summary>
    public static EpsgResult ResolveFromCsString(string? csString)
    {
        if (!string.IsNullOrWhiteSpace(csString))
        {
            string t = csString.Trim();
            if (t.StartsWith("EPSG:", StringComparison.OrdinalIgnoreCase))
            {
                if (int.TryParse(t.Substring(5).Trim(), out int code) && code > 0)
                    return Ok(code, $"EPSG:{code}");
                return No("bad EPSG code: " + csString);
            }
        }
        var p = ElbeRelCsParser.Parse(csString);
        if (p.Outcome == ElbeRelCsParser.ParseOutcome.ParsedNative)
            return Resolve(p.Datum, p.Hemisphere, p.Zone);
        if (p.Outcome == ElbeRelCsParser.ParseOutcome.C3dCsCode)
            return ResolveC3dCsCode(p.C3dCsCode!);
        return No($"parser={p}");
    }

    private static EpsgResult ResolveC3dCsCode(string code)
    {
        if (string.IsNullOrWhiteSpace(code)) return No("empty C3D code");
        string lower = code.Trim().ToUpperInvariant();
        var m = System.Text.RegularExpressions.Regex.Match(lower, @"(\d{1,2})\s*([NS])");
        if (!m.Success) m = System.Text.RegularExpressions.Regex.Match(lower, @"(\d{1,2})\s*([NS])?");
        if (!m.Success) return No("C3D code no zone: " + code);
        if (!int.TryParse(m.Groups[1].Value, out int zone)) return No("C3D code bad zone: " + code);
        bool south = !m.Groups[2].Success || m.Groups[2].Value != "N";
        bool isSad = lower.Contains("SAD") || lower.Contains("SA-69") || lower.Contains("SAD69");
        bool isSirgas = lower.Contains("SIR") || lower.Contains("SIRGAS");
        // A code naming neither datum is treated as SIRGAS2000.
        var datum = isSad ? ElbeRelCsParser.Datum.Sad69 : isSirgas ? ElbeRelCsParser.Datum.Sirgas2000 : ElbeRelCsParser.Datum.Sirgas2000;
        var hemi = south ? ElbeRelCsParser.Hemisphere.South : ElbeRelCsParser.Hemisphere.North;
        var r = Resolve(datum, hemi, zone);   // native Resolve also validates zone range
        return r.IsResolved ? Ok(r.Epsg, $"C3D \"{code}\" -> {r.Note}") : No($"C3D \"{code}\" -> {r.Note}");
    }
}
