/*
 * Places child GridObjects on an integer grid whose cells come from world X and Z divided by
 * scale, and indexes them by cell in a dictionary and in a flat list. When InitialisationManager
 * fires its tile event, it rebuilds that index and wraps each "Tile"-tagged object in a new
 * tilePrefab instance while tracking the min and max cells and the world bounds. It can then fill
 * empty cells in that range with blank prefabs and deactivate "Debug"-tagged children. Last, it
 * broadcasts a fixed sequence of setup messages down the hierarchy. Every query reads the
 * dictionary, so UpdateGridObjects must run again after children are added or moved.
 */
using Solnelix;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace Solnelix
{
    [AdvancedInspector.AdvancedInspector(false, false)]
    [GameSave]
    public class Grid : MonoBehaviour
    {
        [AdvancedInspector.Inspect]
        public Vector2 scale;

        [AdvancedInspector.Inspect][AdvancedInspector.DontAllowSceneObject]
        public GameObject tilePrefab;

        [AdvancedInspector.Inspect]
        public bool addBlanks;

        [AdvancedInspector.Inspect]
        public bool tilePreviews;

        [AdvancedInspector.Inspect]
        public bool destroyDebugChildren;

        [ObjectPicker(new string[] { "Assets/LevelDesign/Tilesets" })]
        [AdvancedInspector.Inspect]
        public WangTileset wallTileset;

        [ObjectPicker(new string[] { "Assets/LevelDesign/Tilesets" })]
        [AdvancedInspector.Inspect]
        public WangTileset floorTileset;

        /// <summary>
        /// Cell-to-objects index; IntVector2Comparer supplies key equality, and AddGridObjectToDict
        /// keeps each object in at most one list through its GridKey.
        /// </summary>
        Dictionary<IntVector2, List<GridObject>> gridObjects = new Dictionary<IntVector2, List<GridObject>>(new IntVector2Comparer());
        List<GridObject> gridObjectsList = new List<GridObject>();

        List<Tile> levelTiles = new List<Tile>();

        /// <summary>
        /// Inclusive cell range of instantiated tiles; InstantiateTiles resets both to zero first,
        /// so the range always contains cell (0,0).
        /// </summary>
        IntVector2 min;
        IntVector2 max;
        /// <summary>
        /// Starts as a zero-size box at the origin, so the origin is always inside it.
        /// </summary>
        Bounds bounds;


        void Awake()
        {
            // Each Grid that wakes overwrites the static instance, so with several grids the last
            // one wins.
            instance = this;
            // Setup waits for the manager's event rather than running here;
            // InitialisationManager.Instance must already exist at this point.
            InitialisationManager.Instance.onTileInitialise += OnManagerInit;

            bounds = new Bounds(Vector3.zero, Vector3.zero);
        }

        void OnManagerInit()
        {
            // InstantiateTiles refreshes the index itself only when tilePrefab is set, so this
            // refresh covers the case without a prefab.
            UpdateGridObjects();

            InstantiateTiles();

            if (addBlanks)
            {
                // Must follow InstantiateTiles, because it fills the min to max range that
                // InstantiateTiles computes.
                CreateBlankTiles();
            }

            if (destroyDebugChildren)
            {
                // Matching children are deactivated rather than destroyed, so they stay in the
                // hierarchy.
                List<Transform> debugTrans = gameObject.GetComponentsInChildrenWithTag<Transform>("Debug");
                foreach (Transform trans in debugTrans)
                {
                    trans.gameObject.SetActive(false);
                }
            }



            // Each broadcast completes across all children before the next starts, so a handler
            // for a later phase can rely on earlier phases having run.
            SendMessageToAllChildren("OnPathGenAdjPhase", null);
            SendMessageToAllChildren("OnPathGenDiaPhase", null);
            SendMessageToAllChildren("OnPathGenVisionPhase", null);
            SendMessageToAllChildren("OnPathGenBlockPhase", null);
            SendMessageToAllChildren("OnPathGenAllPhase", null);
            SendMessageToAllChildren("OnFogOfWarInit", null);
            SendMessageToAllChildren("OnEnemyVisionInit", null);
            SendMessageToAllChildren("OnDoorInit", null);
        }

        void InstantiateTiles()
        {
            min.x = min.y = 0;
            max.x = max.y = 0;

            if (tilePrefab != null)
            {
                Debug.Log("Instantiating tiles...");
                UpdateGridObjects();
                // The loop walks this snapshot, so prefab instances created below are not visited
                // even if they carry GridObjects.
                List<GridObject> objects = GetAllGridObjects((GridObject obj) => obj.CompareTag("Tile"));
                for (int i = 0, c = objects.Count; i < c; i++)
                {

                    GridObject obj = objects[i];
                    Transform trans = obj.transform;

                    // The new instance takes the tile's pose and parent, then the tile is moved
                    // under it, so the instance becomes the tile's parent while the tile keeps its
                    // world position.
                    GameObject instance = GameObject.Instantiate(tilePrefab, trans.position, trans.rotation);
                    instance.transform.parent = trans.parent;
                    instance.name = obj.name + " (New)";
                    Vector3 pos = instance.transform.position;
                    // Example: tiles at cells (-2,1) and (3,4) give min (-2,0) and max (3,4),
                    // because both corners start at zero.
                    IntVector2 px = WorldToGridSpace(pos);

                    if (min.x > px.x)
                    {
                        min.x = px.x;
                    }
                    if (min.y > px.y)
                    {
                        min.y = px.y;
                    }
                    if (max.x < px.x)
                    {
                        max.x = px.x;
                    }
                    if (max.y < px.y)
                    {
                        max.y = px.y;
                    }

                    bounds.Encapsulate(pos);

                    obj.transform.parent = instance.transform;
                }
                // Re-indexes so the new hierarchy and any GridObjects on the new instances are
                // included.
                UpdateGridObjects();
                Debug.Log("Finished Instantiating tiles...");
            }
            else
            {
                Debug.LogWarning("Did not instantiate tiles; no tile prefab!");
            }

            // Pads the box by half a cell on each side so it covers tile extents rather than
            // centres; with scale (2,2) and centres from x 0 to 10, the X extent becomes -1 to 11.
            bounds.Encapsulate(bounds.max + (new Vector3(scale.x, 0f, scale.y) * 0.5f));
            bounds.Encapsulate(bounds.min - (new Vector3(scale.x, 0f, scale.y) * 0.5f));
        }

        void CreateBlankTiles()
        {
            // Blank tiles are grouped under one "NoSave"-tagged child of this grid, so the refresh
            // at the end of this method picks up any GridObjects they carry.
            GameObject parent = new GameObject("Blanks");
            parent.tag = "NoSave";
            parent.transform.parent = transform;

            IntVector2 iter = IntVector2.zero;
            // Both loops are inclusive, covering every cell from min to max on each axis.
            for (iter.x = min.x; iter.x <= max.x; ++iter.x)
                for (iter.y = min.y; iter.y <= max.y; ++iter.y)
                {
                    // First() (IListExtentions) gives null for an empty list, so a cell with no
                    // tile counts as a blank cell.
                    if (GetGridObjectsWithComponent<Tile>(iter).First() == null)
                    {
                        // Blanks sit at the cell centre with height 0 and no rotation, unlike
                        // replaced tiles, which keep their original pose.
                        GameObject instance = GameObject.Instantiate(tilePrefab, GetPositionFromGridSpace(iter), Quaternion.identity);
                        instance.transform.parent = parent.transform;
                        instance.name = "Blank: " + iter.x + ", " + iter.y;
                    }
                }
            UpdateGridObjects();
        }

        /// <summary>
        /// Rebuilds both indexes from scratch, keyed by each GridObject's own position rather than
        /// by its transform; GetComponentsInChildren skips inactive objects by default.
        /// </summary>
        public void UpdateGridObjects()
        {
            gridObjects.Clear();
            gridObjectsList.Clear();
            GridObject[] objects = GetComponentsInChildren<GridObject>();
            for (int i = 0, c = objects.Length; i < c; i++)
            {
                AddGridObjectToDict(objects[i], objects[i].position);
                gridObjectsList.Add(objects[i]);
            }
        }

        /// <summary>
        /// Returns T from the first object in the cell that has a T and passes _match. The x/z
        /// recheck skips objects whose own coordinates changed since indexing; IntVector2.y holds
        /// the grid's z.
        /// </summary>
        public T GetGridObject<T>(IntVector2 position, System.Predicate<T> _match = null) where T : class
        {
            List<GridObject> gridObjectList = null;
            if (gridObjects.TryGetValue(position, out gridObjectList))
            {
                GridObject gridObject = gridObjectList.Find(x => {
                    if (x == null)
                        return false;
                    if (x.x != position.x || x.z != position.y)
                        return false;
                    T type = x.GetComponent<T>();
                    if (type == null)
                        return false;
                    if (_match == null)
                        return true;
                    if (_match != null && _match(type) == false)
                        return false;
                    return true;
                });
                if (gridObject != null)
                {
                    return gridObject.GetComponent<T>();
                }
            }
            return null;
        }

        public T GetGridObject<T>(Vector3 _position, System.Predicate<T> _match = null) where T : class
        {
            return GetGridObject<T>(WorldToGridSpace(_position), _match);
        }

        /// <summary>
        /// Returns the GridObjects themselves, not their T components. The list is always new, and
        /// empty for a cell that was never indexed.
        /// </summary>
        public List<GridObject> GetGridObjects<T>(IntVector2 position, System.Predicate<T> _match = null)
        {
            List<GridObject> gridObjectList = null;
            if (gridObjects.ContainsKey(position))
            {
                gridObjectList = gridObjects[position].FindAll(x => {
                    if (x == null)
                        return false;
                    if (x.x != position.x || x.z != position.y)
                        return false;
                    T type = x.GetComponent<T>();
                    if (type == null)
                        return false;
                    if (_match == null)
                        return true;
                    if (_match != null && _match(type) == false)
                        return false;
                    return true;
                });
            }
            else
            {
                gridObjectList = new List<GridObject>();
            }
            return gridObjectList;
        }

        public List<GridObject> GetGridObjects<T>(Vector3 position, System.Predicate<T> _match = null)
        {
            return GetGridObjects(WorldToGridSpace(position), _match);
        }

        public List<T> GetGridObjectsWithComponent<T>(IntVector2 _position, System.Predicate<T> _match = null) where T : Component
        {
            return GetComponentsFromGridObjects<T>(GetGridObjects<T>(_position, _match));
        }

        /// <summary>
        /// Same lookup as GetGridObject&lt;T&gt;, narrowed to Component types.
        /// </summary>
        public T GetGridObjectWithComponent<T>(IntVector2 _position, System.Predicate<T> _match = null) where T : Component
        {
            return GetGridObject<T>(_position, _match);
        }

        public List<T> GetGridObjectsWithComponent<T>(Vector3 position, System.Predicate<T> _match = null) where T : Component
        {
            IntVector2 gridPosition = WorldToGridSpace(position);
            return GetGridObjectsWithComponent(gridPosition, _match);
        }

        /// <summary>
        /// GetComponentInParent also searches ancestors, so after InstantiateTiles this can return
        /// components on the prefab instance wrapping a tile.
        /// </summary>
        public T GetGridObjectWithComponentInParent<T>(IntVector2 _position, System.Predicate<T> _match = null) where T : Component
        {
            List<GridObject> gridObjectList = null;
            if (gridObjects.TryGetValue(_position, out gridObjectList))
            {
                GridObject gridObject = gridObjectList.Find(x => {
                    if (x == null)
                        return false;
                    if (x.x != _position.x || x.z != _position.y)
                        return false;
                    T type = x.GetComponentInParent<T>();
                    if (type == null)
                        return false;
                    if (_match == null)
                        return true;
                    if (_match != null && _match(type) == false)
                        return false;
                    return true;
                });
                if (gridObject != null)
                {
                    return gridObject.GetComponentInParent<T>();
                }
            }
            return null;
        }

        public List<T> GetGridObjectsWithComponentInParent<T>(IntVector2 position, System.Predicate<T> _match = null)
        {
            List<GridObject> gridObjectList = null;

            if (gridObjects.ContainsKey(position))
            {
                gridObjectList = gridObjects[position].FindAll(x => {
                    if (x == null)
                        return false;
                    if (x.x != position.x || x.z != position.y)
                        return false;
                    T type = x.GetComponentInParent<T>();
                    if (type == null)
                        return false;
                    if (_match == null)
                        return true;
                    if (_match != null && _match(type) == false)
                        return false;
                    return true;
                });
            }
            else
            {
                return new List<T>();
            }
            // Converts each kept object to the T found on it or an ancestor.
            return gridObjectList.ConvertAll(x => x.GetComponentInParent<T>()).Where(x => x != null).ToList<T>();
        }

        /// <summary>
        /// Both branches return a new list, so callers cannot change gridObjectsList through it.
        /// </summary>
        public List<GridObject> GetAllGridObjects(System.Predicate<GridObject> _match = null)
        {
            if (_match == null)
                return new List<GridObject>(gridObjectsList);
            return gridObjectsList.FindAll(_match);
        }

        /// <summary>
        /// _match is applied to components after objects without a T are dropped.
        /// </summary>
        public List<T> GetAllGridObjectsWithComponent<T>(System.Predicate<T> _match = null) where T : Component
        {
            if (_match == null)
                return GetComponentsFromGridObjects<T>(GetAllGridObjects());
            return GetComponentsFromGridObjects<T>(GetAllGridObjects()).FindAll(_match);
        }

        /// <summary>
        /// Gives the world position of a cell centre, with height always 0.
        /// </summary>
        public Vector3 GetPositionFromGridSpace(IntVector2 position)
        {
            return new Vector3(position.x * scale.x, 0f, position.y * scale.y);
        }

        public int WorldXToGridSpaceX(float _x)
        {
            // Mathf.RoundToInt rounds exact halves to the even integer; the offset pushes them up.
            // With scale.x 2 and x 1, 0.5 would round to 0, but 1.0001/2 = 0.50005 rounds to 1.
            _x += 0.0001f;
            return Mathf.RoundToInt(_x / scale.x);
        }

        public int WorldZToGridSpaceZ(float _z)
        {
            _z += 0.0001f;
            return Mathf.RoundToInt(_z / scale.y);
        }

        public IntVector2 WorldToGridSpace(Vector3 _position)
        {
            return new IntVector2(WorldXToGridSpaceX(_position.x), WorldZToGridSpaceZ(_position.z));
        }

        /// <summary>
        /// Objects without a T are left out, so the result can be shorter than the input.
        /// </summary>
        public static List<T> GetComponentsFromGridObjects<T>(List<GridObject> _gridObjects) where T : Component
        {
            return _gridObjects.ConvertAll(x => x.GetComponent<T>()).Where(x => x != null).ToList<T>();
        }

        [AdvancedInspector.Inspect(AdvancedInspector.InspectorLevel.Advanced, 100)]
        public void SetAllPositionsFromLocal()
        {
            // Re-indexes first so every current child GridObject is visited.
            UpdateGridObjects();
            for (int i = 0, c = gridObjectsList.Count; i < c; i++)
            {
                gridObjectsList[i].UpdateTransform();
            }
        }

        [AdvancedInspector.Inspect(AdvancedInspector.InspectorLevel.Advanced, 101)]
        public void SetAllLocalsFromPosition()
        {
            UpdateGridObjects();
            for (int i = 0, c = gridObjectsList.Count; i < c; i++)
            {
                gridObjectsList[i].SetFromPosition();
            }
        }

        public void SendMessageToAllChildren(string _message, object _parameter)
        {
            // DontRequireReceiver lets children without a handler ignore the message without an
            // error; the message reaches this GameObject and all its children.
            BroadcastMessage(_message, _parameter, SendMessageOptions.DontRequireReceiver);
        }

        void OnDrawGizmos()
        {
            if (tilePreviews && !Application.isPlaying)
            {
                // The index is built only when empty, so in the editor it is not refreshed again
                // after objects are added until something else calls UpdateGridObjects.
                if (gridObjects.Count == 0)
                {
                    UpdateGridObjects();
                }

                HashSet<IntVector2> positionsSet = new HashSet<IntVector2>();
                List<GridObject> objects = GetAllGridObjects(obj => obj != null && obj.CompareTag("Tile"));
                for (int i = 0, c = objects.Count; i < c; i++)
                {
                    IntVector2 gridPosition = WorldToGridSpace(objects[i].transform.position);
                    // With addBlanks on, each further Tile in a cell already seen gets a red
                    // upward ray; the first Tile only records the cell.
                    if (addBlanks && positionsSet.Contains(gridPosition))
                    {
                        Gizmos.matrix = Matrix4x4.identity;
                        Gizmos.color = Color.red;
                        Gizmos.DrawRay(objects[i].transform.position, Vector3.up);
                    }
                    else
                    {
                        positionsSet.Add(gridPosition);
                    }
                    Preview.DrawPreviews(tilePrefab, objects[i].transform);
                }


            }
            // The min and max markers are drawn on every call, play mode included; before
            // InstantiateTiles runs, both sit at cell (0,0).
            Gizmos.matrix = Matrix4x4.identity;
            Gizmos.color = Color.blue;
            Gizmos.DrawLine(GetPositionFromGridSpace(min), GetPositionFromGridSpace(min) + Vector3.up);
            Gizmos.color = Color.red;
            Gizmos.DrawLine(GetPositionFromGridSpace(max), GetPositionFromGridSpace(max) + Vector3.up);
        }


        static Grid instance;
        public static Grid Instance{
            get {
                return instance;
            }
        }

        public Vector3 Scale3{
            get{
                return new Vector3(scale.x, 0f, scale.y);
            
            }
        }

        /// <summary>
        /// The casts truncate, so scale (1.5, 2) gives (1, 2).
        /// </summary>
        public IntVector2 IV2Scale{
            get {
                return new IntVector2((int)scale.x, (int)scale.y);
            }
        }

        /// <summary>
        /// Called by UpdateGridObjects just after the dictionary is cleared, when only the add step
        /// does anything. Lists emptied by a move stay in the dictionary as keys.
        /// </summary>
        public void AddGridObjectToDict(GridObject _gridObject, IntVector2 _position)
        {
            // check if the key already exists, if it does remove the grid object from the previous list
            if (gridObjects.ContainsKey(_gridObject.GridKey) && gridObjects[_gridObject.GridKey].Contains(_gridObject))
            {
                gridObjects[_gridObject.GridKey].Remove(_gridObject);
            }

            // if the position does not exist in the dictionary add it
            if (gridObjects.ContainsKey(_position) == false)
            {
                gridObjects.Add(_position, new List<GridObject>());
            }

            // check if the position already contains this object, if not add it
            if (gridObjects[_position].Contains(_gridObject) == false)
            {
                _gridObject.GridKey = _position;
                gridObjects[_position].Add(_gridObject);
            }
        }

        public List<Tile> LevelTiles{
            get{
                return levelTiles;
            }
        }

        /// <summary>
        /// Holds the world box of tile positions with a half-cell margin, set by InstantiateTiles;
        /// before that it is zero-size at the origin.
        /// </summary>
        public Bounds Bounds
        {
            get
            {
                return bounds;
            }
        }
    }
}
