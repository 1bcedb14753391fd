using ElbeRel.Core.Diagnostics;
using ElbeRel.Ui;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle : Form
    {
        private static string _lastSaveFolder;
        private readonly IStyleApplier _styleApplier;
        private CapStyle _style;
        private readonly OnlineStyleService _onlineService = new OnlineStyleService();
        private readonly CapStyleService _service = new CapStyleService();
        private string _currentFilePath;
        private bool _isDirty;
        private bool _loadedToDwg = false;
        private string CloudScope => _rbCloudUser?.Checked == true ? "user" : "elberel";
        private System.Windows.Forms.RadioButton _rbCloudElberel;
        private System.Windows.Forms.RadioButton _rbCloudUser;
        private bool _populating = false;
        private List<string> _onlineFull = new List<string>();
        private string _loadedFromOnlineName = null;
        private List<LayerEntry> _allLayers = new List<LayerEntry>();
        private List<LayerDomain> _l_domains = new List<LayerDomain>();
        private string _layerPrefix = "ELBEREL_";
        private bool _l_populating = false;
        private List<LayerDomain> _lD_domains = new List<LayerDomain>();
        private bool _lD_populating = false;
        private readonly ReportPreviewService _previewService = new ReportPreviewService();
        private List<ColumnDefinition> _availableFull = new List<ColumnDefinition>();
        private bool _vE_populatingAcao = false;
        private static readonly string[] PlacaEstilos = new string[]
        {
            "ParalelaAoEixo_LinhaSuporteQuebrada",
            "ParalelaAoEixo_LinhaSuporteDireta",
            "PerpendicularAoEixo"
        };

        private static readonly List<PlacaAttribute> MasterCatalogue = new List<PlacaAttribute>
        {
            new PlacaAttribute("NBRNUMBER",    "Número da folha conforme NBR, formato 2025-CALDADEX-ZENTALIX-LANNOMEX-00.00-00.000-RI-00 DGN.", "Number NBR Code",   "sheetNbrNumber",   "PL",  "SF"),
            new PlacaAttribute("SHEETNUMBER",  "Sheet number. Número da folha na planta BASE_PLANTA_GERAL_000.000_00.dwg (arquivo mestre).", "Sheet Number",      "sheetNumber",      "PR",  "PL"),
            new PlacaAttribute("SHEETGROUP",   "Número do caderno, ou o número de série. Denominação padrão dada ao caderno ou grupo de arquivos (2025-ZENLAVEX-ZENTALIX-LANNOMEX-CALDADEX) no mestre sheets.csv", "Sheet Group",       "sheetGroup",       "PL",  "SF"),
            new PlacaAttribute("SHEETSPLIT",   "Tipo do caderno. Designação da subdivisão de documento emitida pela equipe empreendedora (CD)", "Sheet Split",         "sheetSplit",       "PL",  "SF"),
            new PlacaAttribute("FILENUMBER",   "Identificador do arquivo. Número sequencial de identificação do Biic (00.00-00.000)", "File Number",        "fileNumber",       "PL", null),
            new PlacaAttribute("DOCFORMAT",    "Tipologia do arquivo. Tipo do conteúdo (OBRILIA-Prefeitura) do Biic (RI)", "Doc Format",          "fileFormat",       "SF",  "SF"),
            new PlacaAttribute("FILERESTRICT", null,                                                                     "File Restrict",     "fileRestrict",     "PL",  "SF"),
            new PlacaAttribute("FILEREV",      null,                                                                     "File Revision",     "fileRevision",     "PL", null),
            new PlacaAttribute("FILEDESC",     "Título do arquivo. Descrição do documento (CALDADEX-AR-Layout)", "File Description",  "fileDescription",  "PL",  "PL"),
            new PlacaAttribute("CLIENTLOGO",   null,                                                                     "Client Logo",       "fileClientLogo",    null, null),
            new PlacaAttribute("CLIENTNAME",   null,                                                                     "Client Name",       "fileClientName",    null, null),
            new PlacaAttribute("PROJNAME",     "Nome do Projeto",                                                        "Project Name",      "fileProjectName",   null, null),
            new PlacaAttribute("PROJNUMBER",   null,                                                                     "Project Number",    "fileProjectNumber", null, null),
            new PlacaAttribute("COMPNAME",     "Razão Social do Prestador",                                              "Company Name",      "fileCompanyName",   null, null),
            new PlacaAttribute("REV_NB",       null,                                                                     "Rev Nb",            "fileRevNb",         null, null),
            new PlacaAttribute("REV_DATE",     "Data da revisão/emissão conforme o Mestre_Revisao",                      "Rev Date",          "fileRevDate",       "SF",  null),
            new PlacaAttribute("REV_MAIN",     "Informar o que foi revisado ou emitido conforme o Mestre_Revisao",       "Rev Main",          "fileRevMain",       null, null),
            new PlacaAttribute("REV_BY",       "Sigla da pessoa ou empresa responsável pela revisão/emissão mestre_revisao.csv", "Rev By",            "fileRevBy",         null, null),
            new PlacaAttribute("REV_CHK",      "Checado por; Responsável pela checagem mestre_revisao.csv",              "Checked by",        "fileRevChk",        null, null),
            new PlacaAttribute("REV_APR",      "Aprovado por; Responsável pela aprovação mestre_revisao.csv",            "Approved by",       "fileRevApr",        null, null),
            new PlacaAttribute("FILESOURCE",   "Elaborado por; Responsável pela elaboração inicial mestre_revisao.csv",  "Elaborated By",     "fileElaborateBy",   "PL", null),
            new PlacaAttribute("FILEPATH",     null,                                                                     "Full File Path",    "filePath",          null, null),
            new PlacaAttribute("FILENAME",     null,                                                                     "File Name",         "fileName",          null, null),
            new PlacaAttribute("FILEEXT",      null,                                                                     "File Extension",    "fileExtension",     null, null),
            new PlacaAttribute("PROJDESC",     null,                                                                     "Project Description","projectDescription", null, null),
            new PlacaAttribute("UNITS",        null,                                                                     "Units",             null,                null, null),
            new PlacaAttribute("SCALEDEFAULT", null,                                                                     "Default Scale",     null,                null, null),
            new PlacaAttribute("USUALSCALES",  null,                                                                     "Usual Scales",      null,                null, null),
            new PlacaAttribute("PAPERSPACE",   null,                                                                     "Paperspace",        null,                null, null),
        };
        private List<PlacaAttribute> _pA_available = new List<PlacaAttribute>();
        private static readonly Color CustomAttributeColor = Color.FromArgb(0x66BB6A);

        private static readonly System.Text.RegularExpressions.Regex InvalidLayerChars =
            new System.Text.RegularExpressions.Regex(@"[<>/\\"":;?*|,=`""]");
        private static readonly Color ColorDomainDerived = Color.FromArgb(0xE8F5E9);
        private static readonly Color ColorDomainOverride = Color.FromArgb(0xE0F0FF);
        private static readonly Color ColorNormal = Color.White;

        private static readonly List<LayerEntry> LayerCatalogue = new List<LayerEntry>
        {
            new LayerEntry("LINHA_REMOCAO","continuous",7,9,"65536","Remoções","ElbeRel.Core.Styles",null),
            new LayerEntry("LINHA_ORIENTADORA","dashdot2",1,25,"Continuous","Baselines","ElbeRel.Core.Styles","contrast_magenta_10"),
            new LayerEntry("FUNDO_MOLDURA","DASHED2",7,16,"Continuous","Title box frames, symbols and cartographic frames","ElbeRel.Core.Styles","contrast_white_6"),
            new LayerEntry("FUNDO_MOLDURA_MALHA","DASHED2",7,16,"Continuous","Title box frames, symbols and cartographic frames","ElbeRel.Core.Styles","contrast_white_6"),
            new LayerEntry("CURVA_DE_EMPOLAMENTO","DASHED2",2,16,"Continuous","Backwater curves","ElbeRel.Core.Styles","backwater_curves_10"),
            new LayerEntry("RODOVIA","DASHED2",4,16,"Continuous","Highways","ElbeRel.Core.Styles","roadway_gray_60"),
            new LayerEntry("FERROVIA","DASHED2",4,16,"Continuous","Railways","ElbeRel.Core.Styles","roadway_lightblue_20"),
            new LayerEntry("RUA","DASHED2",7,16,"Continuous","Streets","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("QUADRA_PRAÇA_CANTEIRO","continuous",3,28,"Continuous","Blocks and squares throughout roadways","ElbeRel.Core.Styles","contrast_darkgreen_8"),
            new LayerEntry("EDIFICACAO","continuous",1,9,"Continuous","Predominantly residential housing","ElbeRel.Core.Styles","housing_red_10"),
            new LayerEntry("EDIFICACAO_COMERCIO","continuous",5,50,"Continuous","Predominantly commercial buildings with diffuse use","ElbeRel.Core.Styles","commercial_blue_20"),
            new LayerEntry("EDIFICACAO_INDUSTRIAL","continuous",4,30,"Continuous","Predominantly industrial buildings with diffuse use","ElbeRel.Core.Styles","industrial_lightblue_20"),
            new LayerEntry("EDIFICACAO_INFRAESTRUTURA","continuous",4,16,"Continuous","Buildings that serve the population as whole, throughout the dwelling area","ElbeRel.Core.Styles","infrastructure_lightblue_20"),
            new LayerEntry("EDIFICACAO_SERVICOS","continuous",4,16,"Continuous","Buildings of profession offices, with public visitation and \"non-transient\" users","ElbeRel.Core.Styles","services_lightblue_20"),
            new LayerEntry("EDIFICACAO_INSTITUCIONAL","continuous",7,16,"Continuous","Buildings with controlled access mainly public buildings","ElbeRel.Core.Styles","institutional_orange_20"),
            new LayerEntry("EDIFICACAO_RESIDENCIAL","continuous",4,9,"Continuous","Ability to accommodate permanent and \"non-transient\" residents","ElbeRel.Core.Styles","infrastructure_lightblue_20"),
            new LayerEntry("EDIFICACAO_COLETIVO","continuous",6,9,"Continuous","People living in permanent and \"non-transient\" collectives including staff in service","ElbeRel.Core.Styles","collective_magenta_20"),
            new LayerEntry("EDIFICACAO_PUBLICA","continuous",3,16,"Continuous","Buildings with public access","ElbeRel.Core.Styles","public_green_20"),
            new LayerEntry("LOTEAMENTO","DASHED2",0,16,"Continuous","Allotment, with blocks defined by streets","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("LOTE_QUADRA","continuous",8,9,"Continuous","Pertence a um lote de uma quadra","ElbeRel.Core.Styles","contrast_darkgray_5_1"),
            new LayerEntry("CONDOMINIO","DASHED2",9,9,"Continuous","Condominium, with blocks defined by buildings","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("NAOEDIFICADO_ACESSO_VOADO","DASHED2",1,9,"Continuous","A área de telhado está relacionada com a construção no piso abaixo inferior","ElbeRel.Core.Styles","contrast_red_10"),
            new LayerEntry("LOTE_RURAL","DASHED2",1,9,"Continuous","Parcela de terreno situada fora da área urbana ou de expansão urbana","ElbeRel.Core.Styles","contrast_red_10"),
            new LayerEntry("CONFRONTANTE","continuous",6,16,"Continuous","Complimentary information for the fence layer, face to face visualization sense","ElbeRel.Core.Styles","contrast_white_6"),
            new LayerEntry("LOTE_ESPECIAL","DASHED2",139,9,"Continuous","Outros tipos de áreas destinadas para fim comum (ex: áreas para pátio, pista de competição)","ElbeRel.Core.Styles","contrast_slateblue_20"),
            new LayerEntry("LOTEAMENTO_PAREMD_IA3","continuous",8,4,"Continuous","Parcela de terreno destinada aos acessos, implantação de áreas públicas (ex: praça, áreas verdes, escolas, hospitais e etc)","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("LOTEAMENTO_PAREMD_IA4","continuous",8,0,"Continuous","Parcela de terreno destinada aos acessos, implantação de áreas públicas (ex: praça, áreas verdes, escolas, hospitais e etc). É passível de intervenção e de alterar a ocupação, diferente do LOTEAMENTO_PAREMD_IA3","ElbeRel.Core.Styles","contrast_darkgray_5_2"),
            new LayerEntry("LOTEAMENTO_PAREMD_IA5","continuous",8,0,"Continuous","Parcela de terreno destinada aos acessos, implantação de áreas públicas (ex: praça, áreas verdes, escolas, hospitais e etc). É PROIBIDA intervenção e de alterar a ocupação, diferente do LOTEAMENTO_PAREMD_IA3 E IA4","ElbeRel.Core.Styles","contrast_darkgray_5_3"),
            new LayerEntry("LOTEAMENTO_PAREMD_IA3EP1","continuous",8,30,"Continuous","Parcela de terreno destinada aos acessos com estudo futuro especial que determina seu aproveitamento de acordo com suas peculiaridades, tais como: matas, rios, áreas com risco, e etc.","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("LOTEAMENTO_PAREMD_IA3APP3","continuous",3,29,"Continuous","APP - Área de Preservação Permanente, que não pode haver parcelamento de solo ou ocupação na área.","ElbeRel.Core.Styles","contrast_darkgreen_8"),
            new LayerEntry("LOTEAMENTO_PAREMD_IA3APP5","continuous",3,29,"Continuous","APP - Área de Preservação Permanente NÃO Passível de intervenção e de alteração no sistema de acesso na área ou ocupação","ElbeRel.Core.Styles","contrast_darkgreen_8_1"),
            new LayerEntry("LOTE","continuous",140,0,"Continuous","Pertence a um lote","ElbeRel.Core.Styles","contrast_slateblue_20"),
            new LayerEntry("LOTE_PRIVADO","continuous",8,29,"Continuous","If it belongs to the Parcelamento do Solo Urbano - Prefeitura system, this polyline is transformed to \"LOTE_PAREMD_PROPRIEDADE PARTICULAR\"","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("LOTE_PUBLICO","continuous",8,0,"Continuous","If it belongs to the Parcelamento do Solo Urbano - Prefeitura system, this polyline is transformed to \"LOTE_PAREMD_PUBLICO,ATENDIDO_PARTICULAR\"","ElbeRel.Core.Styles","contrast_darkgray_5_1"),
            new LayerEntry("LOTE_SEM_ASSENTAMENTO","continuous",8,29,"Continuous","Lote com destino de ocupação futura","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("LOTE_CID","continuous",3,29,"Continuous","Pertence ao CID (Ciclo Infraestrutura Disponível) do sistema Parcelamento do Solo Urbano - Prefeitura","ElbeRel.Core.Styles","contrast_darkgreen_8"),
            new LayerEntry("LOTE_CONSTRUIDO","continuous",1,9,"Continuous","Same as : BUILDING","ElbeRel.Core.Styles","housing_red_10"),
            new LayerEntry("LOTE_OBRA_PRESTES_CONCLUIDA","DASHED2",1,9,"Continuous","Same as : UNDERCONSTRUCTION","ElbeRel.Core.Styles","contrast_red_10"),
            new LayerEntry("LOTE_EM_CONSTRUCAO","continuous",1,9,"Continuous","Same as : CONCLUSION_PRECARIOUS","ElbeRel.Core.Styles","contrast_red_10"),
            new LayerEntry("LOTE_SIEU","continuous",1,59,"Continuous","Lote que faz parte do SIEU (Sistema de cadastro de equipamento municipal) do Parcelamento do Solo Urbano - Prefeitura","ElbeRel.Core.Styles","contrast_red_9"),
            new LayerEntry("LOTE_TOPO_FURTIVO","continuous",8,29,"Continuous","Símbolo que demonstra que popularmente uma construção foi caracterizada como prestes a ser devolvida para o Estado, decorrente da inadimplência estatal. O símbolo abrange todos os tipos de construção, não somente a privativa.","ElbeRel.Core.Styles",null),
            new LayerEntry("LOTE_TOPO_NAO_HABITACIONAL","DASHED2",10,29,"Continuous","Shame symbol that expresses a non-residential occupation in an extended limit of the allotments signaled with the symbol LOT_TOPO_URBANIZACAO.","ElbeRel.Core.Styles",null),
            new LayerEntry("LOTE_TOPO_URBANIZACAO","continuous",30,29,"Continuous","The expansion of the non-loteamento house. A building that has not yet fulfilled the requirement to be integrated to urban infrastructure of the original city planning","ElbeRel.Core.Styles",null),
            new LayerEntry("LOT_BYMAP_BOUNDARY_NEW","DASHED2",1,9,"Continuous","Contornos abstratos de Lote mapeados.","contrast_red_10",null),
            new LayerEntry("TITULO_JURIDICO_CONSELHO","DASHED2",2,19,"Continuous","Onde as ruas abertas (antigas estradas municipais) foram cercadas com manilhas e urbanizadas com os próprios recursos dos associados.","ElbeRel.Core.Styles","contrast_yellow_2"),
            new LayerEntry("LOTEAMENTO_PAREMD_PROPRIEDADE_PARTICULAR","continuous",8,29,"Continuous","Associações que foram criadas para comprar 'títulos jurídicos' pertencentes a particulares, órgãos públicos ou autarquias – o sistema - SIALL – Sistema de Informação de Assentamentos Legalizados (2008/2008).","contrast_white_8","contrast_darkgray_5"),
            new LayerEntry("LOTEAMENTO_PAREMD_PUBLICO","continuous",113,29,"Continuous","Loteamento desenvolvido sobre terrenos de propriedade pública, sob domínio do Estado ou de autarquias que nunca realizaram o registro em cartório do 'título jurídico' da sua gleba no Serviço de Registro de Imóveis. Associações foram criadas para este fim por meio do órgão governamental TERRACAP.","contrast_white_8","contrast_violet_40"),
            new LayerEntry("ATENDIDO_PUBLICO","continuous",140,29,"Continuous","Ocupação de gleba autárquica que fora atendida pelo Governo do D.F. com todo o sistema de infraestrutura.","contrast_white_8","contrast_slateblue_20"),
            new LayerEntry("ATENDIDO_PARTICULAR","continuous",140,19,"Continuous","Ocupação particular que possui 'título jurídico' no Cartório de Registro mas foi atendida pelo Governo do D.F. com todo o sistema de infraestrutura","ElbeRel.Core.Styles","contrast_slateblue_20"),
            new LayerEntry("REGIAO_ADMINISTRATIVA_DF","continuous",163,30,"Continuous","Região administrativa do Distrito Federal e Entorno","hsl_blueviolet_60",null),
            new LayerEntry("LIMITE_APAGADO","continuous",8,0,"Continuous","A linha que faz parte do Mapeamento Topcapcad do Loteamento antes do índice -time, quando houve mudança de desenho.(University project dos estudantes de EC CJ)","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("LIMITE_NOVO","continuous",8,29,"Continuous","A linha que faz parte do Mapeamento Topcapcad do Loteamento após o índice -time, quando houve mudança de desenho.(University project dos estudantes de EC CJ)","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("LIMITE_MAIS_ANTIGO_APAGADO","continuous",12,29,"Continuous","Sheshmark","ElbeRel.Core.Styles","contrast_red_30"),
            new LayerEntry("LIMITE_MAIS_ANTIGO_INDIAN_VALLEYS","continuous",10,29,"Continuous","Sheshmark","ElbeRel.Core.Styles","contrast_green_20"),
            new LayerEntry("LIMITE_DESCRTIVO_APAGAR","DASHED2",10,29,"Continuous","É uma linha que faz parte de um Mapeamento do Ordenamento Territorial que há no Sistema Topcapcad Parcelamento do Solo Urbano - Prefeitura. Este mapa é um limite determinado por um Projeto de Lei ou Decreto do Governador.","ElbeRel.Core.Styles","contrast_green_10"),
            new LayerEntry("QUADRA","continuous",150,29,"Continuous","Relacionado a um topo contíguo. As quadras são definidas no quadrado de arruamento.","contrast_darkgreen_8","contrast_darkgreen_8"),
            new LayerEntry("QUADRA_PERIFERIA","continuous",140,29,"Continuous","Ocupação localizada no extremo de uma região urbana. Refere-se a um topo simples ou composto.","contrast_darkgreen_8","contrast_darkgreen_8"),
            new LayerEntry("LOTE_VIELA","continuous",138,29,"Continuous","Calçada de pedestre que em alguns trechos se concentram ou viram apêndices interrompidos. Relacionado à ocupação habitacional em forma de favela - ruas das áreas urbanizadas pelos moradores.","ElbeRel.Core.Styles","contrast_lightskyblue_2_2"),
            new LayerEntry("HIERARQUIA_00_SYLALIX_SERVICOS_URBANOS","continuous",3,29,"Continuous","Esta varável é utilizado para análise da ocupação do solo da maneira mais precisa que nos permite conhecer seu zoneamento indicativo, tais como: \"PER-001\", \"PER-001_AVNA_FROMLINE\", \"PER-002\", \"PER-002_AVNA_FROMLINE\", \"TRBN\", \"URET\", \"URET_PREXIST\".","DarkGreen",null),
            new LayerEntry("HIERARQUIA_01_SYLALIX_SERVICOS_URBANOS","continuous",2,29,"Continuous","Esta varável é utilizado para análise da ocupação do solo da maneira mais precisa que nos permite conhecer seu zoneamento indicativo, tais como: \"PER-001\", \"PER-001_AVNA_FROMLINE\", \"PER-002\", \"PER-002_AVNA_FROMLINE\", \"TRBN\", \"URET\", \"URET_PREXIST\".","contrast7_1",null),
            new LayerEntry("HIERARQUIA_02_SYLALIX_SERVICOS_URBANOS","DASHED",50,29,"Continuous","Esta varável é utilizado para análise da ocupação do solo da maneira mais precisa que nos permite conhecer seu zoneamento indicativo, tais como: \"PER-001\", \"PER-001_AVNA_FROMLINE\", \"PER-002\", \"PER-002_AVNA_FROMLINE\", \"TRBN\", \"URET\", \"URET_PREXIST\".","contrast4_1",null),
            new LayerEntry("HIERARQUIA_03_SYLALIX_SERVICOS_URBANOS","DASHED",1,29,"Continuous","Esta varável é utilizado para análise da ocupação do solo da maneira mais precisa que nos permite conhecer seu zoneamento indicativo, tais como: \"PER-001\", \"PER-001_AVNA_FROMLINE\", \"PER-002\", \"PER-002_AVNA_FROMLINE\", \"TRBN\", \"URET\", \"URET_PREXIST\".","Red",null),
            new LayerEntry("HIERARQUIA_04_SYLALIX_SERVICOS_URBANOS","DASHED",30,29,"Continuous","Esta varável é utilizado para análise da ocupação do solo da maneira mais precisa que nos permite conhecer seu zoneamento indicativo, tais como: \"PER-001\", \"PER-001_AVNA_FROMLINE\", \"PER-002\", \"PER-002_AVNA_FROMLINE\", \"TRBN\", \"URET\", \"URET_PREXIST\".","contrast_blue_8_2",null),
            new LayerEntry("HIERARQUIA_05_SYLALIX_SERVICOS_URBANOS","DASHED",44,29,"Continuous","Esta varável é utilizado para análise da ocupação do solo da maneira mais precisa que nos permite conhecer seu zoneamento indicativo, tais como: \"PER-001\", \"PER-001_AVNA_FROMLINE\", \"PER-002\", \"PER-002_AVNA_FROMLINE\", \"TRBN\", \"URET\", \"URET_PREXIST\".","chocolate1",null),
            new LayerEntry("HIERARQUIA_06_SYLALIX_SERVICOS_URBANOS","DASHED",4,29,"Continuous","Esta varável é utilizado para análise da ocupação do solo da maneira mais precisa que nos permite conhecer seu zoneamento indicativo, tais como: \"PER-001\", \"PER-001_AVNA_FROMLINE\", \"PER-002\", \"PER-002_AVNA_FROMLINE\", \"TRBN\", \"URET\", \"URET_PREXIST\".","Cyan",null),
            new LayerEntry("HIERARQUIA_07_SYLALIX_SERVICOS_URBANOS","DASHED",130,29,"Continuous","Esta varável é utilizado para análise da ocupação do solo da maneira mais precisa que nos permite conhecer seu zoneamento indicativo, tais como: \"PER-001\", \"PER-001_AVNA_FROMLINE\", \"PER-002\", \"PER-002_AVNA_FROMLINE\", \"TRBN\", \"URET\", \"URET_PREXIST\".","contrast_blue_10_2",null),
            new LayerEntry("HIERARQUIA_08_SYLALIX_SERVICOS_URBANOS","DASHED",30,28,"Continuous","Esta varável é utilizado para análise da ocupação do solo da maneira mais precisa que nos permite conhecer seu zoneamento indicativo, tais como: \"PER-001\", \"PER-001_AVNA_FROMLINE\", \"PER-002\", \"PER-002_AVNA_FROMLINE\", \"TRBN\", \"URET\", \"URET_PREXIST\".","LightSkyBlue",null),
            new LayerEntry("HIERARQUIA_09_SYLALIX_SERVICOS_URBANOS","DASHED",130,26,"Continuous","Esta varável é utilizado para equipamentos públicos geometricamente dispostos funcionalmente de acordo com as peculiaridades do uso e gestão.","contrast_darkgray_6",null),
            new LayerEntry("HIERARQUIA_10_SYLALIX_SERVICOS_URBANOS","continuous",65,29,"Continuous","Esta varável é utilizado para área públicas, acesso e autarquia.","contrast_darkgray_6",null),
            new LayerEntry("HIERARQUIA_11_SYLALIX_SERVICOS_URBANOS","continuous",4,29,"Continuous","Esta varável é utilizado para estudo de viabilidade da ocupação democrática do solo, áreas declaradas de utilidade pública e potencialidades do uso contíguo a muitos recursos.","blue",null),
            new LayerEntry("HIERARQUIA_12_SYLALIX_SERVICOS_URBANOS","continuous",134,29,"Continuous","Esta região corresponde à área de preservação permanente e, seguidamente, à área de estudo relativo à viabilidade da ocupação democrática do solo.","contrast_magenta_10",null),
            new LayerEntry("BORDA_PLANTA","continuous",1,29,"Continuous","A linha que delineia de ponta a ponta dos elementos de uma planta, exceto os elementos temáticos.",null,null),
            new LayerEntry("FRENTE_PLANTA","continuous",0,29,"Continuous","Coloco nessa variável de camada alocar elementos que resumem uma determinada área de saída.","contrast_black_40","contrast_black_40"),
            new LayerEntry("IMAGEM_FUNDO","continuous",9,29,"Continuous","Fundos que compõem os desenhos.","contrast_white_2",null),
            new LayerEntry("ORTOFOTO_3487","continuous",2,29,"Continuous","Imagens de satélite; superescolar.","contrast_yellow_2",null),
            new LayerEntry("TEMPLATE_GALERIA","continuous",12,29,"Continuous","Retângulos do tamanho da janela, diferindo-se em escala e pertence ao serviço SYLALIX.","contrast_red_20",null),
            new LayerEntry("SEGMENTOS2","continuous",90,29,"Continuous","TODO: coisa ainda mantida para remocao e renomeacao apos processo finalizado.","contrast_white_10_1",null),
            new LayerEntry("HIERARQUIA_00_SYLALIX_LIMITLI","continuous",134,29,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_red_20",null),
            new LayerEntry("HIERARQUIA_01_SYLALIX_LIMITLI","continuous",140,5,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_red_64",null),
            new LayerEntry("HIERARQUIA_02_SYLALIX_LIMITLI","continuous",116,29,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_red_64",null),
            new LayerEntry("HIERARQUIA_03_SYLALIX_LIMITLI","DASHDOT",5,29,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","Red",null),
            new LayerEntry("HIERARQUIA_04_SYLALIX_LIMITLI","continuous",150,17,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_red_52",null),
            new LayerEntry("HIERARQUIA_05_SYLALIX_LIMITLI","DASHED",121,13,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","Yellow",null),
            new LayerEntry("HIERARQUIA_06_SYLALIX_LIMITLI","continuous",4,29,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_red_52",null),
            new LayerEntry("HIERARQUIA_07_SYLALIX_LIMITLI","continuous",130,10,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_violet_40",null),
            new LayerEntry("HIERARQUIA_08_SYLALIX_LIMITLI","continuous",132,9,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_green_20",null),
            new LayerEntry("HIERARQUIA_09_SYLALIX_LIMITLI","continuous",20,9,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","BlueViolet",null),
            new LayerEntry("HIERARQUIA_10_SYLALIX_LIMITLI","continuous",82,9,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_magenta_10",null),
            new LayerEntry("HIERARQUIA_11_SYLALIX_LIMITLI","continuous",65,9,"PhantomDots2","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_red_52",null),
            new LayerEntry("HIERARQUIA_12_SYLALIX_LIMITLI","continuous",115,9,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_violet_40",null),
            new LayerEntry("HIERARQUIA_13_SYLALIX_LIMITLI","continuous",112,9,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_yellow_50",null),
            new LayerEntry("HIERARQUIA_14_SYLALIX_LIMITLI","continuous",133,9,"Continuous","Esta dado está relacionado diretamente com os Limites, dado que compõe pelo menos um, podendo ser entre outros, um Condomínio, CDES, BACIA, Parcelamento do Solo, Gleba, Propriedade.","contrast_blue_8_2",null),
            new LayerEntry("ATENDIDO_RURAL","continuous",140,29,"Continuous","Ocupação particular que possui 'título jurídico' no Cartório de Registro mas foi atendida pelo Governo do D.F. com todo o sistema de infraestrutura","contrast_yellow_5",null),
            new LayerEntry("DIMENSION","continuous",7,0,"Continuous","Dimensions","black",null),
            new LayerEntry("DIMENSION_TEXT","continuous",7,0,"Continuous","Dimensions","contrast_darkgray_3",null),
            new LayerEntry("NONE","continuous",7,29,"Continuous","Buildings with controlled access mainly public buildings","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("MASK","continuous",1,29,"Continuous","Hachura que demonstra as variações de ocupação do solo. Trata-se de não trafegável e sua dimensão é somente auxiliar na localização.","ElbeRel.Core.Styles","contrast_gray_10"),
            new LayerEntry("MASK_IRREGULAR_GENERALIZED","continuous",64,29,"Continuous","Este mapa é um modelo de estrutura multifuncional para estudo da consolidação da ocupação do Solo.","contrast_violet_40",null),
            new LayerEntry("MASK_IMAGE_FRAME","continuous",59,29,"Continuous","TODO: PENDING - Comment missing",null,null),
            new LayerEntry("MOLDURA","continuous",59,29,"Continuous","Área de impressão determinada no WorkSpace orientada no mapa de papel na CDES_LEGISLACAO_TITULO_CARTA_CUR.","contrast_red_20",null),
            new LayerEntry("QUADRO","continuous",1,16,"Continuous","Desenho da área de Referência Cartográfica, a menor área reconhecida no banco de dados de cartografia CDES_LEGISLACAO_TITULO_CARTA_CUR.","contrast_red_20",null),
            new LayerEntry("QUADRO_LABEL","continuous",1,16,"Continuous","Nominata relacionada à área de Referência Cartográfica, a menor área reconhecida no banco de dados de cartografia CDES_LEGISLACAO_TITULO_CARTA_CUR.","contrast_red_20",null),
            new LayerEntry("QUADRICULA1656","continuous",100,29,"Continuous",null,"contrast_yellow_1",null),
            new LayerEntry("SUPERE_QUADRICULA1656","continuous",1,29,"Continuous",null,"contrast_red_10",null),
            new LayerEntry("PLANTA_QUADRA","continuous",0,9,"Continuous","Nominata relacionada à área de Referência Cartográfica, a menor área reconhecida no banco de dados de cartografia CDES_LEGISLACAO_TITULO_CARTA_CUR.","ElbeRel.Core.Styles","contrast_violet_40"),
            new LayerEntry("VERTICE","continuous",6,29,"Continuous","Pontos de geodésia de controle de precisão ou não, esteja onde estiver materializado (banco de dados Mestre_Vertice), que marcam um vértice artificialmente.","contrast_darkmagaenta_3",null),
            new LayerEntry("SPOT_BOX","continuous",1,30,"Continuous","Caixa do SPOT adquirador da DIPCAD Departamento de Informações do Patrimônio Cadastral, órgão da GEOIDF.","contrast_red_10",null),
            new LayerEntry("SPOT_BOX_LABEL_REAL_LINE","continuous",1,30,"Continuous","Caixa do SPOT adquirador da DIPCAD Departamento de Informações do Patrimônio Cadastral, órgão da GEOIDF.","ElbeRel.Core.Styles","contrast_red_10"),
            new LayerEntry("SPOT_PARAMS","continuous",8,28,"Continuous","Caixa do SPOT adquirador da DIPCAD Departamento de Informações do Patrimônio Cadastral, órgão da GEOIDF.","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("SPOT_TEMATICO","continuous",8,28,"Continuous","Caixa do SPOT adquirador da DIPCAD Departamento de Informações do Patrimônio Cadastral, órgão da GEOIDF.",null,null),
            new LayerEntry("SPOT_TITLE_BOX","continuous",7,28,"Continuous","Caixa do SPOT adquirador da DIPCAD Departamento de Informações do Patrimônio Cadastral, órgão da GEOIDF.","ElbeRel.Core.Styles","contrast_white_6"),
            new LayerEntry("LIMIT_VIRTUAL_POLYLINE","continuous",8,29,"Continuous","Linha que não existe na realidade, fenômeno dos óculos CJ, feita geralmente associada a uma continuidade a partir de um ponto existente.","contrast_darkgray_5","contrast_darkgray_5"),
            new LayerEntry("LIMIT_INVISIBLE","continuous",0,9,"Continuous","Contorno relativo ao Mundo passível de alteração conforme a área requerida, e não tem existência física.","contrast_green_5","contrast_darkgreen_64"),
            new LayerEntry("LIMITE_UNIQUE","continuous",0,28,"Continuous","Contorno de área relacionada em Mestre_LIMITE_DETALHE em geo_limites.geopackage da SJDH, utilizado para processos SPDPH.",null,null),
            new LayerEntry("LIMIT_TYPE_LYR","continuous",60,29,"Continuous","As variáveis LIMIT_TYPE são utilizadas para elaboração do cartograma CDES Sumário do Território, um extrato fiel da topografia caseira em formato de data (máscara du) buscando zoneamentos, influências, e pelo no facility.","ElbeRel.Core.Styles","contrast_red_30"),
            new LayerEntry("LIMIT_TYPE_40","continuous",0,18,"Continuous","Condomínio, with blocks defined by buildings","ElbeRel.Core.Styles","contrast_green_20"),
            new LayerEntry("LIMIT_TYPE_DISTANCE","continuous",0,29,"Continuous",null,"contrast_red_20",null),
            new LayerEntry("LIMIT_TYPE_ADMINISTRATIVE_DISTRICT","continuous",0,29,"Continuous",null,"contrast_red_20",null),
            new LayerEntry("PARKING_ARCO","continuous",53,29,"Continuous","Estacionamento","contrast_blue_8_2",null),
            new LayerEntry("PARKING_CIRCULO","continuous",134,29,"Continuous","Estacionamento","contrast_blue_10_2",null),
            new LayerEntry("PARKING_QUADRADO","continuous",113,29,"Continuous","Estacionamento","contrast_violet_40",null),
            new LayerEntry("PARKING_RETANGULO","continuous",30,29,"Continuous","Estacionamento","LightSkyBlue",null),
            new LayerEntry("ASTERIX_CIRCLE_RED","continuous",112,29,"Continuous","Asterix : ASTERIX_CIRCLE_RED","contrast_yellow_50",null),
            new LayerEntry("ASTERIX_DIAMOND_BLUE","continuous",133,29,"Continuous","Asterix: ASTERIX_DIAMOND_BLUE","contrast_blue_8_2",null),
            new LayerEntry("ASTERIX_LINE_BLUE","continuous",2,29,"Continuous","Asterix: ASTERIX_LINE_BLUE","contrast_yellow_2",null),
            new LayerEntry("ASTERIX_LINE_GREEN","continuous",3,29,"Continuous","Asterix: ASTERIX_LINE_GREEN","contrast_green_20",null),
            new LayerEntry("ASTERIX_LINE_RED","continuous",1,29,"Continuous","Asterix: ASTERIX_LINE_RED","contrast_red_20",null),
            new LayerEntry("ASTERIX_LINE_RED_HALF_GREEN_HALF_BACKGROUND","continuous",91,29,"Continuous","Asterix: ASTERIX_LINE_RED_HALF_GREEN_HALF_BACKGROUND","contrast_white_8",null),
            new LayerEntry("ASTERIX_LINE_WHITE","continuous",7,29,"Continuous","Asterix: ASTERIX_LINE_WHITE","contrast_white_8",null),
            new LayerEntry("ASTERIX_LINE_WHITE_DASH_RED","continuous",7,29,"DASHED2","Asterix: ASTERIX_LINE_WHITE_DASH_RED","contrast_red_20",null),
            new LayerEntry("ASTERIX_LINE_WHITE_DOT_YELLOW","continuous",7,29,"HIDDEN","Asterix: ASTERIX_LINE_RED_HALF_GREEN_HALF_BACKGROUND","contrast_yellow_50",null),
            new LayerEntry("ASTERIX_MASK_BLACK","continuous",7,29,"Continuous","ASTERIX_MASK_BLACK","contrast_red_20",null),
            new LayerEntry("ASTERIX_PAIR_INT_POLYGON_WHITE_RED","continuous",11,29,"Continuous","ASTERIX_PAIR_INT_POLYGON_WHITE_RED","contrast_white_4","contrast_white_4"),
            new LayerEntry("MASK_IRREGULAR_PAR","continuous",163,29,"Continuous","Máscara que representa o sylalix BOI(plus) de um Parcelamento Irregular","BlueViolet","BlueViolet"),
            new LayerEntry("LOT_ZONE_TYPE_CONSOLIDATED","continuous",48,29,"Continuous","Mancha Urbana consolidada do DF","ElbeRel.Core.Styles","contrast_darkgray_5"),
            new LayerEntry("DRAWING","continuous",1,29,"Continuous","Área de impressão determinada no WorkSpace orientada no mapa de papel na CDES_LEGISLACAO_TITULO_CARTA_CUR.","backwater_curves_10",null),
            new LayerEntry("CURVE_00","continuous",100,29,"Continuous","Curvas de nível.",null,null),
            new LayerEntry("CURVE_05","continuous",82,29,"Continuous","Curva de nivel, perfil topográfico divisor de água. O programa SISBACIAS lê os dados homogêneos relativos a: (a) \"área de contribuição\" ARC; (b) os limites de contribuição CURVE_05, e, CURVE_10; (d)febre fechada F; e, (d) \"Cota nivelada\" da tela (NIVELADA).","contrast_magenta_10",null),
            new LayerEntry("CURVE_10","continuous",30,29,"Continuous","Curva de nível, limite de contribuição, bacia hidrográfica. A partir desse o programa SISBACIAS lê os dados homogêneos relativos a: (a) \"área de contribuição\" ARC; (b) os limites de contribuição CURVE_05, e, CURVE_10; (d)febre fechada F; e, (d) \"Cota nivelada\" da tela (NIVELADA).",null,null),
            new LayerEntry("NIVEL_TOPOGRAFICO","continuous",60,29,"Continuous","Curvas de nível.",null,null),
            new LayerEntry("LTR_CURVE_00","continuous",92,29,"Continuous",null,null,null),
            new LayerEntry("UNIONLIMIT","continuous",10,29,"Continuous","Topo de quadra novíssima, no aéreo dos anos 90, chamado de\"Cadastro dos anos 90\".","contrast_green_64",null),
            new LayerEntry("UNIONLIMIT2","continuous",10,0,"continuous","Topo de quadra antiga, as do aéreo 88, chamado de\"Cadastro dos anos 80\".","contrast_green_64",null),
            new LayerEntry("UNION_PHANTOM2","continuous",10,28,"dash_dot","Topo de quadra antiga, as do aéreo 88, chamado de\"Cadastro dos anos 80\".","contrast_green_64",null),
            new LayerEntry("UNION_HIDDEN","continuous",10,29,"HIDDEN","Topo de quadra antiga, as do aéreo 88, chamado de\"Cadastro dos anos 80\".","backwater_curves_10",null),
            new LayerEntry("UNIONLIMIT4","continuous",10,29,"Continuous","Topo de quadra nova, todo lote dessa variável passou por verificação com AutoMapa 3.02.","contrast_magenta_10",null),
            new LayerEntry("TOPODOTS","continuous",163,29,"Continuous",null,"hsl_blueviolet_60","hsl_blueviolet_60"),
            new LayerEntry("UNIONLINKLIMIT1","continuous",20,29,"Continuous","Topo de quadra nova, todo lote dessa variável passou por verificação com AutoMapa 3.02.","contrast_magenta_10",null),
            new LayerEntry("UNIONLINKLIMIT2","continuous",20,29,"TRACES2","Topo de quadra nova, todo lote dessa variável passou por verificação com AutoMapa 3.02.","contrast_magenta_10",null),
            new LayerEntry("UNIONLINKLIMIT3","continuous",30,29,"Continuous","Topo de quadra nova, todo lote dessa variável passou por verificação com AutoMapa 3.02.","contrast_magenta_10",null),
            new LayerEntry("UNIONLINKLIMIT4","continuous",30,29,"Continuous","Topo de quadra nova, todo lote dessa variável passou por verificação com AutoMapa 3.02.","contrast_magenta_10",null),
            new LayerEntry("UNIONLINKLIMIT5","continuous",10,29,"Continuous","Topo de quadra nova, todo lote dessa variável passou por verificação com AutoMapa 3.02.","contrast_magenta_10",null),
            new LayerEntry("UNIONLINKLIMIT6","continuous",30,29,"Continuous","Topo de quadra nova, todo lote dessa variável passou por verificação com AutoMapa 3.02.","contrast_magenta_10",null),
            new LayerEntry("VAR_ALL_DWGPRUDESIGN ","continuous",163,29,"Continuous",null,"hsl_blueviolet_60",null),
            new LayerEntry("VAR_ALL_POLYGONPRUDESIGN","continuous",163,29,"Continuous",null,"hsl_blueviolet_60",null),
            new LayerEntry("VAR_ALL_POLYGONPRUDESIGN2","continuous",163,29,"Continuous",null,"hsl_blueviolet_60","hsl_blueviolet_60"),
            new LayerEntry("VAR_ALL_PRUDESIGN","continuous",163,29,"CENTER","A data expetiva de uma empresa apontar construção legal atribuida ao imóvel conforme as leis do GDF/DF.","backwater_curves_10",null),
            new LayerEntry("VAR_DWG_PRUDESIGN","continuous",163,29,"Continuous",null,"hsl_blueviolet_60",null),
            new LayerEntry("VAR_POINTS_PRUDESIGN","continuous",163,29,"Continuous",null,"hsl_blueviolet_60",null),
            new LayerEntry("Xref","continuous",0,16,"Invisible","External Xrefs","white",null),
        };

        private Dictionary<string, FormatoEntry> _formatos = new Dictionary<string, FormatoEntry>();
        private string _currentKey = null;

        private bool _f_loading = false;
        private string _capstyleFolder;
        private Dictionary<string, ReportDefinition> _reports = new Dictionary<string, ReportDefinition>();
        private bool _r_loading = false;
        private string _currentReportKey = null;

        private static readonly Dictionary<string, List<ColumnDefinition>> ReportCatalogue =
            new Dictionary<string, List<ColumnDefinition>>
        {
            ["Basic_and_Lote_Layers"] = new List<ColumnDefinition>
            {
                new ColumnDefinition("Layer",   "Layer",   "text"),
                new ColumnDefinition("Name",    "Name",    "text"),
                new ColumnDefinition("Type",    "Type",    "text"),
                new ColumnDefinition("Color",   "Color",   "text"),
                new ColumnDefinition("Count",   "Count",   "number"),
                new ColumnDefinition("Metrics", "Metrics", "text"),
            },
        };

        private static readonly Color CustomColumnColor = Color.FromArgb(0x66BB6A);

        // pset key -> (Info group name, allowed attribute ValueTypes or null for no restriction)
        private static readonly Dictionary<string, (string InfoGroup, string[] AllowedTypes)> PsetMap =
            new Dictionary<string, (string, string[])>
        {
            ["# CALDADEX_Attributes_ELBEREL"] = ("CALDADEX_Attributes_ELBEREL", new string[] { "Drawing" }),
            ["# CALDADEX_Header_DGN"]        = ("CALDADEX_Header_DGN",        new string[] { "Info", "Drawing" }),
            ["# CALDADEX_Header_DWG"]        = ("CALDADEX_Header_DWG",        new string[] { "Info", "Drawing" }),
            ["# FILE_ATTRIBUTES"]        = ("FILE_ATTRIBUTES",         null),
            ["# GEOPACKAGE_URBAN_GEO"]   = ("GEOPACKAGE_URBAN_GEO",   null),
            ["# Lot_Metrics_ELBEREL"]     = ("Lot_Metrics_ELBEREL",     new string[] { "Info" }),
        };

        private static readonly string[] SharedPrefixes = new string[]
        {
            "Estilo_ElbeRel_", "OldEstilo_ElbeRel_"
        };

        private static readonly string[] PsetValidTypes = new string[] { "Info", "Selection", "Drawing" };

        private bool _psetPopulating = false;
        private string _currentPsetKey = null;
        private List<ColumnDefinition> _psetAvailableFull = new List<ColumnDefinition>();

        // psetKey -> list of JSON-format items (lowercase keys)
        private Dictionary<string, List<PsetPropertyItem>> _psetData =
            new Dictionary<string, List<PsetPropertyItem>>();
        // psetKey -> user-facing name from JSON "name" field
        private Dictionary<string, string> _psetNames = new Dictionary<string, string>();
        // psetKey -> description from JSON "description" field
        private Dictionary<string, string> _psetDescriptions = new Dictionary<string, string>();

        // Raw JSON tab state
        private string _rawJsonOriginal    = "";
        private bool   _rawJsonDirty       = false;
        private bool   _rawJsonPopulating  = false;

        private TabControl tabMain;
        private TabPage tabPageInfo;
        private TabPage tabPageGeral;
        private TabPage tabPageVerticalEstilo;
        private TabPage tabPageVerticalAtributos;
        private TabPage tabPageLayers;
        private Button btnLayerQa;
        private TabPage tabPageLayerDomains;
        private TabPage tabPageFormatos;
        private TabPage tabPageRelatorios;
        private TabPage tabPagePropertySets;
        private TabPage tabPageRawJson;
        private Panel pnlRawJsonTop;
        private CheckBox chkEnableJsonEdit;
        private Button btnRawJsonRefresh;
        private Button btnRawJsonDiff;
        private Label lblRawJsonStatus;
        private SplitContainer splitRawJson;
        private TextBox txtRawJson;
        private JsonTreeEditor jsonTreeEditor;
        private Panel pnlBottom;
        private Panel pnlLeft;
        private Panel pnlRight;
        private Button btnOpen;
        private Button btnNew;
        private Button btnApplyToDwg;
        private Button btnReset;
        private Button btnSaveAs;
        private Button btnSave;
        private Button btnUpdateDwg;
        private Button btnSaveInCloud;
        private TextBox lblStatus;
        private TableLayoutPanel tableLayoutPanel1;
        private Label i_label1;
        private TextBox txtName;
        private Label lblNameError;
        private Label i_label2;
        private TextBox txtComments;
        private ListView lvOnline;
        private Button btnRefresh;
        private Button btnLoadOnline;
        private Button buttonMigrate;
        private Button btnApplyOnline;
        private Label i_label3;
        private TextBox txtOnlineFilter;
        private TextBox txtMigrateSource;
        private Label i_label4;
        private Button btnMigrateSource;
        private Panel panel1;
        private Panel panel2;
        private TextBox txtKmFormat;
        private Label lblKmFormatError;
        private ComboBox cmbDecimalSeparator;
        private TextBox txtCtbFiles;
        private DataGridViewTextBoxColumn g_Name;
        private Label label17;
        private Label label15;
        private Label label14;
        private Label vE_lblHeightError;
        private ComboBox cmbPlacaEstilo;
        private ComboBox cmbPosicaoPlacaRemover;
        private ComboBox cmbRemoverStyle;
        private ComboBox cmbManterStyle;
        private TextBox txtPlacaAttributeHeight;
        private Label vE_label1;
        private Label vE_label2;
        private Label vE_label3;
        private Label vE_label4;
        private Label vE_label5;
        private Label vE_label6;
        private Label vE_label7;
        private ComboBox cmbImplantarStyle;
        private Label vE_lblAcaoStyles;
        private Label vE_lblAcaoError;
        private DataGridView vE_dgvAcaoStyles;
        private DataGridViewTextBoxColumn vE_colAcao;
        private DataGridViewComboBoxColumn vE_colAcaoStyle;
        private Label lblDesc;
        private ListView vA_lvAvailable;
        private Button vA_btnAdd;
        private Button vA_btnRemove;
        private Button vA_btnUp;
        private Button vA_btnDown;
        private TextBox txtCustomTag;
        private TextBox txtCustomPrompt;
        private Label vA_label1;
        private Label vA_label2;
        private TextBox txtHeight;
        private ComboBox cmbInvisibleFrom;
        private Label vA_lblHeightError;
        private Button btnAddCustom;
        private ColumnHeader columnHeader1;
        private ColumnHeader columnHeader2;
        private ColumnHeader columnHeader3;
        private ListView vA_lvUsing;
        private ColumnHeader columnHeader4;
        private ColumnHeader columnHeader5;
        private ColumnHeader columnHeader6;
        private Label vA_label3;
        private Label vA_label4;
        private ColumnHeader columnHeader7;
        private CheckBox chkFirstAttAboveSign;
        private Label vA_label5;
        private Label vA_label6;
        private Label vA_label7;
        private ComboBox comboBox_vertAtt_font;
        private RadioButton vA_radioButton1;
        private RadioButton vA_radioButton2;
        private RadioButton vA_radioButton3;
        private GroupBox vA_groupBox1;
        private RadioButton radioButton5;
        private RadioButton vA_radioButton4;
        private DataGridView l_dgv;
        private DataGridViewTextBoxColumn l_colName;
        private DataGridViewTextBoxColumn colDesc;
        private DataGridViewImageColumn l_colSwatch;
        private DataGridViewTextBoxColumn colLinetype;
        private DataGridViewCheckBoxColumn colPlotable;
        private DataGridViewTextBoxColumn colTrans;
        private DataGridViewTextBoxColumn colLW;
        private TextBox l_txtFilter;
        private Label l_label1;
        private TextBox txtPrefix;
        private Label l_label2;
        private Label lblCount;
        private DataGridViewTextBoxColumn l_Name;
        private DataGridViewComboBoxColumn Var;
        private DataGridViewTextBoxColumn Description;
        private DataGridViewImageColumn ColorSwatch;
        private DataGridViewTextBoxColumn Linetype;
        private DataGridViewCheckBoxColumn Plotable;
        private DataGridViewTextBoxColumn Transparency;
        private DataGridViewTextBoxColumn LineWeight;
        private Label l_label3;
        private Label lD_label1;
        private DataGridView lD_dgv;
        private Button lD_btnAdd;
        private Button lD_btnRemove;
        private Button lD_btnUp;
        private Button lD_btnDown;
        private Label lblHint;
        private DataGridViewImageColumn lD_colSwatch;
        private DataGridViewTextBoxColumn lD_colName;
        private ListBox lstFormatos;
        private Button f_btnAdd;
        private Button f_btnRemove;
        private Label f_label1;
        private TextBox txtKey;
        private Label f_label2;
        private TextBox txtBlockName;
        private Label f_label3;
        private TextBox txtVpLocation;
        private Label lblVpError;
        private Label f_label4;
        private TextBox txtNorthLocation;
        private Label f_label5;
        private TextBox txtDefaultWidth;
        private Label f_label6;
        private TextBox txtSetasVai;
        private Label lblNorthError;
        private Label f_label8;
        private TextBox txtSetasVem;
        private DataGridView dgvTitleOverrides;
        private DataGridViewTextBoxColumn AttrKey;
        private DataGridViewTextBoxColumn AttrValue;
        private Button btnPickVpLocation;
        private Button btnPickNorthLocation;
        private ListView r_lvAvailable;
        private ComboBox cmbReport;
        private Button r_btnAdd;
        private Button r_btnRemove;
        private ListView r_lvUsing;
        private Button r_btnUp;
        private Button r_btnDown;
        private TextBox txtCustomCol;
        private Label r_label1;
        private Button btnAddCol;
        private Label r_label2;
        private NumericUpDown nudStartLine;
        private TextBox txtTemplate;
        private Label r_label3;
        private Button btnBrowse;
        private Button btnPreview;
        private RadioButton r_radioButton1;
        private RadioButton r_radioButton2;
        private RadioButton r_radioButton3;
        private RadioButton r_radioButton4;
        private ColumnHeader colLetter;
        private ColumnHeader r_colName;
        private GroupBox r_groupBox1;
        private Label r_label4;
        private Label r_label5;
        private Label r_label6;
        private TextBox r_txtFilter;
        private Label lblColName;
        private Label lblColDataType;
        private Label lblColLabel;
        private Label lblColFormat;
        private Label r_label7;
        private Label r_label8;
        private Button btnPsetUp;
        private DataGridView dgvProperties;
        private Label label9;
        private ComboBox cmbModelspaceUnits;
        private DataGridView dgvDisciplines;
        private CheckBox chkUseMatchlinesPaper;
        private CheckBox chkUseMcinPaper;
        private CheckBox chkUseMatchlinesModel;
        private CheckBox chkUseMcinModel;
        private CheckBox chkUseWipeOuts;
        private CheckBox chkMultipleTitleFrames;
        private Label lblVpGapError;
        private Label g_label4;
        private Label g_label3;
        private Label label12;
        private Label label11;
        private Label label10;
        private Label g_label2;
        private Label g_label8;
        private Label g_label7;
        private Label g_label6;
        private Label g_label5;
        private Label lblScaleDefaultError;
        private ComboBox cmbPaperspaceUnits;
        private ComboBox cmbSheetNumbering;
        private ComboBox cmbSheetGroup;
        private ComboBox cmbSheetSplit;
        private TextBox txtScaleDefault;
        private TextBox txtUsualScales;
        private TextBox txtVpGap;
        private TextBox txtPsetFilter;
        private Label label1;
        private Label label2;
        private Label label3;
        private Button btnRemove;
        private Button btnAdd;
        private ListView lvPsetType;
        private ColumnHeader colPsetType;
        private Button btnPsetTypeAdd;
        private Button btnPsetTypeRemove;
        private Label lblPsetName;
        private TextBox txtPsetName;
        private Label lblPsetDescription;
        private TextBox txtPsetDescription;
        private ListView lvAvailable;
        private DataGridViewImageColumn colSwatch;
        private DataGridViewTextBoxColumn colPattern;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewTextBoxColumn colColor;
        private Button btnPsetDown;
        private DataGridViewTextBoxColumn colVar;
        private DataGridViewTextBoxColumn pS_colName;
        private DataGridViewComboBoxColumn colType;
        private DataGridViewTextBoxColumn colDefault;
        private DataGridViewTextBoxColumn disName;
        private DataGridViewTextBoxColumn Suffix;
        private Button btnInstallPSets;
        private Button btnPsetsFromDwg;
        private Button btnOpenPsetManager;

        private System.ComponentModel.IContainer components = null;

        public MainFormSingle(IStyleApplier styleApplier = null)
        {
            _styleApplier = styleApplier;
            InitializeComponent();
            InitTabInfo();
            InitTabVerticalEstilo();
            InitTabLayers();
            InitTabLayerDomains();
            InitTabFormatos();
            InitPropertySetsTab();
            InitRawJsonTab();
            SetTitle();
            SetControlsEnabled(false);
        }

        // =========================================================================
        // TAB: INFO
        // =========================================================================

        private void InitTabInfo()
        {
            btnLoadOnline.Enabled  = false;
            btnApplyOnline.Enabled = false;
            SetCadFeaturesEnabled(_styleApplier != null);
            SetupCloudScopeRadios();
        }

        /// <summary>
        /// Cria os dois radio buttons "ElbeRel" / "User's" e os posiciona acima do
        /// botão Refresh (canto superior direito de lvOnline). Reutiliza o container
        /// pai do lvOnline — não desloca nada do layout existente.
        /// </summary>
        private void SetupCloudScopeRadios()
        {
            var container = lvOnline?.Parent;
            if (container == null) return;

            _rbCloudElberel = new System.Windows.Forms.RadioButton
            {
                Text    = "ElbeRel",
                AutoSize = true,
                Checked  = true,
                Location = new System.Drawing.Point(lvOnline.Right - 170, lvOnline.Top - 22)
            };
            _rbCloudUser = new System.Windows.Forms.RadioButton
            {
                Text     = "User's",
                AutoSize = true,
                Location = new System.Drawing.Point(lvOnline.Right - 85, lvOnline.Top - 22)
            };
            container.Controls.Add(_rbCloudElberel);
            container.Controls.Add(_rbCloudUser);
            _rbCloudElberel.BringToFront();
            _rbCloudUser.BringToFront();

            // Troca de escopo → recarrega a lista do escopo selecionado.
            EventHandler recarrega = (s, e) =>
            {
                if ((s as System.Windows.Forms.RadioButton)?.Checked == true)
                    btnRefresh_Click(null, null);
            };
            _rbCloudElberel.CheckedChanged += recarrega;
            _rbCloudUser.CheckedChanged   += recarrega;
        }

        // =========================================================================
        // TAB: VERTICAL ESTILO
        // =========================================================================

        private void InitTabVerticalEstilo()
        {
            cmbPlacaEstilo.Items.AddRange(new object[]
            {
                "ParalelaAoEixo_LinhaSuporteQuebrada",
                "ParalelaAoEixo_LinhaSuporteDireta",
                "PerpendicularAoEixo"
            });

            cmbPosicaoPlacaRemover.Items.AddRange(new object[] { "Detect", "AtLeft", "AtRigth", "Below", "Above" });

            cmbRemoverStyle.Items.AddRange(new object[] { "XShapedGray", "GrayShaded", "Normal" });
            cmbManterStyle.Items.AddRange(new object[]  { "GrayShaded", "XShapedGray", "Normal" });

            vE_colAcaoStyle.Items.AddRange(PlacaEstilos);

            vE_dgvAcaoStyles.DataError += (s, e) => { e.ThrowException = false; };
        }

        // =========================================================================
        // TAB: LAYERS
        // =========================================================================

        private void InitTabLayers()
        {
            l_dgv.DataError += (s, e) => { e.ThrowException = false; };
        }

        // =========================================================================
        // TAB: LAYER DOMAINS
        // =========================================================================

        private void InitTabLayerDomains()
        {
            lD_dgv.ShowCellToolTips     = true;
            lD_dgv.CellDoubleClick     += lD_Dgv_CellDoubleClick;
            if (lD_dgv.Columns["colColor"] != null) lD_dgv.Columns["colColor"].Visible = false;
        }

        // =========================================================================
        // TAB: FORMATOS
        // =========================================================================

        private void InitTabFormatos()
        {
            UpdatePickButtonsState();

            // Double-click no label "Usual Scales" (g_label8) lança um erro de teste —
            // exercita o caminho de erro do ElbeRelError.Guard.
            g_label8.DoubleClick += (s, e) => ElbeRel.Core.Diagnostics.ElbeRelError.Guard(() =>
            {
                throw new InvalidOperationException(
                    "Intentional error from the Usual Scales label — form error path (ElbeRelError.Guard).");
            }, "MainFormSingle.UsualScales");
        }

        // =========================================================================
        // MAIN FORM LIFECYCLE
        // =========================================================================

        private void MainFormSingle_Load(object sender, EventArgs e)
        {
            // Fallback: garante as regras de botao.
            try { ElbeRel.Ui.ElbeRelForm.GuardButtons(this); } catch { }
            btnRefresh_Click(null, null);
        }

        private void txtMigrateSource_TextChanged(object sender, EventArgs e)
            => UpdateMigrateButton();

        // =========================================================================
        // TAB: INFO — populate / collect / validate
        // =========================================================================

        public void PopulateInfo(CapStyle style)
        {
            txtName.Text     = style.Name     ?? "";
            txtComments.Text = style.Comments ?? "";
        }

        public void CollectInfo(CapStyle style)
        {
            style.Name     = txtName.Text.Trim();
            style.Comments = txtComments.Text.Trim();
        }

        public bool ValidateInfo()
        {
            if (string.IsNullOrWhiteSpace(txtName.Text))
            {
                lblNameError.Text    = "Style name is required.";
                lblNameError.Visible = true;
                txtName.BackColor    = System.Drawing.Color.MistyRose;
                return false;
            }
            lblNameError.Visible = false;
            txtName.BackColor    = System.Drawing.SystemColors.Window;
            return true;
        }

        private void btnRefresh_Click(object sender, EventArgs e)
        {
            lvOnline.Items.Clear();
            btnRefresh.Enabled = false;
            btnLoadOnline.Enabled = false;
            btnRefresh.Text = "Loading...";

            var result = _onlineService.GetList(CloudScope);

            btnRefresh.Enabled = true;
            btnRefresh.Text    = "Refresh";

            if (!result.Success)
            {
                MessageBox.Show(
                    string.Join(Environment.NewLine, result.Errors),
                    "Could not load list",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning);
                return;
            }

            _onlineFull = result.Value.ToList();
            txtOnlineFilter.Clear();
            foreach (var name in _onlineFull)
                lvOnline.Items.Add(new ListViewItem(name));
        }

        private void lvOnline_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool has = lvOnline.SelectedItems.Count > 0;
            btnLoadOnline.Enabled  = has;
            btnApplyOnline.Enabled = has && _styleApplier != null;
            if (has) txtMigrateSource.Text = lvOnline.SelectedItems[0].Text;
            UpdateMigrateButton();
        }

        private void btnLoadOnline_Click(object sender, EventArgs e)
        {
            if (lvOnline.SelectedItems.Count == 0) return;
            var name = lvOnline.SelectedItems[0].Text;
            Info_LoadOnlineRequested(name);
        }

        private void txtName_TextChanged_1(object sender, EventArgs e)
        {
            lblNameError.Visible = false;
            txtName.BackColor    = System.Drawing.SystemColors.Window;
            i_RaiseChanged();
        }

        private void txtComments_TextChanged_1(object sender, EventArgs e)
            => i_RaiseChanged();

        private void i_RaiseChanged()
            => OnTabDataChanged();

        private void buttonMigrate_Click(object sender, EventArgs e)
        {
            var name = txtMigrateSource.Text.Trim();
            if (string.IsNullOrEmpty(name)) return;
            Info_MigrateRequested(name);
        }

        public void TriggerMigrate()
        {
            var name = txtMigrateSource.Text.Trim();
            if (string.IsNullOrEmpty(name)) return;
            Info_MigrateRequested(name);
        }

        public void SetCadFeaturesEnabled(bool enabled)
        {
            btnApplyOnline.Enabled = false;
            buttonMigrate.Enabled  = true;
        }

        private void btnApplyOnline_Click(object sender, EventArgs e)
        {
            if (lvOnline.SelectedItems.Count == 0) return;
            var name = lvOnline.SelectedItems[0].Text;
            Info_ApplyOnlineRequested(name);
        }

        private void btnMigrateSource_Click(object sender, EventArgs e)
        {
            using (var dlg = new OpenFileDialog
            {
                Title  = "Select source style",
                Filter = "CapStyle files (*.capstyle)|*.capstyle|All files (*.*)|*.*"
            })
            {
                if (dlg.ShowDialog() != DialogResult.OK) return;
                txtMigrateSource.Text = dlg.FileName;
                UpdateMigrateButton();
            }
        }

        private void UpdateMigrateButton()
        {
            buttonMigrate.Enabled = !string.IsNullOrWhiteSpace(txtMigrateSource.Text);
        }

        // ── Cloud list filter ──

        private void txtOnlineFilter_TextChanged(object sender, EventArgs e)
        {
            var filter = txtOnlineFilter.Text.Trim().ToLower();
            lvOnline.Items.Clear();

            var shown = string.IsNullOrEmpty(filter)
                ? _onlineFull
                : _onlineFull.Where(n => n.ToLower().Contains(filter)).ToList();

            foreach (var name in shown)
                lvOnline.Items.Add(new ListViewItem(name));
        }

        private void txtOnlineFilter_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Escape)
                txtOnlineFilter.Clear();
        }

        private void i_label3_Click(object sender, EventArgs e)
        {
            if (DevModeDesktop.IsDev)
                ElbeRelDialog.ShowOk(ElbeRel.Resources.Strings.btnSave, "", ElbeRelDialog.DialogType.Info);
        }
    }
}
