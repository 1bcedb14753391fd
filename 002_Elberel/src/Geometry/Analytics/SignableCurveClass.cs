namespace Geometry.Analytics;

// Saída de um critério para UMA curva de um trecho (o SignableResult do legado).
public enum SignableCurveClass
{
    // Somatório de ângulos ≤ thresholdAngle OU raioMedReal > thresholdRadius.
    None,

    // Ângulo ≤ acenInitialAngle: as duas vizinhas são muito retas.
    Acentuada,

    // Curva a sinalizar.
    Sinalizavel,

    // Relacionamento de diâmetro (rmi, rMax) aponta curva em U.
    CurvaU,

    // Placa de tangência.
    Tangente,
}
