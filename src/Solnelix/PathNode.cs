/*
 * Represents one cell as a graph node. It finds its neighbours on the grid through its GridObject
 * and keeps three link sets to them; movementConnections is the set that IsConnected and most
 * neighbour queries test. In the vision phase the movement links are copied into
 * visionConnections, and in the all phase allConnections is set to every surrounding cell,
 * whatever the links. The public cameFrom, diagonals, distance and callHash fields are scratch
 * values that Pathfinding.FindPath writes during a search. The obstruction checks look at what
 * else stands on the cell: an active PathObstruct, a blocking Entity, or blackout fog.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace Solnelix
{
    public class PathNode : MonoBehaviour
    {
        /// <summary>
        /// Every surrounding node, linked or not, as set by OnPathGenAllPhase; in this class it is
        /// read only for gizmo drawing.
        /// </summary>
        public HashSet<PathNode> allConnections = new HashSet<PathNode>();
        public HashSet<PathNode> movementConnections = new HashSet<PathNode>();
        /// <summary>
        /// Links are one-way entries: A listing B says nothing about B listing A, so callers add or
        /// remove both directions, as PathRemoveConnections does.
        /// </summary>
        public HashSet<PathNode> visionConnections = new HashSet<PathNode>();

        /// <summary>
        /// Search scratch values, valid only for the search whose callHash this node carries.
        /// </summary>
        public PathNode cameFrom;
        public int diagonals = 0;
        public int distance = 0;
        public long callHash = 0;

        /// <summary>
        /// Cache from offset to neighbour, filled by GetSurround; entries never expire, so nodes
        /// are expected to stay in their cell after the first lookup.
        /// </summary>
        private Dictionary<IntVector2, PathNode> nodePositions = new Dictionary<IntVector2, PathNode>();

        private HashSet<PathNode> finalNodes = new HashSet<PathNode>();

        private GridObject gridObj;
        private Pathfinding pathFind;

        private Tile tile;

        /// <summary>
        /// Unity runs Awake before any Start, so gridObject and Tile are set before other objects'
        /// Start methods use them.
        /// </summary>
        void Awake()
        {
            gridObj = GetComponent<GridObject>();
            tile = GetComponent<Tile>();
        }

        /// <summary>
        /// pathFind is set only here, so gizmos draw nothing until Start has run.
        /// </summary>
        void Start()
        {
            pathFind = Pathfinding.Instance;
            finalNodes = new HashSet<PathNode>();
        }

        /// <summary>
        /// Merges the movement links into the vision set without clearing it first: vision-only
        /// links survive, and a vision link removed earlier comes back if its movement link still
        /// exists.
        /// </summary>
        public void OnPathGenVisionPhase()
        {
            foreach (PathNode node in movementConnections)
            {
                visionConnections.Add(node);
            }
        }

        /// <summary>
        /// Replaces allConnections with all eight surrounding nodes; cells without a node give
        /// null, which the set keeps as a single entry.
        /// </summary>
        public void OnPathGenAllPhase()
        {
            List<PathNode> surround = GetSurrounding(true);
            allConnections = new HashSet<PathNode>(surround);
        }

        public void AddMoveConnection(PathNode _node)
        {
            AddConnection(_node, movementConnections);
        }
        public void AddVisionConnection(PathNode _node)
        {
            AddConnection(_node, visionConnections);
        }
        public void RemoveMoveConnection(PathNode _node)
        {
            RemoveConnection(_node, movementConnections);
        }
        public void RemoveVisionConnection(PathNode _node)
        {
            RemoveConnection(_node, visionConnections);
        }
        /// <summary>
        /// Null sets and null nodes are ignored; a node already present is left as it is.
        /// </summary>
        private void AddConnection(PathNode _node, HashSet<PathNode> _nodes)
        {
            if (_nodes != null)
            {
                if (_node != null)
                {
                    if (!_nodes.Contains(_node))
                    {
                        _nodes.Add(_node);
                    }
                }
            }
        }
        private void RemoveConnection(PathNode _node, HashSet<PathNode> _nodes)
        {
            if (_nodes != null)
            {
                if (_node != null)
                {
                    _nodes.Remove(_node);
                }
            }
        }
        public void AddMoveConnections(List<PathNode> _nodes)
        {
            foreach (PathNode node in _nodes)
            {
                AddMoveConnection(node);
            }
        }
        void OnDrawGizmos()
        {
            if (gridObj != null)
            {
                Grid grid = gridObj.grid;
                if (grid != null && pathFind != null)
                {
                    if (pathFind.drawConnections)
                    {
                        Vector3 heightOffset = Vector3.up * 0.02f;
                        foreach (PathNode node in movementConnections)
                        {
                            if (node == null)
                            {
                                continue;
                            }
                            Gizmos.matrix = Matrix4x4.identity;
                            Gizmos.color = Color.red;
                            Gizmos.DrawLine(transform.position + heightOffset, node.transform.position + heightOffset);
                        }
                    }
                    if (pathFind.drawAllConnections)
                    {
                        Vector3 heightOffset = Vector3.up * 0.02f;
                        foreach (PathNode node in allConnections)
                        {
                            if (node == null)
                            {
                                continue;
                            }
                            Gizmos.matrix = Matrix4x4.identity;
                            Gizmos.color = Color.green;
                            Gizmos.DrawLine(transform.position + heightOffset, node.transform.position + heightOffset);
                        }
                    }
                }
            }
        }
        public bool IsConnected(PathNode _node)
        {
            if (_node == null)
            {
                return false;
            }
            return movementConnections.Contains(_node);
        }
        public GridObject gridObject
        {
            get
            {
                return gridObj;
            }
        }
        /// <summary>
        /// With _includeDisconnected true, every existing neighbour passes; otherwise only those in
        /// movementConnections pass.
        /// </summary>
        public List<PathNode> GetSurrounding(bool _includeDisconnected = false)
        {
            return GetSurrounding(x => _includeDisconnected || IsConnected(x));
        }
        /// <summary>
        /// Filters by the vision set alone, ignoring movement links.
        /// </summary>
        public List<PathNode> GetSurroundingWallsOnly()
        {
            return GetSurrounding(x=> visionConnections.Contains(x));
        }
        public List<PathNode> GetSurroundingVisionOrMovement()
        {
            return GetSurrounding(x => visionConnections.Contains(x) || movementConnections.Contains(x));
        }
        /// <summary>
        /// Always returns eight entries, in the offset order (0,1), (1,1), (1,0), (1,-1), (0,-1),
        /// (-1,-1), (-1,0), (-1,1), which is clockwise from +z seen from above. Missing or
        /// filtered-out neighbours stay as null, so each index keeps its direction.
        /// </summary>
        public List<PathNode> GetSurrounding(Predicate<PathNode> _isConnected)
        {
            List<PathNode> surround = new List<PathNode>();
            surround.Add(GetSurround(0, 1, _isConnected));
            surround.Add(GetSurround(1, 1, _isConnected));
            surround.Add(GetSurround(1, 0, _isConnected));
            surround.Add(GetSurround(1, -1, _isConnected));
            surround.Add(GetSurround(0, -1, _isConnected));
            surround.Add(GetSurround(-1, -1, _isConnected));
            surround.Add(GetSurround(-1, 0, _isConnected));
            surround.Add(GetSurround(-1, 1, _isConnected));
            return surround;
        }
        /// <summary>
        /// Four orthogonal entries in the order +z, +x, -z, -x, with nulls kept as in
        /// GetSurrounding.
        /// </summary>
        public List<PathNode> GetAdjacent(bool _includeDisconnected = false)
        {
            List<PathNode> adjacent = new List<PathNode>();
            Predicate<PathNode> _isConnected = x => _includeDisconnected || IsConnected(x);
            adjacent.Add(GetSurround(0, 1, _isConnected));
            adjacent.Add(GetSurround(1, 0, _isConnected));
            adjacent.Add(GetSurround(0, -1, _isConnected));
            adjacent.Add(GetSurround(-1, 0, _isConnected));
            return adjacent;
        }

        /// <summary>
        /// Looks a neighbour up once and caches it by offset. Only found nodes are cached, so an
        /// empty cell is searched again on every call. The filter runs after the lookup, so a
        /// cached node still comes back as null when it fails _isConnected.
        /// </summary>
        private PathNode GetSurround(int _i, int _j, Predicate<PathNode> _isConnected)
        {
            IntVector2 surroundOffset = new IntVector2(_i, _j);
            PathNode surround = null;
            if (nodePositions.ContainsKey(surroundOffset))
            {
                surround = nodePositions[surroundOffset];
            }
            else
            {
                surround = gridObject.GetRelativeGridObjectsWithComponent<PathNode>(surroundOffset).First();
                if (surround != null)
                {
                    nodePositions.Add(surroundOffset, surround);
                }
            }
            if (surround != null)
            {
                if (_isConnected(surround))
                {
                    return surround;
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// True when the grid reports a PathObstruct at this cell that is active in the hierarchy
        /// and enabled.
        /// </summary>
        public bool IsObstructedEnvironment()
        {
            PathObstruct pObstruct =
                gridObj.grid.GetGridObjectWithComponent<PathObstruct>
                (gridObj.position, x => x.gameObject.activeInHierarchy && x.enabled);
            return pObstruct != null;
        }
        /// <summary>
        /// True when an Entity at this cell blocks _entity. The predicate rules out candidates step
        /// by step, and only a candidate that gets past every rule blocks. The pass-through flags
        /// make it use _entity and _previousNode, so callers setting those flags must supply both.
        /// </summary>
        public bool IsObstructedByEntity(Entity _entity, PathNode _previousNode,
            bool _goThroughFriendly = false, bool _goThroughUnseenFriends = false,
            bool _goThroughUnseenEnemies = false, bool _fogIsSight = false, bool _goThroughEnemies = false, Tile _targetTile = null)
        {
            return Grid.Instance.GetGridObjectWithComponentInParent<Entity>
                    (gridObject.position, x =>
                    {
                        if (x == null)
                        {
                            return false;
                        }
                        if (!x.gameObject.activeInHierarchy)
                        {
                            return false;
                        }
                        // The mover never blocks itself, so the cell it stands on stays passable
                        // for it.
                        if (x == _entity)
                        {
                            return false;
                        }
                        // A mover whose movement ignores obstructions is blocked by nothing.
                        if (_entity)
                        {
                            if (_entity.Movement != null)
                            {
                                if (_entity.Movement.IgnoreObstructions)
                                {
                                    return false;
                                }
                            }
                        }

                        if (!x.Movement.IsObstruction)
                        {
                            return false;
                        }
                        // An entity covering the target tile does not block, so a path can still
                        // end on that tile.
                        if (_targetTile != null && x.GridObjects.Exists(gridO => gridO.tile == _targetTile))
                        {
                            return false;
                        }
                        // A friend keeps blocking only when it faces straight back along the step,
                        // within 0.1 degrees of the direction from this node to _previousNode.
                        // Stepping east onto a friend facing west is blocked; a friend facing
                        // north or east is passable.
                        if (_goThroughFriendly)
                        {
                            if (_entity.IsMyFriend(x))
                            {
                                Vector3 _toWorldSpace = transform.position - _previousNode.transform.position;
                                if (Vector3.Angle(x.transform.forward, -_toWorldSpace) > 0.1f)
                                {
                                    return false;
                                }
                            }
                        }
                        // Friends the mover cannot see are passable; with _fogIsSight, a friend
                        // that SwarmerSeeEntity reports as seen still counts as seen and keeps
                        // blocking.
                        if (_goThroughUnseenFriends)
                        {
                            if (_entity.IsMyFriend(x))
                            {
                                if (!_entity.Vision.CanSeeEntity(x))
                                {
                                    if (!_fogIsSight || !FogOfWarManager.Instance.SwarmerSeeEntity(x))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                        // With this flag, every enemy is passable, seen or not.
                        if (_goThroughEnemies)
                        {
                            if (_entity.IsMyEnemy(x))
                            {
                                return false;
                            }
                        }
                        // Same rule as for unseen friends, applied to enemies.
                        if (_goThroughUnseenEnemies)
                        {
                            if (_entity.IsMyEnemy(x))
                            {
                                if (!_entity.Vision.CanSeeEntity(x))
                                {
                                    if (!_fogIsSight || !FogOfWarManager.Instance.SwarmerSeeEntity(x))
                                    {
                                        return false;
                                    }
                                }
                            }
                        }
                        return true;
                    });
        }
        /// <summary>
        /// True only for the Blackout fog state; it needs the Tile component fetched in Awake.
        /// </summary>
        public bool IsObstructedFog()
        {
            return tile.TileFOW.FOWState == TileVisibilityState.Blackout;
        }
        public Tile Tile
        {
            get
            {
                return tile;
            }
        }
    }
}
