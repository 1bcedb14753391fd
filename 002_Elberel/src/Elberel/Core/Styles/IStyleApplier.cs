using ElbeRel.Cad;
using Geometry;
using Microsoft.Win32;
using System;
using System.Collections.Generic;

namespace ElbeRel.Core.Styles
{
    // ─── Interface do verbo de aplicação de estilo ────────────────────────────
    // Segue o padrão IXxxApply do projeto: o widget implementa, o Core consome.
    public interface IStyleApplier
    {
        // Caminho único aceito pela v1: o .capstyle EXPORTADO (FormStyleExport).
        // Layouts .scr/config do CapSign legado NÃO são formato de chegada.
        void ApplyStyleToDrawing(string filePath);

        // Camadas do desenho aberto, como o legado `DWGLayers`
        // (source/gui/FormStyleManager.cs). A interface é VISÃO:
        // aqui não trafega IDrawingLayer concreto nem dado do desenho.
        IReadOnlyList<DrawingLayerInfo> ReadDrawingLayers();

        // Migração .scr/config legado para StyleScript — exceção única autorizada.
        void MigrateStyle(string styleInputName);

        // Nome (sem extensão) do desenho do documento atual, `cadApp.ActiveDocument.Name`.
        // O Core consome para localizar o `.style` externo — a decisão (não a mecânica).
        string CurrentDrawingName { get; }

        // Selecionar/capturar um ponto na tela (o `ScreenPointCapture` do legado).
        // null quando cancelado. Verbo da fronteira: o
        // Core consome o RESULTADO, nunca o ICadGrip/CadUi que capturou. Usado pelo
        // Origin hook do `.capstyle`.
        (double X, double Y)? PickPoint(string prompt);

        // Indice de cor ACI do AutoCAD, no `ActiveDocument.Color` que o app exibe.
        // O seletor de cor do widget (WindowsFormsHost) consome o INDICE — o widget
        // nunca toca `cadApp` (fronteira FROZEN). `ACI.Red` e o padrao indefinido.
        AcColor PickColor(int currentColorIndex);

        // Leitura de chave do config do desenho (a antiga `GetSettingFromAcad`): o
        // engine de folha decide o que procurar (`Folha.Nome`, `Folha.TipoQuadro`)
        // e o widget le no `ActiveDocument.GetVariable` (fronteira FROZEN). Chave
        // ausente -> "0". Usa para achar os grupos do quadro do desenho.
        string ReadDwgConfigItem(string key);

        // Instala os PropertySets de um `.capstyle` no desenho — o legado
        // `InstallPSets` (`source/gui/FormStyleManager.cs`) no método do script
        // (`TratarPontos.cs`). O Core passa o caminho do `.capstyle`; a instalação
        // (dicionário `ACAD_ITEMPSET` do `ActiveDocument.Database` +
        // `MergeWithExistingDefinitions`, assemblies do widget) fica no widget
        // (fronteira FROZEN — nenhum tipo do host passa daqui). O diálogo de
        // substituição ("deseja substituí-los?") segue no widget via `ICadUi.Msg`.
        // Sem `.capstyle` -> no-op (was-defensive `CapStyleExists`).
        void InstallPSets(string capstylePath);

        // Estado atual dos PropertySets do desenho (BlockPSetDef) — o legado
        // `LerPSetsDesenho` (`FormStylePsetsTab.cs`). Fonte de verdade do terceiro
        // modo (Dwg) do tab e da seção `/enhanced/psetsDefinitions` do envelope.
        // Sem documento ou sem os PSets -> lista vazia (nunca nulo).
        List<PropertySet> ReadDwgPropertySets();

        // Abre o Block Manager do AutoCAD — `acedCmdS({"PROPERTIESETMANAGER"})`
        // legado (FormStylePsetsTab.btnAplicarPsets_Click). O Core decide
        // DISPARAR; nenhum tipo do host passa daqui.
        void OpenPsetManager();
    }

    // ─── Interface do tab de PropertySets do Estilo ───────────────────────────
    // Ritual idêntico em todos os tabs (Princípio XII → decompõe em Princípios):
    //   Populate → editar ao vivo → Collect → Validate → monta o StyleScript.
    // O Core NÃO referencia nenhum tipo concreto de tab.
    public interface IStyleTab
    {
        void Populate(CapStyle style);
        void Collect(CapStyle style);
        bool Validate();
        event EventHandler DataChanged;
    }
}
