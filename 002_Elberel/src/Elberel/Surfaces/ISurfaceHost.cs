namespace ElbeRel.Surfaces;

// Host verb for surfaces: set an already-built TIN as the next op's target,
// when that op reads from the drawing.
public interface ISurfaceHost
{
    // SurfaceLoad (the default mechanism -- a drawing run's DEFAULT source). Tries to load the
    // last file into `target` for `surfaceName`. Invoked from a LATE-BOUND
    // default (`Op.TargetLoader`), not at dispatch: a TIN-anchored op points
    // its run's target at an in-memory TIN before invoking, and the run's
    // first Operation must not overwrite that.
    bool TryLoadTin(Surface target, string? surfaceName = null);
}
