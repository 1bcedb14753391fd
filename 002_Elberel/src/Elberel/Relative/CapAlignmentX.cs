using System;

namespace ElbeRel.Relative;

// Operações da âncora de 9 posições: oposta (reflexão pelo centro) e texto do JSON.
public static class CapAlignmentX
{
    /// <summary>The anchor reflected through the centre: index i becomes 8 - i
    /// (TopCenter &lt;-&gt; BottomCenter, MiddleLeft &lt;-&gt; MiddleRight, MiddleCenter stays).</summary>
    public static CapAlignment Opposite(CapAlignment a) => (CapAlignment)(8 - (int)a);

    /// <summary>camelCase name, as the other keys of the CAP-relative JSON ("topCenter").</summary>
    public static string ToJson(CapAlignment a)
    {
        string s = a.ToString();
        return char.ToLowerInvariant(s[0]) + s.Substring(1);
    }

    /// <summary>Reads what ToJson writes (any case); a missing or unknown name is MiddleCenter.</summary>
    public static CapAlignment Parse(string s) =>
        Enum.TryParse(s?.Trim(), true, out CapAlignment a) && Enum.IsDefined(typeof(CapAlignment), a) ? a : CapAlignment.MiddleCenter;
}
