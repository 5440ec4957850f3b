/// <summary>
/// The materials a tile can be made of.
/// </summary>
public static class TileMaterials
{
    /// <summary>
    /// Nested in a static class, so it is referred to as TileMaterials.Materials.
    /// </summary>
    public enum Materials
    {
        Metal,
        Wood,
        Stone,
        Glass,
        Carpet,
        Tile
    }
}
