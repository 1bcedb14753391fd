namespace ElbeRel.Vertical;

// Direito/Esquerdo do bordo do eixo (Sign.cs legado).
// A leitura do modelo já retorna o bordo interno; o flip vira a reta
// de "bordo contrário".
public enum BordoLado
{
    Direito,
    Esquerdo,
}
