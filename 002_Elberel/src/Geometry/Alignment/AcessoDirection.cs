namespace Geometry.Alignment;

// Sentido do acesso: saída ou entrada.
public enum AcessoDirection
{
    Out,
    In,
}
