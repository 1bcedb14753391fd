namespace ElbeRel.Marking;

// Radio dos três métodos de seleção do curve do ZigZag duplo (cmInfo).
public enum ZigzagSelectionMode
{
    PathAndPoint,    // "path and point"
    PointDirection,  // "point and direction"
    EntirePath,      // "entire path"
}
