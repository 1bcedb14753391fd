namespace Geometry.Marking;

// Seleção da âncora da linha de referência da faixa de pedestres
// (MkgFaixaPedestre): DadoVia ou GiveWay, "Entrada"/"Saída"/"Faixa e vilibr".
public enum ZebraAnchor
{
    GiveWayEntry,     // DadoVia = "GiveWayEntry"
    GiveWayEntryMid,  // GiveWay = "Entrada"
    GiveWayExit,      // DadoVia = "GiveWayExit"
    GiveWayExitMid,   // GiveWay = "Saída"
    ZebraEntry,       // DadoVia = "ZebraEntry"
    ZebraExit,        // DadoVia = "ZebraExit"
    Central,          // GiveWay = "Faixa e vilibr"
}
