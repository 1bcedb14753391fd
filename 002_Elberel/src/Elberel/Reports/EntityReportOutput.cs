namespace ElbeRel.Reports;

// Destino do report: SaveFileDialog de três entradas + a escolha "clipboard"
// que o legado virou para tabs (filtro resolve pela extensão;
// "tsv/table (.txt)" -> TabText; "comma separated values (.csv)" -> CsvFile).
// CapDataJson e Excel recebem as extensões de exportação nativa:
// `.capdata`/JSON e `.xlsx` nativos.
public enum EntityReportOutput
{
    TabText,
    CsvFile,
    CapDataJson,
    Excel,
}
