using System.Collections.Generic;

namespace Geometry.Alignment;

// Fonte de alinhamentos do Civil: lista os nomes e extrai os dados de um.
public interface ICivilAlignmentSource
{
    IReadOnlyList<string> ListAlignments();
    CivilAlignmentData Extract(string alignmentName);
}
