using ElbeRel.Cad;

namespace ElbeRel.Vertical;

// Porta do Core para o que a sinalização vertical precisa do host: estende ICadUi (log, erro,
// prompt) com os verbos de checar e inserir o bloco da placa no desenho
// (antes dentro do comando Sign do widget).
public interface IVerticalHost : ICadUi
{
    // Existe no desenho um bloco com este nome (`TryGetBlockId` do legado,
    // chamado após `Transaction.Flush`). Tabela de blocos só leitura —
    // sem transação. O Core valida o insert ANTES de chamar
    // `InsertSignBlock`.
    bool BlockExistsInDrawing(string blockName);

    // Insere o bloco na fonte: `ResiduousBlock` + `VerticalSignClass`
    // + `scaleMatrix` por eixo (scaleY em módulo — bordo esquerdo é
    // responsabilidade da `Rotation` já calculada) + `RotationTransformByReferencePoint`
    // + `Transaction.Flush()` + `DrawableGenerateForSign`. A atribuição de
    // atributos segue na borda. Retorna o Handle como string em `handle`.
    bool InsertSignBlock(ResolvedPlaca placa, Geometry.Point insertionPoint, double rotationRadians, double scale, System.Collections.Generic.IDictionary<string, string> attributes, out string handle);
}
