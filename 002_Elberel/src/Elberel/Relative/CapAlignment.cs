namespace ElbeRel.Relative;

// Âncora 9 posições (THE legacy alignment combo). Mesma numeração das 9 FQUAD do
// legado (0-2 baixo, 3-5 centro, 6-8 topo; col 0-2). Physical anchors, not the
// left-to-right reading the old names implied.
public enum CapAlignment
{
    BottomLeft,      // fq0:  x↓ y↓
    BottomCenter,    // fq1:  x↓ y=
    BottomRight,     // fq2:  x↓ y↑
    MiddleLeft,      // fq3:  x= y↓
    MiddleCenter,    // fq4:  x= y=
    MiddleRight,     // fq5:  x= y↑
    TopLeft,         // fq6:  x↑ y↓
    TopCenter,       // fq7:  x↑ y=
    TopRight,        // fq8:  x↑ y↑
}
