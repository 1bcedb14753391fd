/*
 * Registers a long list of command names with the CAD host through the Teigha CommandMethod
 * attribute and answers every one of them the same way. Each handler passes a string literal to
 * the private Notify helper, which builds a sentence around it and hands it to
 * ElbeRelDialog.ShowOk with a fixed title. No handler reads input, opens a database, touches the
 * drawing or keeps state, so the commands can run in any order and any number of times with the
 * same visible result. The attribute name and the literal passed to Notify are typed separately:
 * the attribute decides what the user types, and the literal only decides what the dialog says.
 */
using ElbeRel.Core.Styles;
using Teigha.Runtime;

namespace ElbeRel.Ares
{
    /// <summary>
    /// Handlers for the commands that are not yet available in ARES.
    /// Each one only shows a "coming soon" message.
    /// </summary>
    public class AresComingSoon
    {
        /// <summary>
        /// Builds the message by putting cmd in front of a fixed sentence. For example,
        /// Notify("ELBEREL_CSV") gives "ELBEREL_CSV is not yet available in ARES (coming soon)."
        /// under the title "Coming soon". It is static because it uses no instance data, and
        /// private because it is only reached through the handlers below. cmd is not checked; C#
        /// interpolation turns a null string into nothing, so a null argument would make the
        /// message start with " is not yet available".
        /// </summary>
        private static void Notify(string cmd)
        {
            // The return value of ShowOk is not used and nothing follows the call, so whatever the
            // user does in the dialog, the command ends when ShowOk returns.
            ElbeRelDialog.ShowOk(
                $"{cmd} is not yet available in ARES (coming soon).",
                "Coming soon");
        }

        #region CAPAERO_*
        /// <summary>
        /// Each handler is one attribute plus a one-line expression body that forwards a literal to
        /// Notify. Only the name argument is given to CommandMethod, so the group and flag settings
        /// are whatever that attribute's constructor supplies by default. The region only folds
        /// code in the editor and has no effect on what is registered.
        /// </summary>
        [CommandMethod("CAPAERO_APRON")]
        public void CAPAERO_APRON() => Notify("CAPAERO_APRON");

        /// <summary>
        /// Handlers are instance methods, so the host has to create an AresComingSoon object to
        /// call them. The class has no fields, so it makes no difference which instance runs a
        /// command or how many instances exist.
        /// </summary>
        [CommandMethod("CAPAERO_RUNWAY")]
        public void CAPAERO_RUNWAY() => Notify("CAPAERO_RUNWAY");

        /// <summary>
        /// Each handler returns void and catches nothing. If ShowOk throws, the exception leaves
        /// the command method and goes to the host.
        /// </summary>
        [CommandMethod("CAPAERO_SIGNS")]
        public void CAPAERO_SIGNS() => Notify("CAPAERO_SIGNS");

        /// <summary>
        /// To add another placeholder, copy this two-line pattern and keep the attribute name and
        /// the Notify literal identical. If they differ, the dialog names a command other than the
        /// one the user typed.
        /// </summary>
        [CommandMethod("CAPAERO_TAXIWAY")]
        public void CAPAERO_TAXIWAY() => Notify("CAPAERO_TAXIWAY");
        #endregion

        #region ELBEREL_*
        /// <summary>
        /// Registers the bare name ELBEREL as a command in its own right. It is not a prefix or
        /// group for the ELBEREL_ names below, and each of those carries its own attribute and
        /// calls Notify by itself.
        /// </summary>
        [CommandMethod("ELBEREL")]
        public void ELBEREL() => Notify("ELBEREL");

        /// <summary>
        /// ELBEREL_3, ELBEREL_3A_FAIXA and ELBEREL_3D_VERTICAL share a start but are three
        /// unrelated registrations. Typing one never runs another, and each shows only its own
        /// name.
        /// </summary>
        [CommandMethod("ELBEREL_3")]
        public void ELBEREL_3() => Notify("ELBEREL_3");

        /// <summary>
        /// Every command name in this class must stay distinct. Two attributes with the same name
        /// would ask the host to register one command twice.
        /// </summary>
        [CommandMethod("ELBEREL_3A_FAIXA")]
        public void ELBEREL_3A_FAIXA() => Notify("ELBEREL_3A_FAIXA");

        [CommandMethod("ELBEREL_3D_VERTICAL")]
        public void ELBEREL_3D_VERTICAL() => Notify("ELBEREL_3D_VERTICAL");

        /// <summary>
        /// Even a command whose name suggests an information screen only shows the coming-soon
        /// dialog. No program or version details are read or displayed beyond the literal command
        /// name.
        /// </summary>
        [CommandMethod("ELBEREL_ABOUT")]
        public void ELBEREL_ABOUT() => Notify("ELBEREL_ABOUT");

        [CommandMethod("ELBEREL_ADD_VTX")]
        public void ELBEREL_ADD_VTX() => Notify("ELBEREL_ADD_VTX");

        [CommandMethod("ELBEREL_AIRPORT")]
        public void ELBEREL_AIRPORT() => Notify("ELBEREL_AIRPORT");

        /// <summary>
        /// The ALIGNMENT_ and ALIGNMENT_PROFILE_ entries are only listed next to each other. Each
        /// has its own method, so calling one never leads to another, and they can be reordered
        /// without any change in behaviour.
        /// </summary>
        [CommandMethod("ELBEREL_ALIGNMENT_DRAW")]
        public void ELBEREL_ALIGNMENT_DRAW() => Notify("ELBEREL_ALIGNMENT_DRAW");

        [CommandMethod("ELBEREL_ALIGNMENT_MANAGER")]
        public void ELBEREL_ALIGNMENT_MANAGER() => Notify("ELBEREL_ALIGNMENT_MANAGER");

        [CommandMethod("ELBEREL_ALIGNMENT_PROFILE_INTERLOCATE")]
        public void ELBEREL_ALIGNMENT_PROFILE_INTERLOCATE() => Notify("ELBEREL_ALIGNMENT_PROFILE_INTERLOCATE");

        [CommandMethod("ELBEREL_ALIGNMENT_PROFILE_POINT")]
        public void ELBEREL_ALIGNMENT_PROFILE_POINT() => Notify("ELBEREL_ALIGNMENT_PROFILE_POINT");

        [CommandMethod("ELBEREL_ALIGNMENT_PROFILE_ZOOM")]
        public void ELBEREL_ALIGNMENT_PROFILE_ZOOM() => Notify("ELBEREL_ALIGNMENT_PROFILE_ZOOM");

        [CommandMethod("ELBEREL_ALIGNMENT_ZOOM")]
        public void ELBEREL_ALIGNMENT_ZOOM() => Notify("ELBEREL_ALIGNMENT_ZOOM");

        [CommandMethod("ELBEREL_ALL_PARADIGM_LAYERS")]
        public void ELBEREL_ALL_PARADIGM_LAYERS() => Notify("ELBEREL_ALL_PARADIGM_LAYERS");

        /// <summary>
        /// No server, service or external program is contacted here, whatever the name suggests.
        /// The handler's only effect is the dialog.
        /// </summary>
        [CommandMethod("ELBEREL_ARCGIS_SERVER_ASSISTANT")]
        public void ELBEREL_ARCGIS_SERVER_ASSISTANT() => Notify("ELBEREL_ARCGIS_SERVER_ASSISTANT");

        [CommandMethod("ELBEREL_AREA_DE_CONFLITO")]
        public void ELBEREL_AREA_DE_CONFLITO() => Notify("ELBEREL_AREA_DE_CONFLITO");

