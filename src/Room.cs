/*
 * Gathers the path nodes, patrol points and doors under one room and links its nodes for movement
 * in two passes: straight neighbours first, then diagonals. The straight pass fills roomNodes,
 * which the diagonal pass reuses, so running the diagonal pass alone finds an empty list and links
 * nothing. Every link stays within this room.
 */
using Solnelix;
using Solnelix.Saving;
using System.Collections.Generic;
using UnityEngine;

[GameSave]
public class Room : MonoBehaviour
{
    private List<PathNode> roomNodes = new List<PathNode>();
    private List<PatrolPoint> roomPatrolPoints = new List<PatrolPoint>();
    private List<Door> roomDoors = new List<Door>();

    public bool isProbeRoom;
    public TileMaterials.Materials floorMaterial;
    [ObjectPicker(new[] { "Assets/LevelDesign/Tilesets" })]
    public WangTileset wallTileset;
    [ObjectPicker(new[] { "Assets/LevelDesign/Tilesets" })]
    public WangTileset floorTileset;
    public bool pathBlockersAreHoles;
    public bool levelGenerationEnabled = true;

    private void Start()
    {
        var componentsInChildren = GetComponentsInChildren<PatrolPoint>();
        foreach (var p in componentsInChildren)
        {
            roomPatrolPoints.Add(p);
        }
        // A name containing Probe forces isProbeRoom on; nothing here turns an inspector-set value
        // off.
        if (gameObject.name.Contains("Probe"))
        {
            isProbeRoom = true;
        }
    }

    private void OnPathGenAdjPhase()
    {
        // This overload clears the list before filling it, so rerunning the pass does not
        // duplicate nodes.
        GetComponentsInChildren(this.roomNodes);
        foreach (PathNode pathNode in this.roomNodes)
        {
            GridObject component = pathNode.GetComponent<GridObject>();
            for (int i = -1; i <= 1; ++i)
            {
                for (int j = -1; j <= 1; ++j)
                {
                    // Offsets span the 3x3 neighbourhood; this pass keeps those that
                    // Pathfinding.IsDiagonal rejects.
                    if (!Pathfinding.IsDiagonal(i, j))
                    {
                        // The filter drops empty cells and nodes whose nearest parent Room is
                        // another room, so no link crosses into a neighbouring room.
                        List<PathNode> relativeGridObjectsWithComponent = component.GetRelativeGridObjectsWithComponent<PathNode>(new IntVector2(i, j), _pathNode =>
                       {
                           if (_pathNode != null)
                               return _pathNode.GetComponentInParent<Room>() == this;
                           else
                               return false;
                       });
                        pathNode.AddMoveConnections(relativeGridObjectsWithComponent);
                    }
                }
            }
        }
    }

    private void OnPathGenDiaPhase()
    {
        foreach (PathNode pathNode in this.roomNodes)
        {
            for (int i = -1; i <= 1; ++i)
            {
                for (int j = -1; j <= 1; ++j)
                {
                    if (Pathfinding.IsDiagonal(i, j))
                    {
                        GridObject component = pathNode.GetComponent<GridObject>();
                        // Candidates get the same same-room filter as the straight pass.
                        List<PathNode> relativeGridObjectsWithComponent = component.GetRelativeGridObjectsWithComponent<PathNode>(new IntVector2(i, j), _pathNode =>
                        {
                            if (_pathNode != null)
                                return _pathNode.GetComponentInParent<Room>() == this;
                            else
                                return false;
                        });
                        for (int index = 0; index < relativeGridObjectsWithComponent.Count; ++index)
                        {
                            // AllowDiagonal makes the final call; its predicate is true only for
                            // objects whose parent Room is this one, and false for objects with no
                            // room.
                            if (Pathfinding.AllowDiagonal(pathNode, relativeGridObjectsWithComponent[index], obj =>
                            {
                                if (obj.GetComponentInParent<Room>() != null)
                                    return obj.GetComponentInParent<Room>() == this;
                                else
                                    return false;
                            }))
                                pathNode.AddMoveConnection(relativeGridObjectsWithComponent[index]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Filled once in Start from the child patrol points.
    /// </summary>
    public List<PatrolPoint> RoomPatrolPoints
    {
        get
        {
            return this.roomPatrolPoints;
        }
    }

    /// <summary>
    /// Doors are appended without a duplicate check.
    /// </summary>
    public void AddDoorToRoom(Door _door)
    {
        this.roomDoors.Add(_door);
    }

    public List<Door> RoomDoors
    {
        get
        {
            return this.roomDoors;
        }
    }
}
