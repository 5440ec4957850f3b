using Game;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The smallest level that lets the jobs run: a 4 x 3 room of tiles under the grid, the tile
    /// prefab the grid spawns, one player lifeform and one human guard.
    /// </summary>
    public static class TestLevelScene
    {
        public const int Width = 4, Depth = 3;

        public static void Build()
        {
            var grid = Wire.Add<Grid>("Grid");
            grid.scale = Vector2.one;
            grid.tilePrefab = TilePrefab();
            Scenes.Make("Pathfinding", grid.transform, typeof(Pathfinding));
            var room = Wire.Add<Room>("Room", grid.transform);
            for (int x = 0; x < Width; x++)
            {
                for (int z = 0; z < Depth; z++)
                {
                    var marker = Wire.Add<GridObject>("Tile " + x + "," + z, room.transform);
                    marker.tag = "Tile";
                    marker.transform.position = new Vector3(x, 0f, z);
                }
            }
            Lifeform("Lifeform", Faction.Alien, TurnManager.TurnType.Alien, new Vector3(0f, 0f, 0f), grid.transform);
            Lifeform("Guard", Faction.Human, TurnManager.TurnType.Human, new Vector3(Width - 1, 0f, Depth - 1), grid.transform);
        }

        static GameObject TilePrefab()
        {
            GameObject prefab = EngineLoop.NewPrefab("Tile");
            prefab.tag = "Tile";
            prefab.AddComponent<Tile>();
            var fog = prefab.GetComponent<TileFogOfWar>();
            fog.Set("visionRendMesh", Wire.Add<MeshRenderer>("Vision", prefab.transform))
                .Set("coneMesh", Wire.Add<MeshRenderer>("Cone", prefab.transform))
                .Set("highVisionQuad", Wire.Add<MeshRenderer>("HighVision", prefab.transform));
            fog.darkness = Scenes.Make("Darkness", prefab.transform);
            prefab.AddComponent<PathNode>();
            prefab.AddComponent<BoxCollider>();
            return prefab;
        }

        static void Stat(ClampedInt _stat, int _value)
        {
            _stat.Max.BaseValue = _value;
            _stat.Current.BaseValue = _value;
        }

        /// <summary>A unit with the components the game reads on every entity.</summary>
        static Entity Lifeform(string _name, Faction _faction, TurnManager.TurnType _turn, Vector3 _position, Transform _parent)
        {
            GameObject go = Scenes.Make(_name, _parent);
            go.transform.position = _position;
            Scenes.Make("GridObject", go.transform, typeof(GridObject));
            var entity = go.AddComponent<Entity>();
            entity.Set("faction", _faction).Set("turn", _turn);
            Stat(entity.Health, 3);
            Stat(entity.AP, 6);
            Stat(entity.AttackActions, 1);
            go.AddComponent<Unit>();
            go.AddComponent<EntityActions>();
            go.AddComponent<EntityAbilities>();
            go.AddComponent<EntityCommands>();
            go.AddComponent<UIInfo>();
            go.AddComponent<EntityVision>();
            go.AddComponent<EntityAudio>();
            go.AddComponent<BoxCollider>();
            return entity;
        }
    }
}