        [CommandMethod("ELBEREL_AREA_DE_CONFLITO_CET")]
        public void ELBEREL_AREA_DE_CONFLITO_CET() => Notify("ELBEREL_AREA_DE_CONFLITO_CET");

        [CommandMethod("ELBEREL_AREA_MARKING_3")]
        public void ELBEREL_AREA_MARKING_3() => Notify("ELBEREL_AREA_MARKING_3");

        [CommandMethod("ELBEREL_AREA_MARKING_ONE_SIDE")]
        public void ELBEREL_AREA_MARKING_ONE_SIDE() => Notify("ELBEREL_AREA_MARKING_ONE_SIDE");

        [CommandMethod("ELBEREL_AREA_SELECAO")]
        public void ELBEREL_AREA_SELECAO() => Notify("ELBEREL_AREA_SELECAO");

        /// <summary>
        /// AREA_TRIM and AREA_TRIM_HORIZONTAL are separate commands. The longer name is not an
        /// option of the shorter one, and each reports its own full name.
        /// </summary>
        [CommandMethod("ELBEREL_AREA_TRIM")]
        public void ELBEREL_AREA_TRIM() => Notify("ELBEREL_AREA_TRIM");

        [CommandMethod("ELBEREL_AREA_TRIM_HORIZONTAL")]
        public void ELBEREL_AREA_TRIM_HORIZONTAL() => Notify("ELBEREL_AREA_TRIM_HORIZONTAL");

        [CommandMethod("ELBEREL_ATTIN")]
        public void ELBEREL_ATTIN() => Notify("ELBEREL_ATTIN");

        [CommandMethod("ELBEREL_ATTRIBUTE_NUMERATOR")]
        public void ELBEREL_ATTRIBUTE_NUMERATOR() => Notify("ELBEREL_ATTRIBUTE_NUMERATOR");

        /// <summary>
        /// Nothing on disk is read or opened. The command shows its name in the dialog and ends.
        /// </summary>
        [CommandMethod("ELBEREL_AUTOCAD_TEMP_FOLDER")]
        public void ELBEREL_AUTOCAD_TEMP_FOLDER() => Notify("ELBEREL_AUTOCAD_TEMP_FOLDER");

        [CommandMethod("ELBEREL_AUTOCAD_WINDOW_EXPAND")]
        public void ELBEREL_AUTOCAD_WINDOW_EXPAND() => Notify("ELBEREL_AUTOCAD_WINDOW_EXPAND");

        [CommandMethod("ELBEREL_AUXILIAR_ALIGNMENTS")]
        public void ELBEREL_AUXILIAR_ALIGNMENTS() => Notify("ELBEREL_AUXILIAR_ALIGNMENTS");

        /// <summary>
        /// Commands with BATCH in the name take no selection, file or prompt here. The handler
        /// never looks at the active document and only shows the dialog.
        /// </summary>
        [CommandMethod("ELBEREL_BATCH_INSERT_BLOCKS")]
        public void ELBEREL_BATCH_INSERT_BLOCKS() => Notify("ELBEREL_BATCH_INSERT_BLOCKS");

        [CommandMethod("ELBEREL_BENCHMARK")]
        public void ELBEREL_BENCHMARK() => Notify("ELBEREL_BENCHMARK");

        [CommandMethod("ELBEREL_BETA")]
        public void ELBEREL_BETA() => Notify("ELBEREL_BETA");

        [CommandMethod("ELBEREL_BIND_ALL_LOADED_XREFS")]
        public void ELBEREL_BIND_ALL_LOADED_XREFS() => Notify("ELBEREL_BIND_ALL_LOADED_XREFS");

        /// <summary>
        /// The BLOCKS_ and BLOCK_ entries differ by one letter but are separate registrations.
        /// BLOCKS_EXPORT sorts before BLOCK_DEF_CLONE only because of the ordinal order of S and
        /// the underscore, and that order has no runtime meaning.
        /// </summary>
        [CommandMethod("ELBEREL_BLOCKS_EXPORT")]
        public void ELBEREL_BLOCKS_EXPORT() => Notify("ELBEREL_BLOCKS_EXPORT");

        [CommandMethod("ELBEREL_BLOCKS_FIX")]
        public void ELBEREL_BLOCKS_FIX() => Notify("ELBEREL_BLOCKS_FIX");

        [CommandMethod("ELBEREL_BLOCKS_PROCESS")]
        public void ELBEREL_BLOCKS_PROCESS() => Notify("ELBEREL_BLOCKS_PROCESS");

        [CommandMethod("ELBEREL_BLOCK_DEF_CLONE")]
        public void ELBEREL_BLOCK_DEF_CLONE() => Notify("ELBEREL_BLOCK_DEF_CLONE");

        [CommandMethod("ELBEREL_BLOCK_DEF_CLONE_DYN")]
        public void ELBEREL_BLOCK_DEF_CLONE_DYN() => Notify("ELBEREL_BLOCK_DEF_CLONE_DYN");

        [CommandMethod("ELBEREL_BLOCK_UTILS")]
        public void ELBEREL_BLOCK_UTILS() => Notify("ELBEREL_BLOCK_UTILS");

        [CommandMethod("ELBEREL_BUFFER")]
        public void ELBEREL_BUFFER() => Notify("ELBEREL_BUFFER");

        [CommandMethod("ELBEREL_CALCULADORA_VIARIA")]
        public void ELBEREL_CALCULADORA_VIARIA() => Notify("ELBEREL_CALCULADORA_VIARIA");

        /// <summary>
        /// The CAPBOT, CAPCLOUD, CAPDATA_ and CAPSIGN_ names are used exactly as written. Each
        /// reaches Notify with its own literal, and none calls another handler or shares anything
        /// except the Notify helper.
        /// </summary>
        [CommandMethod("ELBEREL_CAPBOT")]
        public void ELBEREL_CAPBOT() => Notify("ELBEREL_CAPBOT");

        [CommandMethod("ELBEREL_CAPCLOUD")]
        public void ELBEREL_CAPCLOUD() => Notify("ELBEREL_CAPCLOUD");

        [CommandMethod("ELBEREL_CAPDATA_HOR")]
        public void ELBEREL_CAPDATA_HOR() => Notify("ELBEREL_CAPDATA_HOR");

        [CommandMethod("ELBEREL_CAPDATA_TACHA")]
        public void ELBEREL_CAPDATA_TACHA() => Notify("ELBEREL_CAPDATA_TACHA");

        [CommandMethod("ELBEREL_CAPDATA_VERT_PLACA")]
        public void ELBEREL_CAPDATA_VERT_PLACA() => Notify("ELBEREL_CAPDATA_VERT_PLACA");

        [CommandMethod("ELBEREL_CAPSIGN")]
        public void ELBEREL_CAPSIGN() => Notify("ELBEREL_CAPSIGN");

        [CommandMethod("ELBEREL_CAPSIGN_SIMPLE")]
        public void ELBEREL_CAPSIGN_SIMPLE() => Notify("ELBEREL_CAPSIGN_SIMPLE");

        [CommandMethod("ELBEREL_CAPSIGN_TEMPLATES")]
        public void ELBEREL_CAPSIGN_TEMPLATES() => Notify("ELBEREL_CAPSIGN_TEMPLATES");

        [CommandMethod("ELBEREL_CAPTRACK")]
        public void ELBEREL_CAPTRACK() => Notify("ELBEREL_CAPTRACK");

        [CommandMethod("ELBEREL_CHAINAGE")]
        public void ELBEREL_CHAINAGE() => Notify("ELBEREL_CHAINAGE");

