namespace ElbeRel.Cad;

/// <summary>Opaque handle of a batch of curves a host drew with
/// <see cref="ILivePreviewHost.DrawBatch"/>; hand it back to Erase.</summary>
public interface IDrawnBatch
{
}
