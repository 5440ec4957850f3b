/// <summary>
/// Selects which coordinate axes a random move may change, or none.
/// </summary>
public enum RandomMoveCoordinates
{
    None,
    XY,
    XZ,
    YZ,
    XYZ
}