        /// <summary>
        /// A mode-changing name does not mean mode is kept anywhere. The class has no field to
        /// change, so running this command twice shows the same dialog twice.
        /// </summary>
        [CommandMethod("ELBEREL_CHANGE_ACTION_MODE")]
        public void ELBEREL_CHANGE_ACTION_MODE() => Notify("ELBEREL_CHANGE_ACTION_MODE");

        [CommandMethod("ELBEREL_CHANGE_VIEW_DWG")]
        public void ELBEREL_CHANGE_VIEW_DWG() => Notify("ELBEREL_CHANGE_VIEW_DWG");

        [CommandMethod("ELBEREL_CHANGE_VIEW_DWG_FROM")]
        public void ELBEREL_CHANGE_VIEW_DWG_FROM() => Notify("ELBEREL_CHANGE_VIEW_DWG_FROM");

        [CommandMethod("ELBEREL_CHECKER_PATTERN")]
        public void ELBEREL_CHECKER_PATTERN() => Notify("ELBEREL_CHECKER_PATTERN");

        [CommandMethod("ELBEREL_CICLOVIA")]
        public void ELBEREL_CICLOVIA() => Notify("ELBEREL_CICLOVIA");

        /// <summary>
        /// Naming another CAD product in a command does not load or query that product. The body is
        /// the same single call to Notify as everywhere else.
        /// </summary>
        [CommandMethod("ELBEREL_CIVIL3D")]
        public void ELBEREL_CIVIL3D() => Notify("ELBEREL_CIVIL3D");

        [CommandMethod("ELBEREL_COLOR_MAP")]
        public void ELBEREL_COLOR_MAP() => Notify("ELBEREL_COLOR_MAP");

        [CommandMethod("ELBEREL_COMMAND_LIBRARY")]
        public void ELBEREL_COMMAND_LIBRARY() => Notify("ELBEREL_COMMAND_LIBRARY");

        /// <summary>
        /// No coordinates are read, converted or written. The command name is the only data that
        /// reaches the dialog.
        /// </summary>
        [CommandMethod("ELBEREL_COORDINATE_BATCH_CONVERSION")]
        public void ELBEREL_COORDINATE_BATCH_CONVERSION() => Notify("ELBEREL_COORDINATE_BATCH_CONVERSION");

        [CommandMethod("ELBEREL_COORDINATE_GRID")]
        public void ELBEREL_COORDINATE_GRID() => Notify("ELBEREL_COORDINATE_GRID");

        [CommandMethod("ELBEREL_COORD_SYS")]
        public void ELBEREL_COORD_SYS() => Notify("ELBEREL_COORD_SYS");

        [CommandMethod("ELBEREL_CRITERIA_MAT")]
        public void ELBEREL_CRITERIA_MAT() => Notify("ELBEREL_CRITERIA_MAT");

        [CommandMethod("ELBEREL_CRUZAMENTOS")]
        public void ELBEREL_CRUZAMENTOS() => Notify("ELBEREL_CRUZAMENTOS");

        [CommandMethod("ELBEREL_CSV")]
        public void ELBEREL_CSV() => Notify("ELBEREL_CSV");

        [CommandMethod("ELBEREL_DATASETS")]
        public void ELBEREL_DATASETS() => Notify("ELBEREL_DATASETS");

        [CommandMethod("ELBEREL_DATASET_EIXO")]
        public void ELBEREL_DATASET_EIXO() => Notify("ELBEREL_DATASET_EIXO");

        [CommandMethod("ELBEREL_DEFENSA")]
        public void ELBEREL_DEFENSA() => Notify("ELBEREL_DEFENSA");

        [CommandMethod("ELBEREL_DEFENSA_BATCH_INSERT")]
        public void ELBEREL_DEFENSA_BATCH_INSERT() => Notify("ELBEREL_DEFENSA_BATCH_INSERT");

        /// <summary>
        /// DEF_SEG_ALL and DEF_SEG_NEGATIVE below are independent. Neither passes options to the
        /// other, and each shows its own full name.
        /// </summary>
        [CommandMethod("ELBEREL_DEFINE_SHEET")]
        public void ELBEREL_DEFINE_SHEET() => Notify("ELBEREL_DEFINE_SHEET");

        [CommandMethod("ELBEREL_DEF_SEG_ALL")]
        public void ELBEREL_DEF_SEG_ALL() => Notify("ELBEREL_DEF_SEG_ALL");

        [CommandMethod("ELBEREL_DEF_SEG_NEGATIVE")]
        public void ELBEREL_DEF_SEG_NEGATIVE() => Notify("ELBEREL_DEF_SEG_NEGATIVE");

        [CommandMethod("ELBEREL_DESENHA_FAIXA")]
        public void ELBEREL_DESENHA_FAIXA() => Notify("ELBEREL_DESENHA_FAIXA");

        [CommandMethod("ELBEREL_DESENHA_FAIXA_COMPOSTA")]
        public void ELBEREL_DESENHA_FAIXA_COMPOSTA() => Notify("ELBEREL_DESENHA_FAIXA_COMPOSTA");

        [CommandMethod("ELBEREL_DESENHA_PISTA")]
        public void ELBEREL_DESENHA_PISTA() => Notify("ELBEREL_DESENHA_PISTA");

        [CommandMethod("ELBEREL_DISENAL")]
        public void ELBEREL_DISENAL() => Notify("ELBEREL_DISENAL");

        [CommandMethod("ELBEREL_DISTANCE_MARKER")]
        public void ELBEREL_DISTANCE_MARKER() => Notify("ELBEREL_DISTANCE_MARKER");

        [CommandMethod("ELBEREL_DIVIDER_RECTS_ASSISTANT")]
        public void ELBEREL_DIVIDER_RECTS_ASSISTANT() => Notify("ELBEREL_DIVIDER_RECTS_ASSISTANT");

        /// <summary>
        /// A short suffix like this is registered exactly as spelled. The dialog text repeats that
        /// spelling and does not look it up anywhere.
        /// </summary>
        [CommandMethod("ELBEREL_DLL")]
        public void ELBEREL_DLL() => Notify("ELBEREL_DLL");

        [CommandMethod("ELBEREL_DNIT_SNV")]
        public void ELBEREL_DNIT_SNV() => Notify("ELBEREL_DNIT_SNV");

        [CommandMethod("ELBEREL_DRENAGEM")]
        public void ELBEREL_DRENAGEM() => Notify("ELBEREL_DRENAGEM");

        /// <summary>
        /// EIXO_PROPERTIES_VIA and its _CLASSIC variant are two distinct commands. The suffix does
        /// not pick a mode inside one handler, because no handler here takes arguments.
        /// </summary>
        [CommandMethod("ELBEREL_EIXO_PROPERTIES_VIA")]
        public void ELBEREL_EIXO_PROPERTIES_VIA() => Notify("ELBEREL_EIXO_PROPERTIES_VIA");

        [CommandMethod("ELBEREL_EIXO_PROPERTIES_VIA_CLASSIC")]
        public void ELBEREL_EIXO_PROPERTIES_VIA_CLASSIC() => Notify("ELBEREL_EIXO_PROPERTIES_VIA_CLASSIC");

        [CommandMethod("ELBEREL_EIXO_SUB_ELEMENT")]
        public void ELBEREL_EIXO_SUB_ELEMENT() => Notify("ELBEREL_EIXO_SUB_ELEMENT");

        [CommandMethod("ELBEREL_ENTITY_COORDINATE_CONVERSION")]
        public void ELBEREL_ENTITY_COORDINATE_CONVERSION() => Notify("ELBEREL_ENTITY_COORDINATE_CONVERSION");

