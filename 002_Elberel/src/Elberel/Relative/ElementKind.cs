namespace ElbeRel.Relative;

// Tipo de peça da placa. Decidido pelo seletor da entidade pega.
public enum ElementKind
{
    Box,        // caixa (LWPolyline), sem texto
    Text,       // texto da entidade pega (Text/MText)
    Picto,      // da legenda salva (grafo de nós/segmentos), +entrelinha
    Arrow,      // seta vetorial da entidade pega (entidades copiadas)
}
