/// <summary>
/// Eight tooltip anchor positions, listed clockwise starting from the top-left corner.
/// </summary>
public enum TooltipLocation
{
    TopLeft,
    TopMiddle,
    TopRight,
    MiddleRight,
    BottomRight,
    BottomMiddle,
    BottomLeft,
    MiddleLeft,
}