        /// <summary>
        /// Despite its name, this handler erases nothing. It only calls Notify, so running it
        /// leaves the drawing and any stored data as they were.
        /// </summary>
        [CommandMethod("ELBEREL_ERASE_PROJECT_DATA")]
        public void ELBEREL_ERASE_PROJECT_DATA() => Notify("ELBEREL_ERASE_PROJECT_DATA");

        [CommandMethod("ELBEREL_EXTRACT_SUB_ENTITY")]
        public void ELBEREL_EXTRACT_SUB_ENTITY() => Notify("ELBEREL_EXTRACT_SUB_ENTITY");

        [CommandMethod("ELBEREL_FAIXA_DE_PEDESTRES")]
        public void ELBEREL_FAIXA_DE_PEDESTRES() => Notify("ELBEREL_FAIXA_DE_PEDESTRES");

        [CommandMethod("ELBEREL_FEEDBACK")]
        public void ELBEREL_FEEDBACK() => Notify("ELBEREL_FEEDBACK");

        [CommandMethod("ELBEREL_FILE_TOOLS")]
        public void ELBEREL_FILE_TOOLS() => Notify("ELBEREL_FILE_TOOLS");

        /// <summary>
        /// No scale or entity property is read or changed. The dialog is the command's only visible
        /// effect.
        /// </summary>
        [CommandMethod("ELBEREL_FIXSCALE")]
        public void ELBEREL_FIXSCALE() => Notify("ELBEREL_FIXSCALE");

        [CommandMethod("ELBEREL_GEOMETRY_TOOLS")]
        public void ELBEREL_GEOMETRY_TOOLS() => Notify("ELBEREL_GEOMETRY_TOOLS");

        [CommandMethod("ELBEREL_GEO_DATA_CONVERTER")]
        public void ELBEREL_GEO_DATA_CONVERTER() => Notify("ELBEREL_GEO_DATA_CONVERTER");

        [CommandMethod("ELBEREL_GEO_DATA_INSTRUCTIONS")]
        public void ELBEREL_GEO_DATA_INSTRUCTIONS() => Notify("ELBEREL_GEO_DATA_INSTRUCTIONS");

        /// <summary>
        /// No web request is made and no image is downloaded. The handler only passes its literal
        /// name to Notify.
        /// </summary>
        [CommandMethod("ELBEREL_GEO_IMAGE_GMAPS_API")]
        public void ELBEREL_GEO_IMAGE_GMAPS_API() => Notify("ELBEREL_GEO_IMAGE_GMAPS_API");

        [CommandMethod("ELBEREL_GEO_LOCATION_AUTOCAD_ASSISTANT")]
        public void ELBEREL_GEO_LOCATION_AUTOCAD_ASSISTANT() => Notify("ELBEREL_GEO_LOCATION_AUTOCAD_ASSISTANT");

        [CommandMethod("ELBEREL_GET_COORD_SYS")]
        public void ELBEREL_GET_COORD_SYS() => Notify("ELBEREL_GET_COORD_SYS");

        [CommandMethod("ELBEREL_GET_SLOPE")]
        public void ELBEREL_GET_SLOPE() => Notify("ELBEREL_GET_SLOPE");

        [CommandMethod("ELBEREL_GET_SPEED")]
        public void ELBEREL_GET_SPEED() => Notify("ELBEREL_GET_SPEED");

        [CommandMethod("ELBEREL_GIS_LIBRARY")]
        public void ELBEREL_GIS_LIBRARY() => Notify("ELBEREL_GIS_LIBRARY");

        [CommandMethod("ELBEREL_GOTO_STATION")]
        public void ELBEREL_GOTO_STATION() => Notify("ELBEREL_GOTO_STATION");

        [CommandMethod("ELBEREL_GUIA_REBAIXADA")]
        public void ELBEREL_GUIA_REBAIXADA() => Notify("ELBEREL_GUIA_REBAIXADA");

        [CommandMethod("ELBEREL_GUIA_TREVOS")]
        public void ELBEREL_GUIA_TREVOS() => Notify("ELBEREL_GUIA_TREVOS");

        [CommandMethod("ELBEREL_GUIA_ZEBRADOS")]
        public void ELBEREL_GUIA_ZEBRADOS() => Notify("ELBEREL_GUIA_ZEBRADOS");

        /// <summary>
        /// No hatch is converted and no entity is selected. The handler does not open a
        /// transaction, so there is nothing to commit or roll back.
        /// </summary>
        [CommandMethod("ELBEREL_HATCH_TO_REGION")]
        public void ELBEREL_HATCH_TO_REGION() => Notify("ELBEREL_HATCH_TO_REGION");

        [CommandMethod("ELBEREL_IFC")]
        public void ELBEREL_IFC() => Notify("ELBEREL_IFC");

        [CommandMethod("ELBEREL_INSERT_ALL_STYLE_LAYERS")]
        public void ELBEREL_INSERT_ALL_STYLE_LAYERS() => Notify("ELBEREL_INSERT_ALL_STYLE_LAYERS");

        [CommandMethod("ELBEREL_INSERT_ROAD_MARKING")]
        public void ELBEREL_INSERT_ROAD_MARKING() => Notify("ELBEREL_INSERT_ROAD_MARKING");

        [CommandMethod("ELBEREL_INSERT_SINGLE_STATION")]
        public void ELBEREL_INSERT_SINGLE_STATION() => Notify("ELBEREL_INSERT_SINGLE_STATION");

        [CommandMethod("ELBEREL_KERB_DRAW")]
        public void ELBEREL_KERB_DRAW() => Notify("ELBEREL_KERB_DRAW");

        [CommandMethod("ELBEREL_LABEL_CORRECT")]
        public void ELBEREL_LABEL_CORRECT() => Notify("ELBEREL_LABEL_CORRECT");

        [CommandMethod("ELBEREL_LABEL_GEOMETRY")]
        public void ELBEREL_LABEL_GEOMETRY() => Notify("ELBEREL_LABEL_GEOMETRY");

        [CommandMethod("ELBEREL_LABEL_INSERT")]
        public void ELBEREL_LABEL_INSERT() => Notify("ELBEREL_LABEL_INSERT");

        [CommandMethod("ELBEREL_LANES")]
        public void ELBEREL_LANES() => Notify("ELBEREL_LANES");

        [CommandMethod("ELBEREL_LAYERS_CONTRAN")]
        public void ELBEREL_LAYERS_CONTRAN() => Notify("ELBEREL_LAYERS_CONTRAN");

        [CommandMethod("ELBEREL_LAYER_ASSISTANT")]
        public void ELBEREL_LAYER_ASSISTANT() => Notify("ELBEREL_LAYER_ASSISTANT");

        [CommandMethod("ELBEREL_LAYER_GERAL")]
        public void ELBEREL_LAYER_GERAL() => Notify("ELBEREL_LAYER_GERAL");

        /// <summary>
        /// Nothing is deleted from the layout collection. The command only shows the dialog, so it
        /// is harmless to run on any drawing.
        /// </summary>
        [CommandMethod("ELBEREL_LAYOUT_DELETE")]
        public void ELBEREL_LAYOUT_DELETE() => Notify("ELBEREL_LAYOUT_DELETE");

        [CommandMethod("ELBEREL_LAYOUT_ZOOM_EX")]
        public void ELBEREL_LAYOUT_ZOOM_EX() => Notify("ELBEREL_LAYOUT_ZOOM_EX");

        [CommandMethod("ELBEREL_LEARN")]
        public void ELBEREL_LEARN() => Notify("ELBEREL_LEARN");

        [CommandMethod("ELBEREL_LERV")]
        public void ELBEREL_LERV() => Notify("ELBEREL_LERV");

