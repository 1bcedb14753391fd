/*
 * String keys for report columns and a few uppercase field values. Column keys are lowercase
 * dotted paths grouped by prefix: "pos." for position, "def." for definition and "eixo." for the
 * axis. Because these are const strings, C# copies each value into every assembly that references
 * it at compile time. Changing a value therefore needs those assemblies rebuilt, or keys stored in
 * existing reports will stop matching.
 */
namespace ElbeRel.Reports;

// Chaves das colunas do relatório (posição, definição, metadados e ações).
public static class ReportTags
{
    public const string PosKm = "pos.km";
    public const string PosEstaca = "pos.estaca";
    public const string PosLat = "pos.lat";
    public const string PosLon = "pos.lon";
    public const string PosX = "pos.x";
    public const string PosY = "pos.y";
    public const string PosSegmento = "pos.segmento";
    /// <summary>
    /// Items that span a range carry start and end forms of the single-point keys, made by
    /// appending ".inicial" or ".final". For example, "pos.km" becomes "pos.km.inicial" and
    /// "pos.km.final", and the same holds for estaca, lat, lon, x and y.
    /// </summary>
    public const string PosKmInicial = "pos.km.inicial";
    public const string PosKmFinal = "pos.km.final";
    public const string PosEstacaInicial = "pos.estaca.inicial";
    public const string PosEstacaFinal = "pos.estaca.final";
    public const string PosLatInicial = "pos.lat.inicial";
    public const string PosLatFinal = "pos.lat.final";
    public const string PosLonInicial = "pos.lon.inicial";
    public const string PosLonFinal = "pos.lon.final";
    public const string PosXInicial = "pos.x.inicial";
    public const string PosXFinal = "pos.x.final";
    public const string PosYInicial = "pos.y.inicial";
    public const string PosYFinal = "pos.y.final";
    public const string EixoNome = "eixo.nome";
    public const string DefItem = "def.item";
    public const string DefTipo = "def.tipo";
    public const string DefTramo = "def.tramo";
    public const string DefFuncao = "def.funcao";
    public const string DefModelo = "def.modelo";
    public const string DefLado = "def.lado";
    public const string DefLadoEixo = "def.lado_eixo";
    public const string DefCurvaOuReta = "def.curva_ou_reta";
    public const string DefRaio = "def.raio";
    public const string DefComprimento = "def.comprimento";
    public const string DefLaminas = "def.laminas";
    public const string DefBalizadores = "def.balizadores";
    public const string DefAcao = "def.acao";
    public const string DefLayer = "def.layer";
    /// <summary>
    /// This key and the terminal keys below nest one more dotted level under "def.", while their
    /// single-level parents "def.segmento" and "def.terminal" differ.
    /// </summary>
    public const string DefSegmentoNome = "def.segmento.nome";
    public const string DefTerminal = "def.terminal";
    public const string DefTerminalInicial = "def.terminal.inicial";
    public const string DefTerminalFinal = "def.terminal.final";
    /// <summary>
    /// These two metadata keys break the prefix pattern: one uses "sys." and the other has no
    /// prefix at all.
    /// </summary>
    public const string MetaArquivo = "sys.filename";
    public const string MetaMetodologia = "metodologia";
    /// <summary>
    /// Uppercase constants from here on use a different form from the dotted keys above. Three of
    /// the action words match the SignAction members in upper case, and SUBSTITUIR has no
    /// SignAction counterpart.
    /// </summary>
    public const string ItemDefensa = "DEFENSA";
    public const string ItemBarreira = "BARREIRA";
    public const string AcaoImplantar = "IMPLANTAR";
    public const string AcaoManter = "MANTER";
    public const string AcaoRemover = "REMOVER";
    public const string AcaoSubstituir = "SUBSTITUIR";
    public const string Quantidade = "qtd";
}
