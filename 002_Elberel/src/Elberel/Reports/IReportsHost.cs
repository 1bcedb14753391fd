using ElbeRel.Cad;
using Geometry;

namespace ElbeRel.Reports;

// Host do relatório para o Core: estende CadUi com a consulta de seleção.
public interface IReportsHost : ICadUi
{
    // Porta para a consulta Seleção/Filtro do verbo `Reports`.
    Space GetSelectionSpace();
}