        /// <summary>
        /// No licence is checked, loaded or changed here. The command is registered like the others
        /// and shows the same dialog whatever the licensing state.
        /// </summary>
        [CommandMethod("ELBEREL_LICENSE_MANAGER")]
        public void ELBEREL_LICENSE_MANAGER() => Notify("ELBEREL_LICENSE_MANAGER");

        [CommandMethod("ELBEREL_LINETYPES")]
        public void ELBEREL_LINETYPES() => Notify("ELBEREL_LINETYPES");

        [CommandMethod("ELBEREL_LINETYPE_DEF_SHOW")]
        public void ELBEREL_LINETYPE_DEF_SHOW() => Notify("ELBEREL_LINETYPE_DEF_SHOW");

        [CommandMethod("ELBEREL_LINHAS_TRANSVERSAIS")]
        public void ELBEREL_LINHAS_TRANSVERSAIS() => Notify("ELBEREL_LINHAS_TRANSVERSAIS");

        /// <summary>
        /// LINKS and LINKS_UK are separate commands. Neither opens a browser or any address; each
        /// only shows its own name in the dialog.
        /// </summary>
        [CommandMethod("ELBEREL_LINKS")]
        public void ELBEREL_LINKS() => Notify("ELBEREL_LINKS");

        [CommandMethod("ELBEREL_LINKS_UK")]
        public void ELBEREL_LINKS_UK() => Notify("ELBEREL_LINKS_UK");

        [CommandMethod("ELBEREL_LOMBADA")]
        public void ELBEREL_LOMBADA() => Notify("ELBEREL_LOMBADA");

        [CommandMethod("ELBEREL_LONGITUDINALS")]
        public void ELBEREL_LONGITUDINALS() => Notify("ELBEREL_LONGITUDINALS");

        /// <summary>
        /// Names with one or two letters after the prefix, such as this one and R1, V, W and Y
        /// below, behave like every other entry: the literal is shown and nothing else happens.
        /// </summary>
        [CommandMethod("ELBEREL_MA")]
        public void ELBEREL_MA() => Notify("ELBEREL_MA");

        [CommandMethod("ELBEREL_MATERIALS_DEFAULT")]
        public void ELBEREL_MATERIALS_DEFAULT() => Notify("ELBEREL_MATERIALS_DEFAULT");

        [CommandMethod("ELBEREL_OFFSET")]
        public void ELBEREL_OFFSET() => Notify("ELBEREL_OFFSET");

        [CommandMethod("ELBEREL_OFFSET_ASSISTANT")]
        public void ELBEREL_OFFSET_ASSISTANT() => Notify("ELBEREL_OFFSET_ASSISTANT");

        [CommandMethod("ELBEREL_OFFSET_VAR")]
        public void ELBEREL_OFFSET_VAR() => Notify("ELBEREL_OFFSET_VAR");

        /// <summary>
        /// Toggle-style commands have no flag to flip in this class. Running one twice shows the
        /// same dialog twice and switches no space, colour or viewport.
        /// </summary>
        [CommandMethod("ELBEREL_PAPER_MODELSPACE_TOGGLE")]
        public void ELBEREL_PAPER_MODELSPACE_TOGGLE() => Notify("ELBEREL_PAPER_MODELSPACE_TOGGLE");

        [CommandMethod("ELBEREL_PARADIGM")]
        public void ELBEREL_PARADIGM() => Notify("ELBEREL_PARADIGM");

        [CommandMethod("ELBEREL_PARADIGM_EDITOR")]
        public void ELBEREL_PARADIGM_EDITOR() => Notify("ELBEREL_PARADIGM_EDITOR");

        [CommandMethod("ELBEREL_PARKING")]
        public void ELBEREL_PARKING() => Notify("ELBEREL_PARKING");

        /// <summary>
        /// No publish or plot is started. Nothing is written anywhere, and only the dialog appears.
        /// </summary>
        [CommandMethod("ELBEREL_PDF_PUBLISH")]
        public void ELBEREL_PDF_PUBLISH() => Notify("ELBEREL_PDF_PUBLISH");

        [CommandMethod("ELBEREL_PINTURA_MANUAL")]
        public void ELBEREL_PINTURA_MANUAL() => Notify("ELBEREL_PINTURA_MANUAL");

        [CommandMethod("ELBEREL_PISTA_DRAWORDER")]
        public void ELBEREL_PISTA_DRAWORDER() => Notify("ELBEREL_PISTA_DRAWORDER");

        [CommandMethod("ELBEREL_PLACAPRO")]
        public void ELBEREL_PLACAPRO() => Notify("ELBEREL_PLACAPRO");

        [CommandMethod("ELBEREL_PLAN_VIEW")]
        public void ELBEREL_PLAN_VIEW() => Notify("ELBEREL_PLAN_VIEW");

        [CommandMethod("ELBEREL_POINTS_GRID")]
        public void ELBEREL_POINTS_GRID() => Notify("ELBEREL_POINTS_GRID");

        [CommandMethod("ELBEREL_POINT_IDENTIFIER")]
        public void ELBEREL_POINT_IDENTIFIER() => Notify("ELBEREL_POINT_IDENTIFIER");

        [CommandMethod("ELBEREL_POINT_ON_CURVE_EXTENSION")]
        public void ELBEREL_POINT_ON_CURVE_EXTENSION() => Notify("ELBEREL_POINT_ON_CURVE_EXTENSION");

        [CommandMethod("ELBEREL_POLY_WIDTH_TO_HATCH")]
        public void ELBEREL_POLY_WIDTH_TO_HATCH() => Notify("ELBEREL_POLY_WIDTH_TO_HATCH");

        [CommandMethod("ELBEREL_POLY_WIDTH_TO_REGION")]
        public void ELBEREL_POLY_WIDTH_TO_REGION() => Notify("ELBEREL_POLY_WIDTH_TO_REGION");

        [CommandMethod("ELBEREL_POST_HEIGHT")]
        public void ELBEREL_POST_HEIGHT() => Notify("ELBEREL_POST_HEIGHT");

        [CommandMethod("ELBEREL_PROFILE_ANALYSIS")]
        public void ELBEREL_PROFILE_ANALYSIS() => Notify("ELBEREL_PROFILE_ANALYSIS");

        [CommandMethod("ELBEREL_PROFILE_DRAW")]
        public void ELBEREL_PROFILE_DRAW() => Notify("ELBEREL_PROFILE_DRAW");

        [CommandMethod("ELBEREL_PROFILE_ZOOM")]
        public void ELBEREL_PROFILE_ZOOM() => Notify("ELBEREL_PROFILE_ZOOM");

        [CommandMethod("ELBEREL_PROJECT_HELP")]
        public void ELBEREL_PROJECT_HELP() => Notify("ELBEREL_PROJECT_HELP");

        [CommandMethod("ELBEREL_PROJ_CRITERIA")]
        public void ELBEREL_PROJ_CRITERIA() => Notify("ELBEREL_PROJ_CRITERIA");

        [CommandMethod("ELBEREL_PROJ_SHEET_SET")]
        public void ELBEREL_PROJ_SHEET_SET() => Notify("ELBEREL_PROJ_SHEET_SET");

        /// <summary>
        /// PROXY_PURGE and PURGE below remove nothing. Both only call Notify, so the drawing's
        /// contents are unchanged after either one.
        /// </summary>
        [CommandMethod("ELBEREL_PROXY_PURGE")]
        public void ELBEREL_PROXY_PURGE() => Notify("ELBEREL_PROXY_PURGE");

        [CommandMethod("ELBEREL_PURGE")]
        public void ELBEREL_PURGE() => Notify("ELBEREL_PURGE");

        [CommandMethod("ELBEREL_QA")]
        public void ELBEREL_QA() => Notify("ELBEREL_QA");

