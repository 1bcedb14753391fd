namespace ElbeRel.Surfaces;

// Operação executada sobre o TIN.
public enum SurfaceOperation
{
    BuildTin,
    Section,
    Contours,
}
