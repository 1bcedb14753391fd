namespace ElbeRel.Items;

// Os SffComboBox legados (cmbEstacaInsercao/cmbEstacaAngulo/cmbPontoAngulo)
// ofereciam precisamente estas combinações de referência.
public enum ItemPlacementMode
{
    Station,
    StationFromPoint,
    TypedPoint,
    RealPoint,
    Midpoint,
    Endpoint,
}
