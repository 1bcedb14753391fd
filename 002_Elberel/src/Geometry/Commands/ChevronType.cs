namespace Geometry.Commands;

// Mirrored chevron type. Chevron.cs.
public enum ChevronType
{
    Merge,     // merge
    Diverge,   // diverge
    OffSide,   // off-side
    NearSide,  // near-side
}
