namespace Geometry.Marking;

// Limpeza do contorno da via frente do marco de referência:
// Trim = Limpeza_-_Frente_da_via_-_Trimm;
// Break = Limpeza_-_Frente_da_via_-_Break.
public enum RoadCleanMode
{
    Trim,
    Break,
}