        /// <summary>
        /// QUICK2D, QUICK3D and the QUICK view entries that follow do not change the view. None of
        /// them reads or sets viewport state.
        /// </summary>
        [CommandMethod("ELBEREL_QUICK2D")]
        public void ELBEREL_QUICK2D() => Notify("ELBEREL_QUICK2D");

        [CommandMethod("ELBEREL_QUICK3D")]
        public void ELBEREL_QUICK3D() => Notify("ELBEREL_QUICK3D");

        [CommandMethod("ELBEREL_QUICKFRONTVIEW")]
        public void ELBEREL_QUICKFRONTVIEW() => Notify("ELBEREL_QUICKFRONTVIEW");

        [CommandMethod("ELBEREL_QUICKLEFTVIEW")]
        public void ELBEREL_QUICKLEFTVIEW() => Notify("ELBEREL_QUICKLEFTVIEW");

        [CommandMethod("ELBEREL_QUICK_CALCULATOR")]
        public void ELBEREL_QUICK_CALCULATOR() => Notify("ELBEREL_QUICK_CALCULATOR");

        [CommandMethod("ELBEREL_QUICK_INFO")]
        public void ELBEREL_QUICK_INFO() => Notify("ELBEREL_QUICK_INFO");

        [CommandMethod("ELBEREL_QUICK_WEBMAP")]
        public void ELBEREL_QUICK_WEBMAP() => Notify("ELBEREL_QUICK_WEBMAP");

        [CommandMethod("ELBEREL_R1")]
        public void ELBEREL_R1() => Notify("ELBEREL_R1");

        [CommandMethod("ELBEREL_RAILWAY")]
        public void ELBEREL_RAILWAY() => Notify("ELBEREL_RAILWAY");

        [CommandMethod("ELBEREL_RELATORIO_DEFENSA")]
        public void ELBEREL_RELATORIO_DEFENSA() => Notify("ELBEREL_RELATORIO_DEFENSA");

        [CommandMethod("ELBEREL_REMOVE_VTX")]
        public void ELBEREL_REMOVE_VTX() => Notify("ELBEREL_REMOVE_VTX");

        [CommandMethod("ELBEREL_REORDER_TABS")]
        public void ELBEREL_REORDER_TABS() => Notify("ELBEREL_REORDER_TABS");

        /// <summary>
        /// No settings are reset. The command shows its name in the dialog and returns, leaving
        /// every stored value as it was.
        /// </summary>
        [CommandMethod("ELBEREL_RESET")]
        public void ELBEREL_RESET() => Notify("ELBEREL_RESET");

        [CommandMethod("ELBEREL_ROAD_ITEM_SET_TRANSVERSAL")]
        public void ELBEREL_ROAD_ITEM_SET_TRANSVERSAL() => Notify("ELBEREL_ROAD_ITEM_SET_TRANSVERSAL");

        [CommandMethod("ELBEREL_ROAD_MARKINGS_REPORT")]
        public void ELBEREL_ROAD_MARKINGS_REPORT() => Notify("ELBEREL_ROAD_MARKINGS_REPORT");

        [CommandMethod("ELBEREL_ROAD_SET_COMPOSITOR")]
        public void ELBEREL_ROAD_SET_COMPOSITOR() => Notify("ELBEREL_ROAD_SET_COMPOSITOR");

        [CommandMethod("ELBEREL_ROAD_SET_LEGACY")]
        public void ELBEREL_ROAD_SET_LEGACY() => Notify("ELBEREL_ROAD_SET_LEGACY");

        [CommandMethod("ELBEREL_ROAD_SET_TRANS")]
        public void ELBEREL_ROAD_SET_TRANS() => Notify("ELBEREL_ROAD_SET_TRANS");

        [CommandMethod("ELBEREL_ROAD_SIGN_INSERT_SIMPLE")]
        public void ELBEREL_ROAD_SIGN_INSERT_SIMPLE() => Notify("ELBEREL_ROAD_SIGN_INSERT_SIMPLE");

        /// <summary>
        /// ROAD_STRIP, ROAD_STRIP2 and ROAD_STRIP_BATCH_INSERT are three separate registrations.
        /// The digit or suffix is part of the typed name and selects nothing inside a shared
        /// handler.
        /// </summary>
        [CommandMethod("ELBEREL_ROAD_STRIP")]
        public void ELBEREL_ROAD_STRIP() => Notify("ELBEREL_ROAD_STRIP");

        [CommandMethod("ELBEREL_ROAD_STRIP2")]
        public void ELBEREL_ROAD_STRIP2() => Notify("ELBEREL_ROAD_STRIP2");

        [CommandMethod("ELBEREL_ROAD_STRIP_BATCH_INSERT")]
        public void ELBEREL_ROAD_STRIP_BATCH_INSERT() => Notify("ELBEREL_ROAD_STRIP_BATCH_INSERT");

        [CommandMethod("ELBEREL_SCREEN_COLOR_TOGGLE")]
        public void ELBEREL_SCREEN_COLOR_TOGGLE() => Notify("ELBEREL_SCREEN_COLOR_TOGGLE");

        [CommandMethod("ELBEREL_SCREEN_RECTANGLE")]
        public void ELBEREL_SCREEN_RECTANGLE() => Notify("ELBEREL_SCREEN_RECTANGLE");

        [CommandMethod("ELBEREL_SCRIPT_BATCH")]
        public void ELBEREL_SCRIPT_BATCH() => Notify("ELBEREL_SCRIPT_BATCH");

        [CommandMethod("ELBEREL_SELECIONA_PLACAS")]
        public void ELBEREL_SELECIONA_PLACAS() => Notify("ELBEREL_SELECIONA_PLACAS");

        [CommandMethod("ELBEREL_SELECIONA_PLACAS_AJUSTA_ESCALA")]
        public void ELBEREL_SELECIONA_PLACAS_AJUSTA_ESCALA() => Notify("ELBEREL_SELECIONA_PLACAS_AJUSTA_ESCALA");

        [CommandMethod("ELBEREL_SELECIONA_PLACAS_E_SUPORTES")]
        public void ELBEREL_SELECIONA_PLACAS_E_SUPORTES() => Notify("ELBEREL_SELECIONA_PLACAS_E_SUPORTES");

        /// <summary>
        /// This name differs from SELECIONA_PLACAS_AJUSTA_ESCALA above by one letter. Both exist as
        /// separate commands, and each dialog repeats its own exact spelling.
        /// </summary>
        [CommandMethod("ELBEREL_SELECIONA_PLACA_AJUSTA_ESCALA")]
        public void ELBEREL_SELECIONA_PLACA_AJUSTA_ESCALA() => Notify("ELBEREL_SELECIONA_PLACA_AJUSTA_ESCALA");

        [CommandMethod("ELBEREL_SELECIONA_SUPORTES")]
        public void ELBEREL_SELECIONA_SUPORTES() => Notify("ELBEREL_SELECIONA_SUPORTES");

        [CommandMethod("ELBEREL_SEMAFORICA")]
        public void ELBEREL_SEMAFORICA() => Notify("ELBEREL_SEMAFORICA");

        [CommandMethod("ELBEREL_SHEET_SET")]
        public void ELBEREL_SHEET_SET() => Notify("ELBEREL_SHEET_SET");

        [CommandMethod("ELBEREL_SHOW_ENTITY_ID")]
        public void ELBEREL_SHOW_ENTITY_ID() => Notify("ELBEREL_SHOW_ENTITY_ID");

        [CommandMethod("ELBEREL_SIGNS_FIX")]
        public void ELBEREL_SIGNS_FIX() => Notify("ELBEREL_SIGNS_FIX");

