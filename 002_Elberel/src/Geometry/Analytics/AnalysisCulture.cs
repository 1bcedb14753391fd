namespace Geometry.Analytics;

// Cultura para o separador decimal da análise — culturas do legado
// (`source/base/Draw/Signableness.cs`, variável `culture`).
public enum AnalysisCulture
{
    Brasil,
    Peru,
}
