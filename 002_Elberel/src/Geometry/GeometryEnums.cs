namespace Geometry
{
    // Como o ponto foi obtido sobre a curva.
    public enum AcquisitionMethod
    {
        NotEvaluated,
        UndefState,
        WasNotFound,
        Perpendicular,
        ClosestVertex,
        WasAlreadyOnCurve,
        ThroughCalculations,
    }

    // Objeto inserido pelo divisor da curva.
    public enum DividerObject
    {
        Point,
        Block,
        Sectionate,
    }

    // Espaçamento do divisor: por medida ou por número de partes.
    public enum DividerSpacingMode
    {
        Measure,
        Divide,
    }

    public enum FoundMethodology
    {
        NotEvaluated = -1,
        UndefState = 0,
        WasNotFound = 1,
        Perpendicular = 2,
        ClosedCurve = 3,
        OnCurveClosed = 4,
        OnCurveOpen = 5,
    }

    // Posição de um ponto em relação à curva.
    public enum PositionState
    {
        NotInit = -1,
        Undef = 0,
        LeftOrInside = 1,
        RightOrOutside = 2,
        OnVertex = 3,
        OnSegment = 4,
    }

    // Critério de ordenação de coordenadas.
    public enum SortCoordsOption
    {
        Undef,
        ExtensionAlongLine,
        ExtensionToLine,
        X,
        Y,
        DistFromRefPt,
        PolarAngle,
    }
}

namespace Geometry
{
    // Taxonomia de um eixo (o "Tipo" da curva em texto).
    public enum CurveType
    {
        Undefined,
        Rodoviario,
        Ferroviario,
        Hidroviario,
    }

    // Interpolação de um segmento entre um vértice e o próximo.
    public enum InterpolationTypes
    {
        Linear,
        Arc,
    }
}
