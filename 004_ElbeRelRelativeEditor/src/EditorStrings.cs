/*
 * Supplies the editor's user-visible text in Portuguese, English and Spanish, choosing the variant
 * at read time rather than keeping separate tables. The current language code lives in the static
 * Lang field. Lang is seeded from the stored user preference when the class is first used, and is
 * changed afterwards through Set, which updates the field and also tries to persist the choice.
 * Almost every text property routes its three variants through T, so a property read after Set
 * returns the new language. A string already read and held elsewhere keeps its old wording until
 * it is read again. A few texts, such as GrpCad, PnlAuto and DlgOk, are plain literals and never
 * change with the language.
 */
using ElbeRel.Core;

namespace ElbeRel.Relative.Editor
{
    /// <summary>UI strings in Portuguese (default), English and Spanish; the choice is kept in the user preferences.</summary>
    public static class EditorStrings
    {
        /// <summary>
        /// Key under which Load and Set read and write the language code; changing it would stop
        /// Load from seeing a choice saved under the old key.
        /// </summary>
        public const string PrefKey = "capsign.editor.language";

        /// <summary>
        /// Accepts only the exact, case-sensitive codes "en" and "es" and maps anything else to
        /// "pt". For example, a stored "EN" or "fr" yields "pt", so Lang always starts as one of
        /// the three codes T distinguishes.
        /// </summary>
        private static string Load()
        {
            string saved = UserPreferences.Read(PrefKey, "");
            return saved == "en" || saved == "es" ? saved : "pt";
        }

        /// <summary>
        /// Initialised by Load on first use of the class. It is a public field, so a direct
        /// assignment skips Set's coercion and persistence; T still treats any value other than
        /// "en" or "es" as Portuguese.
        /// </summary>
        public static string Lang = Load();

        /// <summary>
        /// Switches the language for the running session and tries to store it for later sessions.
        /// </summary>
        public static void Set(string lang)
        {
            // Unknown codes, including null, are coerced to "pt" before anything is stored. For
            // example, Set("de") both activates and persists "pt", never "de".
            if (lang != "pt" && lang != "en" && lang != "es") lang = "pt";
            // The field is assigned before the write, so the new language takes effect in memory
            // even if persisting it throws.
            Lang = lang;
            // Any exception from the preferences store is swallowed, so a failed write leaves the
            // choice active only for this session and it may not survive into the next one.
            try { UserPreferences.Write(PrefKey, lang); } catch { }
        }

        /// <summary>
        /// Picks by position: "en" returns the second argument, "es" the third, and every other
        /// value the first. For example, with Lang set to "es", BtnBox yields "Caja". Each property
        /// below is a getter that calls T, so nothing is cached and every read reflects the latest
        /// Lang.
        /// </summary>
        private static string T(string pt, string en, string es) =>
            Lang == "en" ? en : Lang == "es" ? es : pt;

