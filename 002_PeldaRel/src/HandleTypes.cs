/// <summary>
/// Handle enums: axes are bit values X 1, Y 2, Z 4, W 8, with pairs as their sums and ALL as -1,
/// all bits set; anchors number a 3 by 3 grid row by row from 0.
/// </summary>
public enum CustomHandleAxis
{
    ALL = -1,
    Unknow = 0,
    X = 1,
    Y = 2,
    Z = 4,
    W = 8,
    XY = 3,
    XZ = 5,
    YZ = 6,
}

public enum EdgeHandleAnchor
{
    none = -1,
    topLeft = 0,
    topCenter = 1,
    topRight = 2,
    midLeft = 3,
    midCenter = 4,
    midRight = 5,
    lowLeft = 6,
    lowCenter = 7,
    lowRight = 8,
}

public enum EdgeHandleType
{
    none = 0,
    resize = 1,
    rotate = 2,
}

public enum HandleAnchor2D
{
    none = -1,
    highLeft = 0,
    highCenter = 1,
    highRight = 2,
    CenterLeft = 3,
    Center = 4,
    CenterRight = 5,
    LowLeft = 6,
    LowCenter = 7,
    LowRight = 8,
}
