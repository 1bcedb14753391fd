using System.Collections.Generic;
using ElbeRel.Cad;
using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Items;

// Verbos de host que a inserção de itens precisa do CadUi/Form (a mecânica de
// posicionar/escalar/rotacionar os blocos continuará nos forms do widget). O
// Core passa a decisão via este callback e não depende de widget concreto.
public interface IItemInsertHost : ICadUi
{
    // Eixo ativo escolhido ("" em PromptForCurve do legado).
    CurveElement GetEixo();

    // Seleção de ponto: estaca no eixo (com projeção opcional) ou clique
    // livre. O legado coagia km pelo ângulo/fs (sempre perpendicular).
    Point PickBasePoint(ItemPlacementMode mode);

    // Nomes dos itens da biblioteca do CADCap (FormItemEditor.TreeView legada).
    IReadOnlyList<string> ListLibraryItems();

    // Carrega as definições (blocos) do item antes de inserir — o
    // FormItemEditor legado só montava o TreeView quando eram lidas.
    bool LoadBlock(string itemName);

    // Insere o bloco no ponto, com angulo e escalas. Retorna o handle
    // persistente da entidade criada.
    bool InsertItem(string itemName, Point insertionPoint, double rotationRadians, double scaleX, double scaleY, bool include3D, out string handle);
}