        /// <summary>
        /// Every translated property passes its variants in the order Portuguese, English, Spanish.
        /// Swapping two arguments would show one language's text under another language's setting.
        /// </summary>
        public static string GrpElements => T("Elementos", "Elements", "Elementos");
        public static string GrpHistory => T("Histórico", "History", "Historial");
        public static string GrpFile => T("Arquivo", "File", "Archivo");
        /// <summary>
        /// Returned as a literal, not through T, so it reads the same in all three languages and is
        /// unaffected by Set.
        /// </summary>
        public static string GrpCad => "CAD";
        public static string GrpLang => T("Idioma", "Language", "Idioma");
        public static string BtnText => T("Texto", "Text", "Texto");
        /// <summary>
        /// Caption and tooltip pairs such as BtnText and TipText each read Lang independently
        /// through T, so they always switch language together.
        /// </summary>
        public static string TipText => T(
            "Adicionar linha de texto (métricas reais Série Em/D)",
            "Add a text line (real Serie Em/D metrics)",
            "Agregar línea de texto (métricas reales Serie Em/D)");
        public static string BtnBox => T("Caixa", "Box", "Caja");
        public static string TipBox => T(
            "Adicionar caixa genérica (futuro picto/seta)",
            "Add a generic box (future picto/arrow)",
            "Agregar caja genérica (futuro picto/flecha)");
        public static string BtnDelete => T("Excluir", "Delete", "Eliminar");
        /// <summary>
        /// The Spanish variant names the Del key by its Spanish keyboard label, Supr. The text only
        /// describes the shortcut and binds no key.
        /// </summary>
        public static string TipDelete => T(
            "Excluir elemento selecionado (Del)",
            "Delete the selected element (Del)",
            "Eliminar elemento seleccionado (Supr)");
        public static string BtnUndo => T("Desfazer", "Undo", "Deshacer");
        /// <summary>
        /// Shortcut hints are only wording here; nothing in this class binds Ctrl+Z or Ctrl+Y, so
        /// the text has to be kept in step with the keys actually handled.
        /// </summary>
        public static string TipUndo => T("Desfazer (Ctrl+Z)", "Undo (Ctrl+Z)", "Deshacer (Ctrl+Z)");
        public static string BtnRedo => T("Refazer", "Redo", "Rehacer");
        public static string TipRedo => T("Refazer (Ctrl+Y)", "Redo (Ctrl+Y)", "Rehacer (Ctrl+Y)");
        public static string BtnNew => T("Novo", "New", "Nuevo");
        public static string TipNew => T(
            "Nova placa (o documento atual pode ser recuperado com Ctrl+Z)",
            "New sign (the current document is one Ctrl+Z away)",
            "Nueva placa (el documento actual se recupera con Ctrl+Z)");
        /// <summary>
        /// Shares its promise of undoing the replacement with TipNew; both texts are fixed wording
        /// and are not checked against any behaviour.
        /// </summary>
        public static string MsgNewConfirm => T(
            "Iniciar uma nova placa? O conteúdo atual será substituído (recuperável com Ctrl+Z).",
            "Start a new sign? The current content is replaced (recoverable with Ctrl+Z).",
            "¿Iniciar una nueva placa? El contenido actual será reemplazado (recuperable con Ctrl+Z).");
        public static string StNewDoc => T(
            "Nova placa.", "New sign.", "Nueva placa.");
        public static string BtnSave => T("Salvar", "Save", "Guardar");
        public static string TipSave => T(
            "Salvar documento CapRelative (JSON)",
            "Save the CapRelative document (JSON)",
            "Guardar documento CapRelative (JSON)");
        public static string BtnOpen => T("Abrir", "Open", "Abrir");
        public static string TipOpen => T(
            "Abrir documento CapRelative (JSON)",
            "Open a CapRelative document (JSON)",
            "Abrir documento CapRelative (JSON)");
        public static string BtnImport => T("Importar", "Import", "Importar");
        public static string TipImport => T(
            "Importar CapSign JSON (placa padrão → editável)",
            "Import CapSign JSON (standard sign → editable)",
            "Importar CapSign JSON (placa estándar → editable)");
        public static string BtnDrawCad => T("Desenhar no CAD", "Draw in CAD", "Dibujar en CAD");
        public static string TipDrawCad => T(
            "Desenhar a placa no desenho atual",
            "Draw the sign in the current drawing",
            "Dibujar la placa en el dibujo actual");
        public static string BtnDwg => T("Inserir DWG", "Insert DWG", "Insertar DWG");
        public static string BtnFrame => T("Borda", "Border", "Borde");
        public static string TipFrame => T(
            "Contornar um elemento com borda arredondada (clique no alvo)",
            "Wrap an element with a rounded border (click the target)",
            "Contornear un elemento con borde redondeado (clic en el objetivo)");
        public static string BtnPatch => T("Fundo", "Background", "Fondo");
        public static string TipPatch => T(
            "Fundo colorido atrás de um elemento (clique no alvo)",
            "Coloured background behind an element (click the target)",
            "Fondo de color detrás de un elemento (clic en el objetivo)");
        public static string BtnModule => T("Módulo", "Module", "Módulo");
        public static string TipModule => T(
            "Inserir novo módulo abaixo (a placa vira uma pilha de módulos)",
            "Insert a new module below (the sign becomes a module stack)",
            "Insertar nuevo módulo abajo (la placa se vuelve una pila de módulos)");
        public static string BtnDelModule => T(
            "Excluir módulo vazio", "Delete empty module", "Eliminar módulo vacío");
        public static string TipDwg => T(
            "Inserir a geometria de um dwg/dxf (ex.: bloco R-1) como elemento",
            "Insert a dwg/dxf's geometry (e.g. an R-1 block) as an element",
            "Insertar la geometría de un dwg/dxf (ej.: bloque R-1) como elemento");
        public static string BtnDwgLib => T("Biblioteca...", "Library...", "Biblioteca...");
        public static string TipDwgLib => T(
            "Escolher um bloco na biblioteca do projeto, com miniaturas",
            "Pick a block from the project library, with thumbnails",
            "Elegir un bloque de la biblioteca del proyecto, con miniaturas");
        public static string PnlNewText => T("NOVO TEXTO", "NEW TEXT", "NUEVO TEXTO");
        public static string PnlContent => T("Conteúdo", "Content", "Contenido");
        /// <summary>
        /// The unit is part of the label only: this one says millimetres, while PnlWidthM,
        /// PnlHeightM and PnlModule say metres. No conversion happens in this class.
        /// </summary>
        public static string PnlHletra => T("H letra (mm)", "Letter height (mm)", "H letra (mm)");
        public static string PnlSign => T("PLACA", "SIGN", "PLACA");
        public static string PnlPreset => T("Cor (preset)", "Colour (preset)", "Color (preset)");
        /// <summary>
        /// The 5 cm figure is fixed text in all three variants, not a computed value.
        /// </summary>
        public static string PnlChapa => T("Valores de chapa (5 cm)", "Sheet-metal values (5 cm)", "Valores de chapa (5 cm)");
        public static string PnlSeams => T("Emendas entre módulos", "Module seams", "Uniones entre módulos");
        public static string PnlPreview => T("Preview placa", "Sign preview", "Vista previa placa");
        public static string PnlDet => T(
            "Detalhamento (folha DET)", "Detail sheet (DET)", "Detallado (hoja DET)");
        public static string PnlPlateDims => T(
            "DIMENSÕES (m) — digite p/ travar", "DIMENSIONS (m) — type to lock",
            "DIMENSIONES (m) — escriba p/ fijar");
        /// <summary>
        /// Single-letter axis labels: Portuguese and Spanish share L and A, while English uses W
        /// and H, so the same field shows different letters depending on Lang.
        /// </summary>
        public static string PnlW1 => T("L", "W", "L");
        public static string PnlH1 => T("A", "H", "A");
        /// <summary>
        /// Untranslated like GrpCad and DlgOk, so it ignores Lang.
        /// </summary>
        public static string PnlAuto => "auto";
        public static string PnlModule => T("MÓDULO (m)", "MODULE (m)", "MÓDULO (m)");
        /// <summary>
        /// Only the English variant adds a gloss in parentheses; the term Respiro itself is kept in
        /// all three languages.
        /// </summary>
        public static string PnlRespiro => T("Respiro", "Respiro (breathing gap)", "Respiro");
        public static string PnlNewBox => T("NOVA CAIXA (m)", "NEW BOX SIZE (m)", "NUEVA CAJA (m)");
        public static string PnlWidth => T("Largura", "Width", "Ancho");
        public static string PnlHeight => T("Altura", "Height", "Alto");
        public static string PnlSelected => T("ELEMENTO SELECIONADO", "SELECTED ELEMENT", "ELEMENTO SELECCIONADO");
        public static string PnlSelText => T("Texto", "Text", "Texto");
        public static string PnlWidthM => T("Largura (m)", "Width (m)", "Ancho (m)");
        public static string PnlHeightM => T("Altura (m)", "Height (m)", "Alto (m)");
        public static string PnlShowAll => T("Mostrar todas as relações", "Show all relations", "Mostrar todas las relaciones");
        public static string StReady => T(
            "Adicione o primeiro texto para começar.", "Add the first text to begin.",
            "Agregue el primer texto para comenzar.");
        public static string StBoxAdded => T(
            "Caixa adicionada (centralizada). Adicione mais para referenciar.",
            "Box added (centred). Add more to snap against it.",
            "Caja agregada (centrada). Agregue más para referenciar.");
        public static string StTextAdded => T(
            "Texto adicionado (centralizado). Adicione mais elementos para referenciar.",
            "Text added (centred). Add more elements to snap against it.",
            "Texto agregado (centrado). Agregue más elementos para referenciar.");
        public static string StPlaceHint => T(
            "Mova sobre a área para referenciar; clique para soltar.",
            "Move over the canvas to snap; click to drop.",
            "Mueva sobre el área para referenciar; clic para soltar.");
        /// <summary>
        /// The 50 mm threshold is fixed wording in every variant rather than a value passed in, so
        /// it reads the same whatever limit is applied when measuring.
        /// </summary>
        public static string StTextNotMeasurable => T(
            "Texto não mensurável — verifique conteúdo e H letra (≥ 50 mm).",
            "Text not measurable — check content and letter height (≥ 50 mm).",
            "Texto no mensurable — verifique contenido y H letra (≥ 50 mm).");
        /// <summary>
        /// The English text is terser than the other two, which both say that an element was added.
        /// </summary>
        public static string StDropped => T("Elemento adicionado.", "Dropped.", "Elemento agregado.");
        /// <summary>
        /// The English variant names the compound snap as "multi" as well, while Portuguese and
        /// Spanish speak only of a compound reference.
        /// </summary>
        public static string StDroppedMulti => T(
            "Referência composta aplicada.", "Compound (multi) snap committed.",
            "Referencia compuesta aplicada.");
        public static string StAddFailed => T("Falha ao adicionar.", "Add failed.", "Error al agregar.");
        public static string StAddFirstHint => T(
            "Adicione um primeiro elemento antes.", "Add a first element before adding more.",
            "Agregue un primer elemento antes.");
        public static string StNoSnap => T(
            "Sem referência no alcance — solte sobre um elemento.",
            "No snap in range — release over an element.",
            "Sin referencia al alcance — suelte sobre un elemento.");
        public static string StReanchored => T("Reancorado.", "Re-anchored.", "Reanclado.");
        public static string StReanchoredMulti => T(
            "Reancorado (composto).", "Re-anchored (compound).", "Reanclado (compuesto).");
        public static string StMoveRejected => T(
            "Movimento rejeitado (criaria ciclo).", "Move rejected (would create a cycle).",
            "Movimiento rechazado (crearía ciclo).");
        public static string StMoveCancelled => T(
            "Movimento cancelado — sem referência no alcance.", "Move cancelled — no snap in range.",
            "Movimiento cancelado — sin referencia al alcance.");
        public static string StUndone => T("Desfeito.", "Undone.", "Deshecho.");
        public static string StRedone => T("Refeito.", "Redone.", "Rehecho.");
        public static string StNothingUndo => T("Nada a desfazer.", "Nothing to undo.", "Nada que deshacer.");
        public static string StNothingRedo => T("Nada a refazer.", "Nothing to redo.", "Nada que rehacer.");
        public static string StCantDeleteOnly => T(
            "Não é possível excluir o único elemento.", "Can't delete the only element.",
            "No se puede eliminar el único elemento.");
        public static string StDeleteFailed => T("Falha ao excluir.", "Delete failed.", "Error al eliminar.");
        public static string StDeleted => T(
            "Excluído (dependentes reancorados).", "Deleted (dependents re-homed).",
            "Eliminado (dependientes reanclados).");
        /// <summary>
        /// These status texts act as prefixes. Portuguese and Spanish end in ": " and English in a
        /// single space, so appending a name such as plan.json gives "Saved plan.json" in English
        /// but "Salvo: plan.json" in Portuguese.
        /// </summary>
        public static string StSaved => T("Salvo: ", "Saved ", "Guardado: ");
        public static string StLoaded => T("Aberto: ", "Loaded ", "Abierto: ");
        public static string StImported => T("Importado: ", "Imported ", "Importado: ");
        /// <summary>
        /// Portuguese and Spanish give StOpened the same text as StLoaded, while English
        /// distinguishes "Loaded" from "Opened".
        /// </summary>
        public static string StOpened => T("Aberto: ", "Opened ", "Abierto: ");
        /// <summary>
        /// Another prefix, ending in ": " in all three languages, so appended detail follows the
        /// colon.
        /// </summary>
        public static string StFileNotFound => T("Arquivo não encontrado: ", "File not found: ",
            "Archivo no encontrado: ");
        public static string MsgOpenReplaceConfirm => T(
            "Abrir esta placa e substituir a que está na tela?",
            "Open this sign and replace the one on screen?",
            "¿Abrir esta placa y reemplazar la que está en pantalla?");
        /// <summary>
        /// The sheet code DET appears verbatim in the Portuguese and Spanish variants; the English
        /// variant writes "sheet view" and "detail sheet" instead.
        /// </summary>
        public static string StDetReadOnly => T(
            "Folha DET é somente leitura — desmarque Detalhamento para editar.",
            "Sheet view is read-only — uncheck the detail sheet to edit.",
            "Hoja DET es solo lectura — desmarque Detallado para editar.");
        public static string StNothingToDraw => T(
            "Nada mensurável para desenhar.", "Nothing measurable to draw.",
            "Nada mensurable para dibujar.");
        public static string StCadPrepFailed => T(
            "Não foi possível preparar o desenho.", "Could not prepare the drawing.",
            "No fue posible preparar el dibujo.");
        public static string StDrawnCad => T("Placa desenhada no CAD.", "Sign drawn in CAD.",
            "Placa dibujada en el CAD.");
        /// <summary>
        /// Ends in ": " in every variant, like StShapeUnreadable and StDrawFailed, so any appended
        /// error detail follows the colon.
        /// </summary>
        public static string StDrawCadError => T(
            "Erro ao desenhar no CAD: ", "Error drawing in CAD: ", "Error al dibujar en el CAD: ");
        public static string StShapeAdded => T(
            "Forma adicionada (centralizada). Adicione mais elementos para referenciar.",
            "Shape added (centred). Add more elements to snap against it.",
            "Forma agregada (centrada). Agregue más elementos para referenciar.");
        public static string StShapeUnreadable => T(
            "Não foi possível ler a forma: ", "Could not read the shape: ",
            "No fue posible leer la forma: ");
        public static string StWrapHint => T(
            "Clique no elemento a contornar.", "Click the element to wrap.",
            "Clic en el elemento a contornear.");
        public static string StWrapNeedsTarget => T(
            "Clique sobre um elemento existente.", "Click on an existing element.",
            "Clic sobre un elemento existente.");
        public static string StWrapped => T(
            "Adicionado — a margem acompanha o elemento.", "Added — the margin follows the element.",
            "Agregado — el margen acompaña al elemento.");
        public static string PnlColor => T("Cor", "Colour", "Color");
        public static string PnlSerie => T("Série (alfabeto)", "Serie (alphabet)", "Serie (alfabeto)");
        public static string PnlMargin => T("Margem (m)", "Margin (m)", "Margen (m)");
        public static string PnlModuleColor => T("Cor do módulo", "Module colour", "Color del módulo");
        public static string StModuleAdded => T(
            "Módulo inserido — os próximos elementos entram nele.",
            "Module inserted — new elements land in it.",
            "Módulo insertado — los próximos elementos entran en él.");
        public static string NewLinePlaceholder => T("TEXTO", "TEXT", "TEXTO");
        /// <summary>
        /// Describes the inline-edit keys and mouse actions as text only; Enter, Esc, click and
        /// double-click are not handled in this class.
        /// </summary>
        public static string StInlineEdit => T(
            "Edite o texto — clique para posicionar o cursor, duplo clique seleciona tudo; Enter confirma, Esc cancela.",
            "Edit the text — click to place the caret, double-click selects it all; Enter confirms, Esc cancels.",
            "Edite el texto — clic para colocar el cursor, doble clic selecciona todo; Enter confirma, Esc cancela.");
        public static string StTextChanged => T("Texto alterado.", "Text changed.", "Texto modificado.");
        public static string StBandAdded => T(
            "Faixa inserida em toda a largura — os próximos elementos entram nela.",
            "Full-width band inserted — new elements land in it.",
            "Franja insertada a todo el ancho — los próximos elementos entran en ella.");
        public static string StModuleDeleted => T("Módulo removido.", "Module removed.",
            "Módulo eliminado.");
        public static string StModuleDeleteNotEmpty => T(
            "Só é possível excluir um módulo vazio (e não o único).",
            "Only an empty module can be deleted (and not the only one).",
            "Solo se puede eliminar un módulo vacío (y no el único).");
        /// <summary>
        /// Also names Esc as the cancel key; the matching outcome text is StCancelled.
        /// </summary>
        public static string StModuleInsertHint => T(
            "Mova para escolher a posição — a linha mostra a largura; clique para inserir (Esc cancela).",
            "Move to choose the position — the line shows the width; click to insert (Esc cancels).",
            "Mueva para elegir la posición — la línea muestra el ancho; clic para insertar (Esc cancela).");
        public static string StCancelled => T("Cancelado.", "Cancelled.", "Cancelado.");
        public static string StDrawNothing => T(
            "Nada a desenhar (documento não resolvido).", "Nothing to draw (the document has not been solved).",
            "Nada que dibujar (documento no resuelto).");
        /// <summary>
        /// The log path is literal text including %TEMP%. This class does not expand the
        /// environment variable, so the placeholder reaches the caller verbatim, and the trailing
        /// ": " leaves room for appended detail.
        /// </summary>
        public static string StDrawFailed => T(
            "Falha ao desenhar — registrado em %TEMP%/elberel/capsign.editor.log: ",
            "Draw failed — logged to %TEMP%/elberel/capsign.editor.log: ",
            "Error al dibujar — registrado en %TEMP%/elberel/capsign.editor.log: ");
        public static string BtnArrow => T("Seta", "Arrow", "Flecha");
        public static string TipArrow => T(
            "Inserir seta (clique no alvo para posicionar)",
            "Insert an arrow (click to place it)",
            "Insertar flecha (clic para posicionarla)");
        /// <summary>
        /// Identical to BtnArrow in every language, but kept as a separate property so the dialog
        /// title and the button caption can diverge without affecting each other.
        /// </summary>
        public static string DlgArrowTitle => T("Seta", "Arrow", "Flecha");
        public static string DlgArrowPick => T(
            "Escolha a direcao; clique na placa para posicionar.",
            "Pick the direction, then click the sign to place it.",
            "Elija la direccion; haga clic en la placa para posicionarla.");
        /// <summary>
        /// The same word in all three variants but still routed through T, unlike GrpCad, so
        /// translating it later only means changing an argument.
        /// </summary>
        public static string BtnPicto => T("Picto", "Picto", "Picto");
        public static string TipPicto => T(
            "Inserir pictograma (clique no alvo para posicionar)",
            "Insert a pictogram (click to place it)",
            "Insertar pictograma (clic para posicionarlo)");
        public static string DlgPictoTitle => T("Pictograma", "Pictogram", "Pictograma");
        public static string DlgPictoPick => T(
            "Escolha o pictograma; clique na placa para posicionar.",
            "Pick the pictogram, then click the sign to place it.",
            "Elija el pictograma; haga clic en la placa para posicionarlo.");
        /// <summary>
        /// The new-sign dialog title repeats StNewDoc's wording without the full stop; the two are
        /// separate properties and must be edited separately.
        /// </summary>
        public static string DlgTemplateTitle => T("Nova placa", "New sign", "Nueva placa");
        public static string DlgTemplatePick => T(
            "Começar a partir de:", "Start from:", "Comenzar a partir de:");
        public static string DlgTemplateFilter => T("Filtrar:", "Filter:", "Filtrar:");
        public static string DlgTemplateNone => T(
            "Nenhum modelo corresponde ao filtro.", "No template matches the filter.",
            "Ningun modelo coincide con el filtro.");
        /// <summary>
        /// Labels a millimetre value, unlike DlgShapeHeight below, which asks for metres.
        /// </summary>
        public static string DlgTemplateHeight => T(
            "Altura de letra do projeto (mm)", "Project letter height (mm)",
            "Altura de letra del proyecto (mm)");
        /// <summary>
        /// DlgShapeNatural, DlgShapeHeight and DlgShapeHint together ask for a height in metres.
        /// For example, a block drawn 600 units tall in a millimetre drawing would be entered as
        /// 0.6.
        /// </summary>
        public static string DlgShapeTitle => T("Inserir forma", "Insert shape", "Insertar forma");
        public static string DlgShapeNatural => T("Tamanho no arquivo:", "Size in the file:",
            "Tamaño en el archivo:");
        public static string DlgShapeHeight => T("Altura desejada (m)", "Target height (m)",
            "Altura deseada (m)");
        public static string DlgShapeHint => T(
            "Blocos desenhados em mm: digite a altura real em metros.",
            "Blocks drawn in mm: type the real-world height in metres.",
            "Bloques dibujados en mm: escriba la altura real en metros.");
        /// <summary>
        /// Returned as a literal in every language, while DlgCancel beside it goes through T and
        /// changes with Lang.
        /// </summary>
        public static string DlgOk => "OK";
        public static string DlgCancel => T("Cancelar", "Cancel", "Cancelar");
    }
}
