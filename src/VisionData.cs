/*
 * Holds one vision pass's results: the entities seen, plus the low, high and all visible tiles.
 */
using Game;
using System.Collections.Generic;

public class VisionData
{
    public HashSet<Entity> entitiesInVision = new HashSet<Entity>();
    public List<Tile> lowVisionTiles = new List<Tile>();
    public List<Tile> highVisionTiles = new List<Tile>();
    public List<Tile> allVisionTiles = new List<Tile>();
}
