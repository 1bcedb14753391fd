namespace Geometry.ThreeD;

// Why a candidate block was skipped.
public enum Block3DSkipReason
{
    None = 0,               // not skipped
    NoName,                 // BlockTableRecord.Name is empty
    AlreadyThreeD,          // already has 3D faces (idempotent).
    NotPavementBlock,       // H= missing, non-numeric or <= 0.
}
