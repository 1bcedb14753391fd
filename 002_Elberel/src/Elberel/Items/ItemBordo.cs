namespace ElbeRel.Items;

// Radio "Direito"/"Esquerdo" da fileForm legada (afeta o angulo do item).
public enum ItemBordo
{
    Direito,
    Esquerdo,
}
