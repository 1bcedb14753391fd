/*
 * Holds the shared, read-at-startup tables for the MainFormSingle form: style names, placa
 * attribute tags with their prompts, layer definitions, one column schema per report, a map from
 * pset block markers to reports, and the colours and name check that go with them. Every member is
 * a public static field filled by its initializer when the type is first used, so one copy is
 * shared by every form instance. The lists, dictionaries and arrays stay mutable, so a change made
 * through one reference is seen by every other reader. The pset keys in PsetMap are the same block
 * markers named in the comments above the HorizontalManual, Segurança and Tachas reports in
 * ReportCatalogue, and each key points at one of those reports together with the column-name
 * prefixes it supplies.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;
using Drawing = System.Drawing;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Application = System.Windows.Forms.Application;
using DataTable = System.Data.DataTable;

namespace ElbeRel.Core.Styles
{
    public partial class MainFormSingle : Form
    {
        /// <summary>
        /// Ordered list of 17 style names; a position in the array is a stable index only while no
        /// entry is inserted or moved ahead of it. The array is public and not readonly, so both
        /// the reference and its elements can be replaced by any caller. Names are plain strings,
        /// matched by nothing in this file, so adding a style here only makes the name available
        /// and does not define how it looks.
        /// </summary>
        public static string[] PlacaEstilos =
        {
                "Normal",
                "GrayShaded",
                "BlackAndWhite",
                "XShaped",
                "XShapedGray",
                "ColorLigthen",
                "OuterShape",
                "GrayAndWhite",
                "DeleteHatch",
                "BlackAndWhiteInverted",
                "BlueShaded",
                "CodeInBody",
                "CodeInBodyBox",
                "CodeInBodyOffset",
                "CodeInBodyTicks",
                "GrayShadedOuter",
                "Ticks",
        };
        /// <summary>
        /// Static, so the last chosen folder is remembered across all MainFormSingle instances for
        /// the life of the process and is lost on restart. It starts as null, and that is its value
        /// until something assigns it, so any reader must handle null on first use.
        /// </summary>
        static string _lastSaveFolder = null;

        /// <summary>
        /// Catalogue of 26 placa attributes, each pairing a Tag with a user Prompt. All tags start
        /// with "PLACA_" and no two are equal, so the tag, not the prompt, identifies an entry.
        /// Only seven entries set DataType: "Area" for PLACA_AREA, "String" for PLACA_DIM and
        /// PLACA_DIM_AREA, "FilePath" for PLACA_FOTO, "GeographicCoordinate" for PLACA_LAT and
        /// PLACA_LON, and "Km" for PLACA_KM. The rest keep whatever default PlacaAttribute gives.
        /// The list order is not grouped by meaning (PLACA_X comes after PLACA_LAT_LON), so code
        /// that needs a given attribute should look it up by tag, not by position.
        /// </summary>
        public static List<PlacaAttribute> MasterCatalogue = new List<PlacaAttribute>()
        {
             new PlacaAttribute()
             {
                 // PLACA_ACAO and PLACA_ACAO_DNIT carry the same prompt "Placa Ação?", so a user
                 // shown only prompts cannot tell them apart. Any lookup must use Tag to pick the
                 // right one.
                 Tag = "PLACA_ACAO",
                 Prompt = "Placa Ação?",
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_ACAO_DNIT",
                 Prompt = "Placa Ação?",
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_COD",
                 Prompt = "Código placa?",
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_CODIGO_DNIT",
                 Prompt = "Código DNIT?",
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_Y",
                 Prompt = "Coordenada y",
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_X_Y",
                 Prompt = "Coordenada x,y",
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_EST",
                 Prompt = "Estaca?",
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_AREA",
                 Prompt = "Área?",
                 DataType = "Area"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_DIM",
                 Prompt = "Dimensões?",
                 DataType = "String"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_DIM_AREA",
                 Prompt = "Dimensões e área?",
                 DataType = "String"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_ACESSO",
                 Prompt = "Acesso?"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_MAT",
                 Prompt = "Material"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_PEL",
                 Prompt = "Película?"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_SUP_MAT",
                 Prompt = "Material suporte?"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_SUP_H",
                 Prompt = "Altura suporte?"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_SUP_QTD",
                 Prompt = "Qtd suporte?"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_FOTO",
                 Prompt = "Caminho foto?",
                 DataType = "FilePath"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_EXTRA_NOTES",
                 Prompt = "Notas?"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_LAT",
                 Prompt = "Latitude?",
                 DataType = "GeographicCoordinate"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_LON",
                 Prompt = "Longitude?",
                 DataType = "GeographicCoordinate"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_LAT_LON",
                 Prompt = "Latitude,Longitude"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_X",
                 Prompt = "Coordenada x"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_KM",
                 Prompt = "Placa Km",
                 DataType = "Km"
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_NORTE",
                 Prompt = "Coordenada N",
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_ESTE",
                 Prompt = "Coordenada E",
             },
             new PlacaAttribute()
             {
                 Tag = "PLACA_EIXO",
                 Prompt = "Eixo"
             },
        };

        /// <summary>
        /// Opaque orange-brown (red 180, green 100, blue 0; the three-argument FromArgb sets alpha
        /// to 255). It has the same RGB as CustomColumnColor, so the two read as one colour even
        /// though they are separate fields and can be changed independently.
        /// </summary>
        public static Color CustomAttributeColor = Color.FromArgb(180, 100, 0);
        /// <summary>
        /// The character class matches any single one of &lt; &gt; / \ " &amp; : ; ? * | = or a
        /// single quote. In the verbatim string, "" is one double quote and \\ is a regex-escaped
        /// backslash. The pattern is not anchored, so IsMatch is true if the character appears
        /// anywhere: "SINA/VERT" matches on "/", while "SINA_VERT", "TESTE2" or "A-B C" do not,
        /// since underscore, digits, hyphen and space are outside the class. Every CapVar in
        /// LayerCatalogue uses only upper-case letters, digits and underscores, so none of them
        /// match.
        /// </summary>
        public static Regex InvalidLayerChars = new Regex(@"[<>/\\""&:;?*|=']");

        /// <summary>
        /// Very light grey (240, 240, 240), fully opaque. It is kept distinct from
        /// ColorDomainOverride and ColorNormal so the three cell states can be told apart on
        /// screen.
        /// </summary>
        public static Color ColorDomainDerived = Color.FromArgb(240, 240, 240);
        /// <summary>
        /// Pale yellow (255, 250, 205), the same RGB as the named colour LemonChiffon, fully
        /// opaque. It is the only one of the three state colours with a warm tint.
        /// </summary>
        public static Color ColorDomainOverride = Color.FromArgb(255, 250, 205);
        /// <summary>
        /// Taken from the system Window colour rather than a fixed RGB, so it follows the user's
        /// Windows colour scheme. It is the one state colour here that is not hard-coded.
        /// </summary>
        public static Color ColorNormal = SystemColors.Window;

        /// <summary>
        /// Catalogue of 27 layer definitions keyed by CapVar. Only four have Plotable = false:
        /// EIXO, VP, VIEWPORT and FOLHA. Linetype is "Continuous" except for the DEF_* entries
        /// ("DEFENSA") and the BARREIRA_* entries ("BARREIRA"), which share one pattern per family.
        /// The implant/keep/remove triples of those two families share ColorRaw values 150/2/10,
        /// while SINA_VERT_IMP/MAN/REM use 5/2/1. Every ColorRaw lies between 1 and 255. Several
        /// entries repeat a Description (VP and VIEWPORT; CONCRETO, TESTE and TESTE2), so
        /// Description cannot serve as a key. The list is plain mutable data with no uniqueness
        /// check, so a duplicate CapVar is accepted silently.
        /// </summary>
        public static List<LayerEntry> LayerCatalogue = new List<LayerEntry>()
        {
            new LayerEntry() { CapVar="SINA_HOR_BR_MANUAL", ColorRaw=255, Plotable=true, Linetype="Continuous", Description="Sinalização horizontal: branca, execução manual" },
            new LayerEntry() { CapVar="SINA_HOR_AM_MANUAL", ColorRaw=40, Plotable=true, Linetype="Continuous", Description="Sinalização horizontal: amarela, execução manual" },
            new LayerEntry() { CapVar="SINA_VERT_IMP", ColorRaw=5, Plotable=true, Linetype="Continuous", Description="Sinalização vertical implantar" },
            new LayerEntry() { CapVar="SINA_VERT_MAN", ColorRaw=2, Plotable=true, Linetype="Continuous", Description="Sinalização vertical manter" },
            new LayerEntry() { CapVar="SINA_VERT_REM", ColorRaw=1, Plotable=true, Linetype="Continuous", Description="Sinalização vertical remover" },
            new LayerEntry() { CapVar="INFO", ColorRaw=2, Plotable=true, Linetype="Continuous", Description="Informação" },
            new LayerEntry() { CapVar="TALUDE", ColorRaw=45, Plotable=true, Linetype="Continuous", Description="Talude" },
            new LayerEntry() { CapVar="EIXO", ColorRaw=6, Plotable=false, Linetype="Continuous", Description="Eixo" },
            new LayerEntry() { CapVar="VP", ColorRaw=6, Plotable=false, Linetype="Continuous", Description="Elementos plotáveis: viewport" },
            new LayerEntry() { CapVar="VIEWPORT", ColorRaw=6, Plotable=false, Linetype="Continuous", Description="Elementos plotáveis: viewport" },
            new LayerEntry() { CapVar="FOLHA", ColorRaw=6, Plotable=false, Linetype="Continuous", Description="Representação formato em model space" },
            new LayerEntry() { CapVar="ESTACA", ColorRaw=5, Plotable=true, Linetype="Continuous", Description="Estaca" },
            new LayerEntry() { CapVar="FORMATO", ColorRaw=6, Plotable=true, Linetype="Continuous", Description="Formato em paper space" },
            new LayerEntry() { CapVar="CANTEIRO", ColorRaw=97, Plotable=true, Linetype="Continuous", Description="Canteiro central" },
            new LayerEntry() { CapVar="DEF_IMP", ColorRaw=150, Plotable=true, Linetype="DEFENSA", Description="Defensa a implantar" },
            new LayerEntry() { CapVar="DEF_MAN", ColorRaw=2, Plotable=true, Linetype="DEFENSA", Description="Defensa a manter" },
            new LayerEntry() { CapVar="DEF_REM", ColorRaw=10, Plotable=true, Linetype="DEFENSA", Description="Defensa a remover" },
            new LayerEntry() { CapVar="PISTA", ColorRaw=252, Plotable=true, Linetype="Continuous", Description="Leito carroçável" },
            new LayerEntry() { CapVar="PONTE", ColorRaw=251, Plotable=true, Linetype="Continuous", Description="Elementos de via: ponte genérica" },
            new LayerEntry() { CapVar="PONTE_ASFALTADA", ColorRaw=251, Plotable=true, Linetype="Continuous", Description="Elementos de via: ponte asfaltada" },
            new LayerEntry() { CapVar="BARREIRA_IMP", ColorRaw=150, Plotable=true, Linetype="BARREIRA", Description="Barreira a implantar" },
            new LayerEntry() { CapVar="BARREIRA_MAN", ColorRaw=2, Plotable=true, Linetype="BARREIRA", Description="Barreira a manter" },
            new LayerEntry() { CapVar="BARREIRA_REM", ColorRaw=10, Plotable=true, Linetype="BARREIRA", Description="Barreira a remover" },
            new LayerEntry() { CapVar="ACOSTA", ColorRaw=253, Plotable=true, Linetype="Continuous", Description="Acostamento" },
            new LayerEntry() { CapVar="CONCRETO", ColorRaw=253, Plotable=true, Linetype="Continuous", Description="Elementos em concreto" },
            new LayerEntry() { CapVar="TESTE", ColorRaw=253, Plotable=true, Linetype="Continuous", Description="Elementos em concreto" },
            new LayerEntry() { CapVar="TESTE2", ColorRaw=253, Plotable=true, Linetype="Continuous", Description="Elementos em concreto" },
        };

        #region [props]

        /// <summary>
        /// Column schema per report, keyed by report name, with seven reports: Vertical,
        /// Horizontal, HorizontalManual, Segurança, Tachas, Porticos and CurvasTratamento. The
        /// dictionary uses the default ordinal, case-sensitive string comparer, so "Segurança" must
        /// be matched with its cedilla and exact case. The collection initializer calls Add, so a
        /// repeated key throws while the static fields are initialized, and the whole class then
        /// fails to load. Each list keeps its listed order. DataType values used are text,
        /// filepath, datetime, real, area, km, geographic, geographic_pair and integer. Format is
        /// set only for real and area ("0.00"), km ("0+000") and geographic ("0.000000"). Read as a
        /// .NET custom numeric format, "0+000" turns 12345 into "12+345" and 850 into "0+850",
        /// because '+' is a literal.
        /// </summary>
        public static Dictionary<string, List<ColumnDefinition>> ReportCatalogue = new Dictionary<string, List<ColumnDefinition>>()
        {
            {
                //Placa simples
                "Vertical",
                new List<ColumnDefinition>()
                {
                    new ColumnDefinition() { Name = "figura", DataType = "text", Label = "Figura" },
                    new ColumnDefinition() { Name = "placa.acao", DataType = "text", Label = "Ação" },
                    new ColumnDefinition() { Name = "placa.bloco.cad.id", DataType = "text", Label = "CAD ID" },
                    new ColumnDefinition() { Name = "sys.filename", DataType = "filepath", Label = "Ficheiro" },
                    new ColumnDefinition() { Name = "sys.filepath", DataType = "filepath", Label = "Caminho" },
                    new ColumnDefinition() { Name = "sys.pc", DataType = "text", Label = "PC" },
                    new ColumnDefinition() { Name = "sys.user", DataType = "text", Label = "Utilizador" },
                    new ColumnDefinition() { Name = "sys.datetime", DataType = "datetime", Label = "Data/Hora" },
                    new ColumnDefinition() { Name = "eixo.nome", DataType = "text", Label = "Eixo" },
                    new ColumnDefinition() { Name = "projeto", DataType = "text", Label = "Projeto" },
                    new ColumnDefinition() { Name = "placa.codigo_dnit", DataType = "text", Label = "Código DNIT" },
                    new ColumnDefinition() { Name = "placa.codigo", DataType = "text", Label = "Código" },
                    new ColumnDefinition() { Name = "placa.tipo", DataType = "text", Label = "Tipo" },
                    new ColumnDefinition() { Name = "placa.conteudo", DataType = "text", Label = "Conteúdo" },
                    new ColumnDefinition() { Name = "placa.bloco.nome", DataType = "text", Label = "Bloco" },
                    new ColumnDefinition() { Name = "placa.bloco.layer", DataType = "text", Label = "Layer" },
                    new ColumnDefinition() { Name = "placa.posicao", DataType = "text", Label = "Posição" },
                    new ColumnDefinition() { Name = "placa.substrato.material", DataType = "text", Label = "Material Substrato" },
                    new ColumnDefinition() { Name = "placa.substrato.pelicula", DataType = "text", Label = "Película Substrato" },
                    new ColumnDefinition() { Name = "placa.substrato.cor", DataType = "text", Label = "Cor Substrato" },
                    new ColumnDefinition() { Name = "placa.orla.cor", DataType = "text", Label = "Cor Orla" },
                    new ColumnDefinition() { Name = "placa.orla.pelicula", DataType = "text", Label = "Película Orla" },
                    new ColumnDefinition() { Name = "placa.si", DataType = "text", Label = "SI" },
                    new ColumnDefinition() { Name = "placa.dimensoes", DataType = "text", Label = "Dimensões" },
                    new ColumnDefinition() { Name = "placa.dimensoes_calculado", DataType = "text", Label = "Dimensões Calc." },
                    new ColumnDefinition() { Name = "placa.largura", DataType = "real", Label = "Largura", Format = "0.00" },
                    new ColumnDefinition() { Name = "placa.largura_calculado", DataType = "real", Label = "Largura Calc.", Format = "0.00" },
                    new ColumnDefinition() { Name = "placa.altura", DataType = "real", Label = "Altura", Format = "0.00" },
                    new ColumnDefinition() { Name = "placa.altura_calculado", DataType = "real", Label = "Altura Calc.", Format = "0.00" },
                    new ColumnDefinition() { Name = "placa.area", DataType = "area", Label = "Área", Format = "0.00" },
                    new ColumnDefinition() { Name = "placa.area_calculado", DataType = "area", Label = "Área Calc.", Format = "0.00" },
                    new ColumnDefinition() { Name = "pos.km", DataType = "km", Label = "Km", Format = "0+000" },
                    new ColumnDefinition() { Name = "pos.km_calculado", DataType = "km", Label = "Km Calc.", Format = "0+000" },
                    new ColumnDefinition() { Name = "pos.estaca", DataType = "text", Label = "Estaca" },
                    new ColumnDefinition() { Name = "pos.lat", DataType = "geographic", Label = "Latitude", Format = "0.000000" },
                    new ColumnDefinition() { Name = "pos.lon", DataType = "geographic", Label = "Longitude", Format = "0.000000" },
                    new ColumnDefinition() { Name = "pos.xy", DataType = "geographic_pair", Label = "X,Y" },
                    new ColumnDefinition() { Name = "pos.lat_lon", DataType = "geographic_pair", Label = "Lat,Lon" },
                    new ColumnDefinition() { Name = "pos.x", DataType = "real", Label = "X", Format = "0.00" },
                    new ColumnDefinition() { Name = "pos.y", DataType = "real", Label = "Y", Format = "0.00" },
                    new ColumnDefinition() { Name = "prancha", DataType = "text", Label = "Prancha" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada", DataType = "integer", Label = "Vel. Reg." },
                    new ColumnDefinition() { Name = "eixo.velocidade.diretriz", DataType = "integer", Label = "Vel. Diretriz" },
                    new ColumnDefinition() { Name = "eixo.pista.nome", DataType = "text", Label = "Pista" },
                    new ColumnDefinition() { Name = "eixo.pista.lado", DataType = "text", Label = "Lado Pista" },
                    new ColumnDefinition() { Name = "eixo.viario.nome", DataType = "text", Label = "Via" },
                    new ColumnDefinition() { Name = "eixo.viario.sentido", DataType = "text", Label = "Sentido" },
                    new ColumnDefinition() { Name = "eixo.viario.index", DataType = "integer", Label = "Índice Via" },
                    new ColumnDefinition() { Name = "metodo_aquisicao", DataType = "text", Label = "Método Aquisição" },
                    new ColumnDefinition() { Name = "suporte.tipo", DataType = "text", Label = "Tipo Suporte" },
                    new ColumnDefinition() { Name = "suporte.quantidade", DataType = "integer", Label = "Qtd Suporte" },
                    new ColumnDefinition() { Name = "suporte.comprimento", DataType = "real", Label = "Comprimento Suporte", Format = "0.00" },
                    new ColumnDefinition() { Name = "suporte.altura", DataType = "real", Label = "Altura Suporte", Format = "0.00" },
                    new ColumnDefinition() { Name = "suporte.secao", DataType = "text", Label = "Seção Suporte" },
                    new ColumnDefinition() { Name = "suporte.material", DataType = "text", Label = "Material Suporte" },
                    new ColumnDefinition() { Name = "suporte.descricao", DataType = "text", Label = "Descrição Suporte" },
                    new ColumnDefinition() { Name = "suporte.acao", DataType = "text", Label = "Ação Suporte" },
                    new ColumnDefinition() { Name = "suporte.bloco.cad.id", DataType = "text", Label = "CAD ID Suporte" },
                    new ColumnDefinition() { Name = "suporte.bloco.layer", DataType = "text", Label = "Layer Suporte" },
                    new ColumnDefinition() { Name = "conjunto.placa.cad.id", DataType = "text", Label = "CAD ID Conjunto Placa" },
                    new ColumnDefinition() { Name = "conjunto.suporte.cad.id", DataType = "text", Label = "CAD ID Conjunto Suporte" },
                    new ColumnDefinition() { Name = "conjunto.placa.codigo", DataType = "text", Label = "Código Conjunto" },
                }
            },

            {
                //Horizontal manual
                "Horizontal",
                new List<ColumnDefinition>()
                {
                    new ColumnDefinition() { Name = "figura", DataType = "text", Label = "Figura" },
                    new ColumnDefinition() { Name = "eixo.nome", DataType = "text", Label = "Eixo" },
                    new ColumnDefinition() { Name = "SNV", DataType = "text", Label = "SNV" },
                    new ColumnDefinition() { Name = "SNV.descricao", DataType = "text", Label = "SNV Descrição" },
                    new ColumnDefinition() { Name = "hor.tipo", DataType = "text", Label = "Tipo" },
                    new ColumnDefinition() { Name = "hor.posicao", DataType = "text", Label = "Posição" },
                    new ColumnDefinition() { Name = "hor.posicao.real", DataType = "text", Label = "Posição Real" },
                    new ColumnDefinition() { Name = "hor.largura", DataType = "real", Label = "Largura", Format = "0.00" },
                    new ColumnDefinition() { Name = "hor.comprimento", DataType = "real", Label = "Comprimento", Format = "0.00" },
                    new ColumnDefinition() { Name = "hor.comprimento_entidade", DataType = "real", Label = "Comprimento Ent.", Format = "0.00" },
                    new ColumnDefinition() { Name = "hor.area.linear", DataType = "area", Label = "Área Linear", Format = "0.00" },
                    new ColumnDefinition() { Name = "hor.descricao", DataType = "text", Label = "Descrição" },
                    new ColumnDefinition() { Name = "hor.layer.normalizado", DataType = "text", Label = "Layer Normalizado" },
                    new ColumnDefinition() { Name = "hor.layer.original", DataType = "text", Label = "Layer Original" },
                    new ColumnDefinition() { Name = "hor.fator", DataType = "real", Label = "Fator", Format = "0.00" },
                    new ColumnDefinition() { Name = "hor.cor", DataType = "text", Label = "Cor" },
                    new ColumnDefinition() { Name = "hor.cad.cor", DataType = "text", Label = "Cor CAD" },
                    new ColumnDefinition() { Name = "hor.traco", DataType = "real", Label = "Traço", Format = "0.00" },
                    new ColumnDefinition() { Name = "hor.espacamento", DataType = "real", Label = "Espaçamento", Format = "0.00" },
                    new ColumnDefinition() { Name = "hor.traco_espacamento", DataType = "text", Label = "Traço/Espaçamento" },
                    new ColumnDefinition() { Name = "hor.pintura.material", DataType = "text", Label = "Material Pintura" },
                    new ColumnDefinition() { Name = "hor.espessura", DataType = "real", Label = "Espessura", Format = "0.00" },
                    new ColumnDefinition() { Name = "hor.linetype", DataType = "text", Label = "Tipo Linha" },
                    new ColumnDefinition() { Name = "hor.cadencia", DataType = "real", Label = "Cadência", Format = "0.00" },
                    new ColumnDefinition() { Name = "hor.quantidade", DataType = "integer", Label = "Quantidade" },
                    new ColumnDefinition() { Name = "hor.acao", DataType = "text", Label = "Ação" },
                    new ColumnDefinition() { Name = "hor.tacha.material", DataType = "text", Label = "Material Tacha" },
                    new ColumnDefinition() { Name = "hor.tacha.refletividade", DataType = "text", Label = "Refletividade Tacha" },
                    new ColumnDefinition() { Name = "hor.baliza", DataType = "text", Label = "Baliza" },
                    new ColumnDefinition() { Name = "block.name", DataType = "text", Label = "Bloco" },
                    new ColumnDefinition() { Name = "tacha", DataType = "integer", Label = "Tacha" },
                    new ColumnDefinition() { Name = "tachão", DataType = "integer", Label = "Tachão" },
                    new ColumnDefinition() { Name = "balizador", DataType = "integer", Label = "Balizador" },
                    new ColumnDefinition() { Name = "cone", DataType = "integer", Label = "Cone" },
                    new ColumnDefinition() { Name = "super cone", DataType = "integer", Label = "Super Cone" },
                    new ColumnDefinition() { Name = "pos.km.inicial", DataType = "km", Label = "Km Inicial", Format = "0+000" },
                    new ColumnDefinition() { Name = "pos.km.final", DataType = "km", Label = "Km Final", Format = "0+000" },
                    new ColumnDefinition() { Name = "pos.lat.inicial", DataType = "geographic", Label = "Lat Inicial", Format = "0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.inicial", DataType = "geographic", Label = "Lon Inicial", Format = "0.000000" },
                    new ColumnDefinition() { Name = "pos.lat.final", DataType = "geographic", Label = "Lat Final", Format = "0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.final", DataType = "geographic", Label = "Lon Final", Format = "0.000000" },
                    new ColumnDefinition() { Name = "pos.x.inicial", DataType = "real", Label = "X Inicial", Format = "0.00" },
                    new ColumnDefinition() { Name = "pos.x.final", DataType = "real", Label = "X Final", Format = "0.00" },
                    new ColumnDefinition() { Name = "pos.y.inicial", DataType = "real", Label = "Y Inicial", Format = "0.00" },
                    new ColumnDefinition() { Name = "pos.y.final", DataType = "real", Label = "Y Final", Format = "0.00" },
                    new ColumnDefinition() { Name = "pos.estaca.inicial", DataType = "text", Label = "Estaca Inicial" },
                    new ColumnDefinition() { Name = "pos.estaca.final", DataType = "text", Label = "Estaca Final" },
                    new ColumnDefinition() { Name = "pos.ext_eixo.inicial", DataType = "real", Label = "Ext Eixo Inicial", Format = "0.00" },
                    new ColumnDefinition() { Name = "pos.ext_eixo.final", DataType = "real", Label = "Ext Eixo Final", Format = "0.00" },
                    new ColumnDefinition() { Name = "pos.prancha.inicial", DataType = "text", Label = "Prancha Inicial" },
                    new ColumnDefinition() { Name = "pos.prancha.final", DataType = "text", Label = "Prancha Final" },
                    new ColumnDefinition() { Name = "pos.segmento", DataType = "text", Label = "Segmento" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada.inicial", DataType = "integer", Label = "Vel. Reg. Inicial" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada.final", DataType = "integer", Label = "Vel. Reg. Final" },
                    new ColumnDefinition() { Name = "cad.id", DataType = "text", Label = "CAD ID" },
                    new ColumnDefinition() { Name = "sys.filename", DataType = "filepath", Label = "Ficheiro" },
                    new ColumnDefinition() { Name = "metodologia", DataType = "text", Label = "Metodologia" },
                }
            },

            {
                //Horizontal manual (BLOCOS)
                //Marcador de bloco: 
                // - pset.horizontal.faixa
                // - pset.horizontal.inscricao
                "HorizontalManual",
                new List<ColumnDefinition>()
                {
                    new ColumnDefinition() { Name = "figura",  DataType = "text", Label = "Figura" },
                    new ColumnDefinition() { Name = "hor.tipo", DataType = "text", Label = "Tipo" },
                    new ColumnDefinition() { Name = "hor.descricao", DataType = "text", Label = "Descrição" },
                    new ColumnDefinition() { Name = "hor.material", DataType = "text", Label = "Material" },
                    new ColumnDefinition() { Name = "hor.espessura", DataType = "real", Label = "Espessura", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.area", DataType = "area", Label = "Área", Format="0.00" },
                    new ColumnDefinition() {  Name = "hor.area.linear", DataType = "area", Label = "Área Linear", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.area.hachura", DataType = "area", Label = "Área Hachura", Format="0.00" },
                    new ColumnDefinition() {  Name = "hor.area.blocos", DataType = "area", Label = "Área Blocos", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.cor", DataType = "text", Label = "Cor" },
                    new ColumnDefinition() { Name = "hor.comprimento", DataType = "real", Label = "Comprimento", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.largura", DataType = "real", Label = "Largura", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.bloco", DataType = "text", Label = "Bloco" },
                    new ColumnDefinition() { Name = "hor.layer", DataType = "text", Label = "Layer" },
                    new ColumnDefinition() { Name = "hor.acao", DataType = "text", Label = "Ação" },
                    new ColumnDefinition() { Name = "hor.codigo", DataType = "text", Label = "Código" },
                    new ColumnDefinition() { Name = "hor.cadencia", DataType = "real", Label = "Cadência", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.lado", DataType = "text", Label = "Lado" },
                    new ColumnDefinition() { Name = "hor.tacha.material", DataType = "text", Label = "Material Tacha" },
                    new ColumnDefinition() { Name = "hor.tacha.cadencia", DataType = "real", Label = "Cadência Tacha", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.tacha.posicao", DataType = "text", Label = "Posição Tacha" },
                    new ColumnDefinition() { Name = "hor.tacha.corpo.refletivo", DataType = "text", Label = "Corpo Refletivo Tacha" },
                    new ColumnDefinition() { Name = "tacha", DataType = "integer", Label = "Tacha" },
                    new ColumnDefinition() { Name = "tachão", DataType = "integer", Label = "Tachão" },
                    new ColumnDefinition() { Name = "baliza", DataType = "integer", Label = "Baliza" },
                    new ColumnDefinition() { Name = "pos.km.centroide", DataType = "km", Label = "Km Centroide", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.km.inicial", DataType = "km", Label = "Km Inicial", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.km.final", DataType = "km", Label = "Km Final", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.lat.inicial", DataType = "geographic", Label = "Lat Inicial", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.inicial", DataType = "geographic", Label = "Lon Inicial", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lat.final", DataType = "geographic", Label = "Lat Final", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.final", DataType = "geographic", Label = "Lon Final", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.x.centroide", DataType = "real", Label = "X Centroide", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.y.centroide", DataType = "real", Label = "Y Centroide", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.x.inicial", DataType = "real", Label = "X Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.y.inicial", DataType = "real", Label = "Y Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.x.final", DataType = "real", Label = "X Final", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.y.final", DataType = "real", Label = "Y Final", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.estaca.centroide", DataType = "text", Label = "Estaca Centroide" },
                    new ColumnDefinition() { Name = "pos.estaca.inicial", DataType = "text", Label = "Estaca Inicial" },
                    new ColumnDefinition() { Name = "pos.estaca.final", DataType = "text", Label = "Estaca Final" },
                    new ColumnDefinition() { Name = "pos.prancha.centroide", DataType = "text", Label = "Prancha Centroide" },
                    new ColumnDefinition() { Name = "pos.prancha.inicial", DataType = "text", Label = "Prancha Inicial" },
                    new ColumnDefinition() { Name = "pos.prancha.final", DataType = "text", Label = "Prancha Final" },
                    new ColumnDefinition() { Name = "pos.segmento", DataType = "text", Label = "Segmento" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada.centroide", DataType = "integer", Label = "Vel. Reg. Centroide" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada.inicial", DataType = "integer", Label = "Vel. Reg. Inicial" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada.final", DataType = "integer", Label = "Vel. Reg. Final" },
                    new ColumnDefinition() { Name = "eixo.nome", DataType = "text", Label = "Eixo" },
                    new ColumnDefinition() { Name = "metodo_aquisicao", DataType = "text", Label = "Método Aquisição" },
                    new ColumnDefinition() { Name = "grupo_originario", DataType = "text", Label = "Grupo Originário" },
                    new ColumnDefinition() { Name = "cad.id", DataType = "text", Label = "CAD ID" },
                    new ColumnDefinition() { Name = "sys.filename", DataType = "filepath", Label = "Ficheiro" },
                }
            },

            {
                //Defesas
                //Marcador de bloco: 
                // - pset.seguranca.defensa.corpo
                // - pset.seguranca.defensa.terminal
                // - pset.seguranca.barreira
                "Segurança",
                new List<ColumnDefinition>()
                {
                    new ColumnDefinition() { Name = "def.tipo", DataType = "text", Label = "Tipo" },
                    new ColumnDefinition() { Name = "def.material", DataType = "text", Label = "Material" },
                    new ColumnDefinition() { Name = "def.postes", DataType = "text", Label = "Postes" },
                    new ColumnDefinition() { Name = "pos.km", DataType = "km", Label = "Km", Format="0+000" },
                    new ColumnDefinition() { Name = "def.tramo", DataType = "text", Label = "Tramo" },
                    new ColumnDefinition() { Name = "def.funcao", DataType = "text", Label = "Função" },
                    new ColumnDefinition() { Name = "def.classificacao_area_escape", DataType = "text", Label = "Classif. Área Escape" },
                    new ColumnDefinition() { Name = "def.modelo", DataType = "text", Label = "Modelo" },
                    new ColumnDefinition() { Name = "def.lado", DataType = "text", Label = "Lado" },
                    new ColumnDefinition() { Name = "def.lado_eixo", DataType = "text", Label = "Lado Eixo" },
                    new ColumnDefinition() { Name = "def.terminal", DataType = "text", Label = "Terminal" },
                    new ColumnDefinition() { Name = "def.terminal.inicial", DataType = "text", Label = "Terminal Inicial" },
                    new ColumnDefinition() { Name = "def.terminal.final", DataType = "text", Label = "Terminal Final" },
                    new ColumnDefinition() { Name = "def.curva_ou_reta", DataType = "text", Label = "Curva/Reta" },
                    new ColumnDefinition() { Name = "def.raio", DataType = "real", Label = "Raio", Format="0.00" },
                    new ColumnDefinition() { Name = "def.decl_talude", DataType = "real", Label = "Decl. Talude", Format="0.00" },
                    new ColumnDefinition() { Name = "def.distancia.bordo_face", DataType = "real", Label = "Dist. Bordo/Face", Format="0.00" },
                    new ColumnDefinition() { Name = "def.distancia.face_obstaculo", DataType = "real", Label = "Dist. Face/Obs.", Format="0.00" },
                    new ColumnDefinition() { Name = "def.laminas", DataType = "integer", Label = "Lâminas" },
                    new ColumnDefinition() { Name = "def.prioridade", DataType = "text", Label = "Prioridade" },
                    new ColumnDefinition() { Name = "def.comprimento", DataType = "real", Label = "Comprimento", Format="0.00" },
                    new ColumnDefinition() { Name = "def.balizadores", DataType = "integer", Label = "Balizadores" },
                    new ColumnDefinition() { Name = "def.acao", DataType = "text", Label = "Ação" },
                    new ColumnDefinition() { Name = "def.terminal.inicial.acao", DataType = "text", Label = "Ação Terminal Inicial" },
                    new ColumnDefinition() { Name = "def.terminal.final.acao", DataType = "text", Label = "Ação Terminal Final" },
                    new ColumnDefinition() { Name = "def.layer", DataType = "text", Label = "Layer" },
                    new ColumnDefinition() { Name = "def.terminal.inicial.layer", DataType = "text", Label = "Layer Terminal Inicial" },
                    new ColumnDefinition() { Name = "def.terminal.final.layer", DataType = "text", Label = "Layer Terminal Final" },
                    new ColumnDefinition() { Name = "def.tat.entrada", DataType = "real", Label = "TAT Entrada", Format="0.00" },
                    new ColumnDefinition() { Name = "def.tat.saida", DataType = "real", Label = "TAT Saída", Format="0.00" },
                    new ColumnDefinition() { Name = "def.extensao_ancoragem", DataType = "real", Label = "Ext. Ancoragem", Format="0.00" },
                    new ColumnDefinition() { Name = "def.segmento.nome", DataType = "text", Label = "Segmento" },
                    new ColumnDefinition() { Name = "def.item", DataType = "text", Label = "Item" },
                    new ColumnDefinition() { Name = "pos.km.inicial", DataType = "km", Label = "Km Inicial", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.km.final", DataType = "km", Label = "Km Final", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.lat.inicial", DataType = "geographic", Label = "Lat Inicial", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.inicial", DataType = "geographic", Label = "Lon Inicial", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lat.final", DataType = "geographic", Label = "Lat Final", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.final", DataType = "geographic", Label = "Lon Final", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.x.inicial", DataType = "real", Label = "X Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.y.inicial", DataType = "real", Label = "Y Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.x.final", DataType = "real", Label = "X Final", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.y.final", DataType = "real", Label = "Y Final", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.estaca.inicial", DataType = "text", Label = "Estaca Inicial" },
                    new ColumnDefinition() { Name = "pos.estaca.final", DataType = "text", Label = "Estaca Final" },
                    new ColumnDefinition() { Name = "pos.prancha.inicial", DataType = "text", Label = "Prancha Inicial" },
                    new ColumnDefinition() { Name = "pos.prancha.final", DataType = "text", Label = "Prancha Final" },
                    new ColumnDefinition() { Name = "pos.segmento", DataType = "text", Label = "Segmento" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada.inicial", DataType = "integer", Label = "Vel. Reg. Inicial" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada.final", DataType = "integer", Label = "Vel. Reg. Final" },
                    new ColumnDefinition() { Name = "eixo.nome", DataType = "text", Label = "Eixo" },
                    new ColumnDefinition() { Name = "cad.id", DataType = "text", Label = "CAD ID" },
                    new ColumnDefinition() { Name = "def.terminal.inicial.cad.id", DataType = "text", Label = "CAD ID Terminal Inicial" },
                    new ColumnDefinition() { Name = "def.terminal.final.cad.id", DataType = "text", Label = "CAD ID Terminal Final" },
                    new ColumnDefinition() { Name = "def.terminal.inicial.prancha", DataType = "text", Label = "Prancha Terminal Inicial" },
                    new ColumnDefinition() { Name = "def.terminal.final.prancha", DataType = "text", Label = "Prancha Terminal Final" },
                }
            },

            {
                //Tachas
                //Marcador de bloco: pset.horizontal.tacha
                "Tachas",
                new List<ColumnDefinition>()
                {
                    new ColumnDefinition() { Name = "figura",  DataType = "text", Label = "Figura" },
                    new ColumnDefinition() { Name = "hor.lado", DataType = "text", Label = "Lado" },
                    new ColumnDefinition() { Name = "hor.descricao", DataType = "text", Label = "Descrição" },
                    new ColumnDefinition() { Name = "hor.tipo_dispositivo", DataType = "text", Label = "Tipo Dispositivo" },
                    new ColumnDefinition() { Name = "hor.comprimento", DataType = "real", Label = "Comprimento", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.comprimento_entidade", DataType = "real", Label = "Comprimento Ent.", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.cadencia", DataType = "real", Label = "Cadência", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.quantidade", DataType = "integer", Label = "Quantidade" },
                    new ColumnDefinition() { Name = "hor.cor", DataType = "text", Label = "Cor" },
                    new ColumnDefinition() { Name = "hor.cad.cor", DataType = "text", Label = "Cor CAD" },
                    new ColumnDefinition() { Name = "hor.refletividade", DataType = "text", Label = "Refletividade" },
                    new ColumnDefinition() { Name = "hor.linetype", DataType = "text", Label = "Tipo Linha" },
                    new ColumnDefinition() { Name = "hor.fator", DataType = "real", Label = "Fator", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.layer.normalizado", DataType = "text", Label = "Layer Normalizado" },
                    new ColumnDefinition() { Name = "hor.posicao.real", DataType = "text", Label = "Posição Real" },
                    new ColumnDefinition() { Name = "hor.acao", DataType = "text", Label = "Ação" },
                    new ColumnDefinition() { Name = "hor.bordo.direito", DataType = "real", Label = "Bordo Direito", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.bordo.esquerdo", DataType = "real", Label = "Bordo Esquerdo", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.bordo.eixo", DataType = "real", Label = "Bordo Eixo", Format="0.00" },
                    new ColumnDefinition() { Name = "hor.tacha.material", DataType = "text", Label = "Material Tacha" },
                    new ColumnDefinition() { Name = "hor.tacha.refletividade", DataType = "text", Label = "Refletividade Tacha" },
                    new ColumnDefinition() { Name = "hor.pintura.material", DataType = "text", Label = "Material Pintura" },
                    new ColumnDefinition() { Name = "tacha", DataType = "integer", Label = "Tacha" },
                    new ColumnDefinition() { Name = "tachão", DataType = "integer", Label = "Tachão" },
                    new ColumnDefinition() { Name = "balizador", DataType = "integer", Label = "Balizador" },
                    new ColumnDefinition() { Name = "cone", DataType = "integer", Label = "Cone" },
                    new ColumnDefinition() { Name = "super cone", DataType = "integer", Label = "Super Cone" },
                    new ColumnDefinition() { Name = "pos.km.inicial", DataType = "km", Label = "Km Inicial", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.km.final", DataType = "km", Label = "Km Final", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.lat.inicial", DataType = "geographic", Label = "Lat Inicial", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.inicial", DataType = "geographic", Label = "Lon Inicial", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lat.final", DataType = "geographic", Label = "Lat Final", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.final", DataType = "geographic", Label = "Lon Final", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.x.inicial", DataType = "real", Label = "X Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.x.final", DataType = "real", Label = "X Final", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.y.inicial", DataType = "real", Label = "Y Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.y.final", DataType = "real", Label = "Y Final", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.estaca.inicial", DataType = "text", Label = "Estaca Inicial" },
                    new ColumnDefinition() { Name = "pos.estaca.final", DataType = "text", Label = "Estaca Final" },
                    new ColumnDefinition() { Name = "pos.ext_eixo.inicial", DataType = "real", Label = "Ext Eixo Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.ext_eixo.final", DataType = "real", Label = "Ext Eixo Final", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.prancha.inicial", DataType = "text", Label = "Prancha Inicial" },
                    new ColumnDefinition() { Name = "pos.prancha.final", DataType = "text", Label = "Prancha Final" },
                    new ColumnDefinition() { Name = "pos.segmento", DataType = "text", Label = "Segmento" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada.inicial", DataType = "integer", Label = "Vel. Reg. Inicial" },
                    new ColumnDefinition() { Name = "eixo.velocidade.regulamentada.final", DataType = "integer", Label = "Vel. Reg. Final" },
                    new ColumnDefinition() { Name = "cad.id", DataType = "text", Label = "CAD ID" },
                    new ColumnDefinition() { Name = "sys.filename", DataType = "filepath", Label = "Ficheiro" },
                    new ColumnDefinition() { Name = "metodologia", DataType = "text", Label = "Metodologia" },

                }
            },
            {
                //Pórticos
                "Porticos",
                new List<ColumnDefinition>()
                {
                    new ColumnDefinition() { Name = "nr",  DataType = "integer", Label = "Nº" },
                    new ColumnDefinition() { Name = "pos.km", DataType = "km", Label = "Km", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.lat", DataType = "geographic", Label = "Latitude", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lon", DataType = "geographic", Label = "Longitude", Format="0.000000" },
                    new ColumnDefinition() { Name = "portico.tipo", DataType = "text", Label = "Tipo" },
                    new ColumnDefinition() { Name = "portico.vao.horizontal", DataType = "real", Label = "Vão Horizontal", Format="0.00" },
                    new ColumnDefinition() { Name = "portico.altura.livre", DataType = "real", Label = "Altura Livre", Format="0.00" },
                    new ColumnDefinition() { Name = "portico.defensas", DataType = "text", Label = "Defensas" },
                    new ColumnDefinition() { Name = "cad.id", DataType = "text", Label = "CAD ID" },
                }
            },
            {
                //Curvas de Tratamentos Convencionais
                "CurvasTratamento",
                new List<ColumnDefinition>()
                {
                    new ColumnDefinition() { Name = "nr",  DataType = "integer", Label = "Nº" },
                    new ColumnDefinition() { Name = "pos.km.inicial", DataType = "km", Label = "Km Inicial", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.km.final", DataType = "km", Label = "Km Final", Format="0+000" },
                    new ColumnDefinition() { Name = "pos.lat.inicial", DataType = "geographic", Label = "Lat Inicial", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.inicial", DataType = "geographic", Label = "Lon Inicial", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lat.final", DataType = "geographic", Label = "Lat Final", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.lon.final", DataType = "geographic", Label = "Lon Final", Format="0.000000" },
                    new ColumnDefinition() { Name = "pos.x.inicial", DataType = "real", Label = "X Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.y.inicial", DataType = "real", Label = "Y Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.x.final", DataType = "real", Label = "X Final", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.y.final", DataType = "real", Label = "Y Final", Format="0.00" },
                    new ColumnDefinition() { Name = "pos.xy.inicial", DataType = "geographic_pair", Label = "X,Y Inicial" },
                    new ColumnDefinition() { Name = "pos.xy.final", DataType = "geographic_pair", Label = "X,Y Final" },
                    new ColumnDefinition() { Name = "pos.estaca.inicial", DataType = "text", Label = "Estaca Inicial" },
                    new ColumnDefinition() { Name = "pos.estaca.final", DataType = "text", Label = "Estaca Final" },
                    new ColumnDefinition() { Name = "curva.raio", DataType = "real", Label = "Raio", Format="0.00" },
                    new ColumnDefinition() { Name = "curva.angulo.interno", DataType = "real", Label = "Ângulo Interno", Format="0.00" },
                    new ColumnDefinition() { Name = "curva.angulo.inicial", DataType = "real", Label = "Ângulo Inicial", Format="0.00" },
                    new ColumnDefinition() { Name = "curva.angulo.final", DataType = "real", Label = "Ângulo Final", Format="0.00" },
                    new ColumnDefinition() { Name = "curva.classificacao", DataType = "text", Label = "Classificação" },
                    new ColumnDefinition() { Name = "curva.lado", DataType = "text", Label = "Lado" },
                    new ColumnDefinition() { Name = "curva.extensao", DataType = "real", Label = "Extensão", Format="0.00" },
                    new ColumnDefinition() { Name = "curva.centro", DataType = "geographic_pair", Label = "Centro" },
                    new ColumnDefinition() { Name = "curva.zoom", DataType = "real", Label = "Zoom", Format="0.00" },
                    new ColumnDefinition() { Name = "curva.piv", DataType = "geographic_pair", Label = "PIV" },
                    new ColumnDefinition() { Name = "curva.elemento", DataType = "text", Label = "Elemento" },
                    new ColumnDefinition() { Name = "curva.defensa", DataType = "text", Label = "Defensa" },
                    new ColumnDefinition() { Name = "curva.delineador", DataType = "text", Label = "Delineador" },
                    new ColumnDefinition() { Name = "hor.material", DataType = "text", Label = "Material Hor." },
                    new ColumnDefinition() { Name = "placa.codigo", DataType = "text", Label = "Código Placa" },
                    new ColumnDefinition() { Name = "cad.id", DataType = "text", Label = "CAD ID" },
                }
            },
        };

        /// <summary>
        /// Same RGB (180, 100, 0) as CustomAttributeColor but a separate field, so editing one does
        /// not change the other. It is fully opaque because the three-argument FromArgb sets alpha
        /// to 255.
        /// </summary>
        public static Color CustomColumnColor = Color.FromArgb(180, 100, 0);

        /// <summary>
        /// Maps a pset block marker to a tuple of the report name it feeds and the column-name
        /// prefixes it contributes. Several markers share a target: pset.horizontal.faixa and
        /// pset.horizontal.inscricao both give HorizontalManual with "hor.", and the three
        /// seguranca markers all give Segurança with "def.". The two vertical markers share
        /// "Vertical.Aplicação" but split by prefix, "placa." versus "suporte.", which mirrors the
        /// placa.* and suporte.* column families in the Vertical schema. Every entry here has a
        /// one-element prefix array. As with ReportCatalogue, a duplicate key throws during static
        /// initialization.
        /// </summary>
        public static Dictionary<string, (string ReportColumn, string[] Prefixes)> PsetMap = new Dictionary<string, (string, string[])>()
        {
            { "pset.vertical.placa", ("Vertical.Aplicação", new[] { "placa." }) },
            { "pset.vertical.suporte", ("Vertical.Aplicação", new[] { "suporte." }) },
            { "pset.horizontal.faixa", ("HorizontalManual", new[] { "hor." }) },
            { "pset.horizontal.inscricao", ("HorizontalManual", new[] { "hor." }) },
            { "pset.horizontal.tacha", ("Tachas", new[] { "hor." }) },
            { "pset.seguranca.defensa.corpo", ("Segurança", new[] { "def." }) },
            { "pset.seguranca.defensa.terminal", ("Segurança", new[] { "def." }) },
            { "pset.seguranca.barreira", ("Segurança", new[] { "def." }) },
            { "pset.portico", ("Porticos", new[] { "portico." }) },
        };

        /// <summary>
        /// Prefixes that do not belong to any single pset. Columns such as "pos.km", "cad.id",
        /// "sys.filename", "eixo.nome" and "metodo_aquisicao" begin with them across several
        /// reports. "metodologia" does not begin with "metodo_", because the prefix includes the
        /// underscore. Names like "figura", "nr", "tacha", "SNV", "prancha" and
        /// "conjunto.placa.codigo" begin with neither these nor any PsetMap prefix. The readonly
        /// modifier fixes only the array reference; its elements can still be overwritten.
        /// </summary>
        public static readonly string[] SharedPrefixes = new[] { "pos.", "cad.", "sys.", "eixo.", "metodo_" };

        /// <summary>
        /// Filled once from PropertySetItem.ValidTypes when this class is initialized, after the
        /// fields above it in this file. The initializer is not re-evaluated later, so if
        /// ValidTypes later yields a different array, this field still holds the one read at
        /// start-up. The field itself is public and not readonly, so it can be reassigned.
        /// </summary>
        public static string[] PsetValidTypes = PropertySetItem.ValidTypes;
        #endregion
    }
}
