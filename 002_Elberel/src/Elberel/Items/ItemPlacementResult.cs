using Geometry;
using Point = Geometry.Point;

namespace ElbeRel.Items;

// Resultado do posicionamento: ponto de inserção, rotação e estaca no eixo ativo.
public struct ItemPlacementResult
{
    public Point InsertionPoint;
    public double RotationRadians;
    public double Station;
}