        [CommandMethod("ELBEREL_SIGN_BATCH_INSERT")]
        public void ELBEREL_SIGN_BATCH_INSERT() => Notify("ELBEREL_SIGN_BATCH_INSERT");

        /// <summary>
        /// The SIGN_ entries from here down are all independent. None shares state with another or
        /// depends on being run first.
        /// </summary>
        [CommandMethod("ELBEREL_SIGN_FILL")]
        public void ELBEREL_SIGN_FILL() => Notify("ELBEREL_SIGN_FILL");

        [CommandMethod("ELBEREL_SIGN_IMP")]
        public void ELBEREL_SIGN_IMP() => Notify("ELBEREL_SIGN_IMP");

        [CommandMethod("ELBEREL_SIGN_MAN")]
        public void ELBEREL_SIGN_MAN() => Notify("ELBEREL_SIGN_MAN");

        [CommandMethod("ELBEREL_SIGN_REM")]
        public void ELBEREL_SIGN_REM() => Notify("ELBEREL_SIGN_REM");

        [CommandMethod("ELBEREL_SIGN_REPORT")]
        public void ELBEREL_SIGN_REPORT() => Notify("ELBEREL_SIGN_REPORT");

        [CommandMethod("ELBEREL_SIGN_RMJ")]
        public void ELBEREL_SIGN_RMJ() => Notify("ELBEREL_SIGN_RMJ");

        [CommandMethod("ELBEREL_SIGN_SET")]
        public void ELBEREL_SIGN_SET() => Notify("ELBEREL_SIGN_SET");

        [CommandMethod("ELBEREL_SIGN_SET_OPTIONS")]
        public void ELBEREL_SIGN_SET_OPTIONS() => Notify("ELBEREL_SIGN_SET_OPTIONS");

        /// <summary>
        /// SIGN_SUB and SIGN_SUB_MULT, like SIGN_SWAP and SIGN_SWAP_MULT below, are separate
        /// entries. The _MULT suffix does not loop over anything here, because every handler calls
        /// Notify exactly once.
        /// </summary>
        [CommandMethod("ELBEREL_SIGN_SUB")]
        public void ELBEREL_SIGN_SUB() => Notify("ELBEREL_SIGN_SUB");

        [CommandMethod("ELBEREL_SIGN_SUB_MULT")]
        public void ELBEREL_SIGN_SUB_MULT() => Notify("ELBEREL_SIGN_SUB_MULT");

        [CommandMethod("ELBEREL_SIGN_SWAP")]
        public void ELBEREL_SIGN_SWAP() => Notify("ELBEREL_SIGN_SWAP");

        [CommandMethod("ELBEREL_SIGN_SWAP_MULT")]
        public void ELBEREL_SIGN_SWAP_MULT() => Notify("ELBEREL_SIGN_SWAP_MULT");

        [CommandMethod("ELBEREL_SNAKE_GEO_IMAGERY")]
        public void ELBEREL_SNAKE_GEO_IMAGERY() => Notify("ELBEREL_SNAKE_GEO_IMAGERY");

        [CommandMethod("ELBEREL_SOMAA")]
        public void ELBEREL_SOMAA() => Notify("ELBEREL_SOMAA");

        [CommandMethod("ELBEREL_SOMAE")]
        public void ELBEREL_SOMAE() => Notify("ELBEREL_SOMAE");

        [CommandMethod("ELBEREL_SOMAT")]
        public void ELBEREL_SOMAT() => Notify("ELBEREL_SOMAT");

        [CommandMethod("ELBEREL_SPACING_CHANGE")]
        public void ELBEREL_SPACING_CHANGE() => Notify("ELBEREL_SPACING_CHANGE");

        [CommandMethod("ELBEREL_SPACING_MATCH")]
        public void ELBEREL_SPACING_MATCH() => Notify("ELBEREL_SPACING_MATCH");

        /// <summary>
        /// SPACING_RENDER and SPACING_RENDER_3D are two commands. Neither renders anything, and
        /// each only reports its own name.
        /// </summary>
        [CommandMethod("ELBEREL_SPACING_RENDER")]
        public void ELBEREL_SPACING_RENDER() => Notify("ELBEREL_SPACING_RENDER");

        [CommandMethod("ELBEREL_SPACING_RENDER_3D")]
        public void ELBEREL_SPACING_RENDER_3D() => Notify("ELBEREL_SPACING_RENDER_3D");

        [CommandMethod("ELBEREL_STATION_IDENTIFIER")]
        public void ELBEREL_STATION_IDENTIFIER() => Notify("ELBEREL_STATION_IDENTIFIER");

        [CommandMethod("ELBEREL_SUB_ELEMENT")]
        public void ELBEREL_SUB_ELEMENT() => Notify("ELBEREL_SUB_ELEMENT");

        [CommandMethod("ELBEREL_SUGGESTED_ACAD_CONFIGURATION")]
        public void ELBEREL_SUGGESTED_ACAD_CONFIGURATION() => Notify("ELBEREL_SUGGESTED_ACAD_CONFIGURATION");

        /// <summary>
        /// No system information is gathered. The dialog text is built only from the literal name.
        /// </summary>
        [CommandMethod("ELBEREL_SYS_INFO")]
        public void ELBEREL_SYS_INFO() => Notify("ELBEREL_SYS_INFO");

        [CommandMethod("ELBEREL_TACTILE_MAKER")]
        public void ELBEREL_TACTILE_MAKER() => Notify("ELBEREL_TACTILE_MAKER");

        [CommandMethod("ELBEREL_TALUDE")]
        public void ELBEREL_TALUDE() => Notify("ELBEREL_TALUDE");

        [CommandMethod("ELBEREL_TEC_DEFAULT")]
        public void ELBEREL_TEC_DEFAULT() => Notify("ELBEREL_TEC_DEFAULT");

        /// <summary>
        /// The TEST entries are registered in the same way as every other name. Any user can type
        /// them, and each only shows the coming-soon dialog.
        /// </summary>
        [CommandMethod("ELBEREL_TEST")]
        public void ELBEREL_TEST() => Notify("ELBEREL_TEST");

        [CommandMethod("ELBEREL_TEST2")]
        public void ELBEREL_TEST2() => Notify("ELBEREL_TEST2");

        [CommandMethod("ELBEREL_TEST3")]
        public void ELBEREL_TEST3() => Notify("ELBEREL_TEST3");

        [CommandMethod("ELBEREL_TEST4")]
        public void ELBEREL_TEST4() => Notify("ELBEREL_TEST4");

        [CommandMethod("ELBEREL_TEXT_AUTO")]
        public void ELBEREL_TEXT_AUTO() => Notify("ELBEREL_TEXT_AUTO");

        [CommandMethod("ELBEREL_TEXT_FORMAT")]
        public void ELBEREL_TEXT_FORMAT() => Notify("ELBEREL_TEXT_FORMAT");

        /// <summary>
        /// The message is the same fixed sentence for every command. Only the leading name changes,
        /// so this entry looks exactly like the rest apart from its name.
        /// </summary>
        [CommandMethod("ELBEREL_TODO")]
        public void ELBEREL_TODO() => Notify("ELBEREL_TODO");

        [CommandMethod("ELBEREL_TRANSITIONAL_KERB")]
        public void ELBEREL_TRANSITIONAL_KERB() => Notify("ELBEREL_TRANSITIONAL_KERB");

        [CommandMethod("ELBEREL_TRI_AREA_MARKING")]
        public void ELBEREL_TRI_AREA_MARKING() => Notify("ELBEREL_TRI_AREA_MARKING");

