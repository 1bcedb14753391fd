namespace ElbeRel.Osm;

// Radio de área do CQiOSM — o `which_area` 0/1/2 legado.
public enum OsmAreaMode
{
    EntireScreen,   // tela inteira
    Rectangle,      // caixa delimitada por dois pontos
    Alignment,      // dentro do contorno de um alinhamento
}
