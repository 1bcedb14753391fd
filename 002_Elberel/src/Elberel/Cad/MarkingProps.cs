/*
 * Defines one shared string constant used as a constant-width property key.
 */
namespace ElbeRel.Cad;

public static class MarkingProps
{
    public const string ConstantWidthKey = "Acad.ConstantWidth";
}
