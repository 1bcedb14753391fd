namespace ElbeRel.Layers;

// Radio ao apagar camadas do CADCap — checkButonFrozenLayer/checkButonOff/
// checkButonTwo do form antigo (source/gui/FormLayerManager.cs).
public enum LayerDeleteMode
{
    Off,
    Frozen,
    Both,
}
