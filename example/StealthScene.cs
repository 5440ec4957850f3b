using Game;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The test level's stealth pieces, as the level designer places them: a locker in the north
    /// wall behind tile 2,2 (a hiding spot the lifeform walks into and leaves), two vents of one
    /// vent system, in the south wall before tile 1,0 and the east wall beside tile 3,1 (hiding
    /// spots joined by the vent system: a unit in one crawls to the other), and a door between
    /// tiles 1,1 and 1,2. The spots stand in the walls, off the grid's tiles, where the lifeform
    /// sees them from its start; their outside and inside points are on the tile in front of them.
    /// </summary>
    public static class StealthScene
    {
        public static void Build(Transform _grid)
        {
            Spot("Locker", HidingSpotType.Locker, new Vector3(2f, 0f, TestLevelScene.Depth - 0.3f), new Vector3(2f, 0f, TestLevelScene.Depth - 1), Vector3.forward, _grid);
            GameObject pathPiece = PathPiece();
            Vent(Spot("VentA", HidingSpotType.Vent, new Vector3(1f, 0f, -1f), new Vector3(1f, 0f, 0f), Vector3.back, _grid), pathPiece);
            Vent(Spot("VentB", HidingSpotType.Vent, new Vector3(TestLevelScene.Width, 0f, 1f), new Vector3(TestLevelScene.Width - 1, 0f, 1f), Vector3.right, _grid), pathPiece);
            Door("Door", new IntVector2(1, 1), new IntVector2(1, 2), _grid);
        }

        /// <summary>
        /// A door between tile _a and the tile _b north of it: its side markers on the two tiles,
        /// and the door leaf across the edge between them, a box taller than a unit on the "Vision"
        /// layer that stops sight while the door is shut and slides into the floor when it opens.
        /// </summary>
        public static Door Door(string _name, IntVector2 _a, IntVector2 _b, Transform _grid)
        {
            GameObject go = Scenes.Make(_name, _grid);
            go.transform.position = new Vector3(_a.x, 0f, (_a.y + _b.y) * 0.5f);
            go.AddComponent<GridObject>();
            var door = go.AddComponent<Door>();
            go.AddComponent<DoorAudio>(); // no clips: it plays nothing
            var leaf = Scenes.Make("Leaf", go.transform, typeof(DoorAnimation));
            leaf.layer = LayerMask.NameToLayer("Vision");
            var box = leaf.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 1.1f, 0f);
            box.size = new Vector3(0.8f, 2.2f, 0.1f);
            door.Set("doorHeight", 2.5f); // open, the leaf is under the floor, below the line of sight
            door.doorObject = leaf;
            door.centre = leaf;
            door.sideA = new System.Collections.Generic.List<GridObject> { Side("SideA", _a, go.transform) };
            door.sideB = new System.Collections.Generic.List<GridObject> { Side("SideB", _b, go.transform) };
            return door;
        }

        static GridObject Side(string _name, IntVector2 _tile, Transform _door)
        {
            var side = Wire.Add<GridObject>(_name, _door);
            side.transform.position = new Vector3(_tile.x, 0f, _tile.y);
            return side;
        }

        /// <summary>
        /// A hiding spot at _position in the wall: its outside point on tile _outside facing
        /// _inwards (the way a unit turns to get in), its inside point a little into the wall
        /// (still on that tile's cell), and a box to click.
        /// </summary>
        public static HidingSpot Spot(string _name, HidingSpotType _type, Vector3 _position, Vector3 _outside, Vector3 _inwards, Transform _grid)
        {
            GameObject go = Scenes.Make(_name, _grid);
            go.transform.position = _position;
            go.transform.rotation = Quaternion.LookRotation(_inwards);
            var box = go.AddComponent<BoxCollider>();
            box.size = new Vector3(0.8f, 2f, 0.4f);
            var spot = go.AddComponent<HidingSpot>();
            spot.externalPoint = Scenes.Make("External", go.transform).transform;
            spot.externalPoint.position = _outside;
            spot.externalPoint.rotation = Quaternion.LookRotation(_inwards);
            spot.internalPoint = Scenes.Make("Internal", go.transform).transform;
            spot.internalPoint.position = _outside + _inwards * 0.4f;
            spot.internalPoint.rotation = Quaternion.LookRotation(-_inwards);
            spot.onEnter = new HidingSpot.UnityEventEntity();
            spot.onExit = new HidingSpot.UnityEventEntity();
            spot.Set("hidingSpotType", _type).Set("worldUIOffset", Vector3.up * 2f);
            return spot;
        }

        /// <summary>
        /// Makes the spot a vent of vent system One (a grid object, so the vents find each other):
        /// its route markers, the AP cost label shown over it, and the glow on hover.
        /// </summary>
        static void Vent(HidingSpot _spot, GameObject _pathPiece)
        {
            GameObject go = _spot.gameObject;
            go.AddComponent<GridObject>();
            go.AddComponent<HighlighterController>();
            var ui = go.AddComponent<VentUI>();
            var canvas = Wire.Add<Canvas>("APCost", go.transform);
            ui.Set("apCostCanvas", canvas)
                .Set("costText", Wire.Text("Cost", canvas.transform))
                .Set("apValueText", Wire.Text("APValue", canvas.transform))
                .Set("apText", Wire.Text("AP", canvas.transform))
                .Set("emptyText", Wire.Text("Empty", canvas.transform))
                .Set("glowImage", Wire.Add<UnityEngine.UI.Image>("Glow", go.transform))
                .Set("straightPrefab", _pathPiece).Set("cornerLeftPrefab", _pathPiece).Set("cornerRightPrefab", _pathPiece);
            go.AddComponent<Vent>().Set("systemIndex", VentSystemIndex.One);
        }

        /// <summary>A piece of the vent route shown between the vents: a blank mesh the flow colours are set on.</summary>
        static GameObject PathPiece()
        {
            GameObject prefab = EngineLoop.NewPrefab("VentPath");
            Scenes.Make("Mesh", prefab.transform, typeof(MeshRenderer));
            return prefab;
        }
    }
}
