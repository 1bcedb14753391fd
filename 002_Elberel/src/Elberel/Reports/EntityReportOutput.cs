namespace ElbeRel.Reports;

// Destino do report: SaveFileDialog de três entradas + a escolha "clipboard"
// que o legado virou para tabs (filtro resolve pela extensão;
// "tsv/table (.txt)" -> TabText; "comma separated values (.csv)" -> CsvFile).
// CapDataJson e Excel recebem as extensões de exportação nativa (Folha 2.0
// Fase 3 incr.8, CAPDATA_CONTRACT.md §4): `.capdata`/JSON e `.xlsx` nativos.
public enum EntityReportOutput
{
    TabText,
    CsvFile,
    CapDataJson,
    Excel,
}