        [CommandMethod("ELBEREL_UK_GEO")]
        public void ELBEREL_UK_GEO() => Notify("ELBEREL_UK_GEO");

        [CommandMethod("ELBEREL_UK_OS_TILE_IDENTIFY")]
        public void ELBEREL_UK_OS_TILE_IDENTIFY() => Notify("ELBEREL_UK_OS_TILE_IDENTIFY");

        [CommandMethod("ELBEREL_UNICLASS")]
        public void ELBEREL_UNICLASS() => Notify("ELBEREL_UNICLASS");

        [CommandMethod("ELBEREL_V")]
        public void ELBEREL_V() => Notify("ELBEREL_V");

        /// <summary>
        /// The VERTICAL_ group from here to VERT_CYCLE shares only a naming prefix. Calling them in
        /// any order gives the same dialogs, since none remembers a previous call.
        /// </summary>
        [CommandMethod("ELBEREL_VERTICAL_ACTIONS")]
        public void ELBEREL_VERTICAL_ACTIONS() => Notify("ELBEREL_VERTICAL_ACTIONS");

        [CommandMethod("ELBEREL_VERTICAL_ASSISTANT")]
        public void ELBEREL_VERTICAL_ASSISTANT() => Notify("ELBEREL_VERTICAL_ASSISTANT");

        [CommandMethod("ELBEREL_VERTICAL_MANAGE")]
        public void ELBEREL_VERTICAL_MANAGE() => Notify("ELBEREL_VERTICAL_MANAGE");

        [CommandMethod("ELBEREL_VERTICAL_SET")]
        public void ELBEREL_VERTICAL_SET() => Notify("ELBEREL_VERTICAL_SET");

        [CommandMethod("ELBEREL_VERTICAL_TOOLS")]
        public void ELBEREL_VERTICAL_TOOLS() => Notify("ELBEREL_VERTICAL_TOOLS");

        [CommandMethod("ELBEREL_VERT_CYCLE")]
        public void ELBEREL_VERT_CYCLE() => Notify("ELBEREL_VERT_CYCLE");

        [CommandMethod("ELBEREL_VIAJANDO")]
        public void ELBEREL_VIAJANDO() => Notify("ELBEREL_VIAJANDO");

        [CommandMethod("ELBEREL_VIEWPORT_FRAME_TO_MODEL")]
        public void ELBEREL_VIEWPORT_FRAME_TO_MODEL() => Notify("ELBEREL_VIEWPORT_FRAME_TO_MODEL");

        /// <summary>
        /// The digits in this name are part of the registered command text. They are not parsed
        /// into arguments.
        /// </summary>
        [CommandMethod("ELBEREL_VPORT_MODEL_TOGGLE_1_2")]
        public void ELBEREL_VPORT_MODEL_TOGGLE_1_2() => Notify("ELBEREL_VPORT_MODEL_TOGGLE_1_2");

        /// <summary>
        /// The four VPS_ commands look like on/off and lock/unlock pairs by name only. Each is
        /// independent, so no command reverses another and their order has no effect on any
        /// viewport.
        /// </summary>
        [CommandMethod("ELBEREL_VPS_LOCK")]
        public void ELBEREL_VPS_LOCK() => Notify("ELBEREL_VPS_LOCK");

        [CommandMethod("ELBEREL_VPS_OFF")]
        public void ELBEREL_VPS_OFF() => Notify("ELBEREL_VPS_OFF");

        [CommandMethod("ELBEREL_VPS_ON")]
        public void ELBEREL_VPS_ON() => Notify("ELBEREL_VPS_ON");

        [CommandMethod("ELBEREL_VPS_UNLOCK")]
        public void ELBEREL_VPS_UNLOCK() => Notify("ELBEREL_VPS_UNLOCK");

        [CommandMethod("ELBEREL_W")]
        public void ELBEREL_W() => Notify("ELBEREL_W");

        /// <summary>
        /// No browser is started and no address is opened. WEBSITE and YOUTUBE below only show the
        /// dialog.
        /// </summary>
        [CommandMethod("ELBEREL_WEBSITE")]
        public void ELBEREL_WEBSITE() => Notify("ELBEREL_WEBSITE");

        [CommandMethod("ELBEREL_WORD_MARKING")]
        public void ELBEREL_WORD_MARKING() => Notify("ELBEREL_WORD_MARKING");

        /// <summary>
        /// No extended data is removed. The XDATA_SSET_ entries below neither create nor list
        /// selection sets; each only calls Notify.
        /// </summary>
        [CommandMethod("ELBEREL_XDATA_CLEAN")]
        public void ELBEREL_XDATA_CLEAN() => Notify("ELBEREL_XDATA_CLEAN");

        [CommandMethod("ELBEREL_XDATA_SSET_CREATE")]
        public void ELBEREL_XDATA_SSET_CREATE() => Notify("ELBEREL_XDATA_SSET_CREATE");

        [CommandMethod("ELBEREL_XDATA_SSET_LIST")]
        public void ELBEREL_XDATA_SSET_LIST() => Notify("ELBEREL_XDATA_SSET_LIST");

        [CommandMethod("ELBEREL_Y")]
        public void ELBEREL_Y() => Notify("ELBEREL_Y");

        [CommandMethod("ELBEREL_YELLOW_TRANSVERSE_BARS")]
        public void ELBEREL_YELLOW_TRANSVERSE_BARS() => Notify("ELBEREL_YELLOW_TRANSVERSE_BARS");

        [CommandMethod("ELBEREL_YOUTUBE")]
        public void ELBEREL_YOUTUBE() => Notify("ELBEREL_YOUTUBE");

        /// <summary>
        /// ZEBRADO and ZEBRADO_EIXO are separate commands. The suffix is part of the name and
        /// changes nothing except the text shown.
        /// </summary>
        [CommandMethod("ELBEREL_ZEBRADO")]
        public void ELBEREL_ZEBRADO() => Notify("ELBEREL_ZEBRADO");

        [CommandMethod("ELBEREL_ZEBRADO_EIXO")]
        public void ELBEREL_ZEBRADO_EIXO() => Notify("ELBEREL_ZEBRADO_EIXO");

        [CommandMethod("ELBEREL_ZEBRA_CROSSING")]
        public void ELBEREL_ZEBRA_CROSSING() => Notify("ELBEREL_ZEBRA_CROSSING");

        [CommandMethod("ELBEREL_ZONA_LIVRE")]
        public void ELBEREL_ZONA_LIVRE() => Notify("ELBEREL_ZONA_LIVRE");

        /// <summary>
        /// Despite its name, this command does not zoom. It only shows the dialog.
        /// </summary>
        [CommandMethod("ELBEREL_ZOOM_TO_VP_FRAME")]
        public void ELBEREL_ZOOM_TO_VP_FRAME() => Notify("ELBEREL_ZOOM_TO_VP_FRAME");

        /// <summary>
        /// CAPCAP_AVG_CURVE and its MULTI variant sit inside the ELBEREL_* region even though their
        /// names start differently. The region is only an editor fold, so the host registers them
        /// exactly like the commands above.
        /// </summary>
        [CommandMethod("CAPCAP_AVG_CURVE")]
        public void CAPCAP_AVG_CURVE() => Notify("CAPCAP_AVG_CURVE");

        /// <summary>
        /// The MULTI suffix here, as with the other _MULT names, does not repeat anything: the
        /// handler makes a single Notify call and returns.
        /// </summary>
        [CommandMethod("CAPCAP_AVG_CURVE_MULTI")]
        public void CAPCAP_AVG_CURVE_MULTI() => Notify("CAPCAP_AVG_CURVE_MULTI");
        #endregion
    }
}
