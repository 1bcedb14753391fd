using System;
namespace ElbeRel.Core.Coordinates;

/// <summary>
/// Parses coordinate-system tokens: the native "UTM-&lt;zone&gt;[S|N][-datum]"
/// form and the "internal:" prefixed values; anything else is unrecognized.
/// </summary>
public static class ElbeRelCsParser
{
    /// <summary>Prefix of the internal coordinate-system values.</summary>
    public const string C3dPrefix = "internal:";

    public sealed class CsParseResult
    {
        public ParseOutcome Outcome { get; internal set; }
        /// <summary>Populated when Outcome == ParsedNative.</summary>
        public int Zone { get; internal set; }
        public Hemisphere Hemisphere { get; internal set; }
        public Datum Datum { get; internal set; }
        /// <summary>The raw token, populated for every outcome.</summary>
        public string Raw { get; internal set; }
        /// <summary>Populated when Outcome == C3dCsCode (the functional C3D code).</summary>
        public string? C3dCsCode { get; internal set; }

        /// <summary>True only when the token parsed to the native UTM form.</summary>
        public bool CanMapToEpsg => Outcome == ParseOutcome.ParsedNative;

        public override string ToString() => Outcome switch
        {
            ParseOutcome.ParsedNative => $"Native(zone={Zone}, hemi={Hemisphere}, datum={Datum})",
            ParseOutcome.C3dCsCode    => $"C3dCsCode(\"{C3dCsCode}\") -> FALLBACK",
            ParseOutcome.C3dActiveNoName => "C3dActiveNoName -> FALLBACK",
            _                         => $"Unrecognized(\"{Raw}\") -> FALLBACK",
        };
    }

    public enum ParseOutcome
    {
        ParsedNative,   // "UTM-#[S|N][-SIRGAS|-SAD69]"
        C3dCsCode,      // "internal:<code>"
        C3dActiveNoName,// "internal:active" -> FALLBACK
        Unrecognized,
    }

    public enum Datum { Sirgas2000, Sad69 }
    public enum Hemisphere { South, North }

    /// <summary>
    /// Parses a coordinate-system string. Only the "UTM-" family parses natively;
    /// "internal:" values are reported as C3D codes, anything else as unrecognized.
    /// </summary>
    public static CsParseResult Parse(string? csString)
    {
        var result = new CsParseResult { Raw = csString };

        if (string.IsNullOrWhiteSpace(csString))
        {
            result.Outcome = ParseOutcome.Unrecognized;
            return result;
        }

        string s = csString.Trim();

        // ---- "internal:" prefixed values ----
        if (s.StartsWith(C3dPrefix, StringComparison.OrdinalIgnoreCase))
        {
            string after = s.Substring(C3dPrefix.Length).Trim();
            if (after.Equals("active", StringComparison.OrdinalIgnoreCase) || after.Length == 0)
            {
                result.Outcome = ParseOutcome.C3dActiveNoName;
                return result;
            }
            result.Outcome = ParseOutcome.C3dCsCode;
            result.C3dCsCode = after;
            return result;
        }

        // ---- NATIVE FORM: "UTM-<zone>[S|N][-SIRGAS|-SAD69]" ----
        if (TryParseNativeUtm(s, result))
            return result;

        // ---- anything else: unrecognized ----
        result.Outcome = ParseOutcome.Unrecognized;
        return result;
    }

    private static bool TryParseNativeUtm(string s, CsParseResult r)
    {
        if (!s.StartsWith("UTM-", StringComparison.OrdinalIgnoreCase)) return false;

        string rest = s.Substring("UTM-".Length).Trim();
        if (rest.Length == 0) return false;

        // split off an optional "-DATUM" suffix
        Datum datum = Datum.Sirgas2000;          // no suffix = SIRGAS 2000
        int dash = rest.IndexOf('-');
        string zonePart = rest;
        if (dash >= 0)
        {
            zonePart = rest.Substring(0, dash).Trim();
            string datumTok = rest.Substring(dash + 1).Trim();
            if (datumTok.Equals("SAD69", StringComparison.OrdinalIgnoreCase)
                || datumTok.Equals("SAD-69", StringComparison.OrdinalIgnoreCase))
                datum = Datum.Sad69;
            else if (datumTok.Equals("SIRGAS", StringComparison.OrdinalIgnoreCase)
                || datumTok.Equals("SIRGAS2000", StringComparison.OrdinalIgnoreCase))
                datum = Datum.Sirgas2000;
            else
                return false;                    // unknown datum suffix -> unrecognized
        }

        if (zonePart.Length == 0) return false;

        // trailing S / N = south / north; default = South
        Hemisphere hemi = Hemisphere.South;
        char last = zonePart[zonePart.Length - 1];
        if (last == 'S' || last == 's') { hemi = Hemisphere.South; zonePart = zonePart.Substring(0, zonePart.Length - 1); }
        else if (last == 'N' || last == 'n') { hemi = Hemisphere.North; zonePart = zonePart.Substring(0, zonePart.Length - 1); }

        if (!int.TryParse(zonePart, out int zone)) return false;
        if (zone < 1 || zone > 60) return false;   // UTM zones are 1..60; anything else is out of range

        r.Outcome = ParseOutcome.ParsedNative;
        r.Zone = zone;
        r.Hemisphere = hemi;
        r.Datum = datum;
        return true;
    }

}
