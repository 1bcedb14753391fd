namespace ElbeRel.Coloring;

/// <summary>Background target for the "do the inverse" feature.</summary>
public enum ColorBackground { None, White, Black }
