namespace ElbeRel.Surfaces;

// Ação pedida ao módulo de superfícies.
public enum SurfaceAction
{
    None,
    BuildFromPoints,
    ReadFromDrawing,
    Section,
    Contours,
    LoadLandXml,
    SaveLandXml,
}
