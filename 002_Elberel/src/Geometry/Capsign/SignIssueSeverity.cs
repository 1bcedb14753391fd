namespace Geometry.Capsign;

// Gravidade de um `SignIssue`. *Em erro* (`Warning`) bloqueia a geração da placa
// (`SignArtworkCompiler.Compile` → `Blocked`); `Advisory` só acompanha o artefacto
// (decisão de projeto: erro ortográfico em placa é inadmissível em campo; métrica
// comprida e sugestões de correção são informative).
public enum SignIssueSeverity
{
    Advisory,
    Warning,
}
