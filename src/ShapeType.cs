// The 13 shapes of the block prefabs, in the order of Game's save codes.
public enum ShapeType
{
    I1,
    I2,
    I3,
    I4,
    I5,
    L22,
    L32,
    L33,
    O22,
    O33,
    T,
    X,
    Z
}
