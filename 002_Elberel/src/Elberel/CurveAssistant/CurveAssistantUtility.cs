namespace ElbeRel.CurveAssistant
{
    // Op do Curve Assistant. AddRadiusAll/AddChamferAll são forms (Core/Drawing);
    // o resto é função síncrona no dispatcher.
    public enum CurveAssistantUtility
    {
        AddRadiusAll,
        AddChamferAll,
        TangencyAll,
        RemoveArcsNewVtx,
        RemoveArcsChamfer,
        RemoveCoincident,
        Reverse,
    }
}
