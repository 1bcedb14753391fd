namespace ElbeRel.Surfaces;

// Draw mode (RadioCubeMesh). Mesh converts to TriMesh3D with
// NURBS-fitted borders; Faces draws polylines + hatch directly.
public enum TinDrawMode
{
    Faces,
    Mesh,
    Faces3D = Faces,
    PolyFaceMesh = Mesh,
}
