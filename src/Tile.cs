/*
 * Acts as the hub for one grid cell: Awake caches the cell's sibling components for the accessors,
 * Start settles its floor material, hover and click are passed to GlobalEventsManager, and the
 * room and blocking queries tell whether the tile can be investigated.
 */
using Solnelix;
using UnityEngine;

[RequireComponent(typeof(TileFogOfWar))]
[RequireComponent(typeof(GridObject))]
public class Tile : MonoBehaviour, IInteractable
{
    private TileFogOfWar tileFOW;
    private PathNode pathNode;
    private GridObject griObj;
    private PathPredictionEffect prediction;
    private TileMarking tileMarker;
    private Door linkedDoor;
    private TileEffects tileEffects;

    public TileMaterials.Materials tileMaterial;

    public bool isHovered;
    public bool isSuspicious;
    public bool isVisible;

    /// <summary>
    /// Caching in Awake makes the accessors usable from other scripts' Start; PathNode,
    /// PathPredictionEffect, TileEffects and the TileMarking child are not required components, so
    /// they may be null.
    /// </summary>
    private void Awake()
    {
        pathNode = GetComponent<PathNode>();
        tileFOW = GetComponent<TileFogOfWar>();
        griObj = GetComponent<GridObject>();
        prediction = GetComponent<PathPredictionEffect>();
        tileMarker = GetComponentInChildren<TileMarking>();
        tileEffects = GetComponent<TileEffects>();
    }

    private void Start()
    {
        // A child ChangeTileMaterial takes priority over the room's floor material; with neither,
        // the serialized value stays.
        ChangeTileMaterial componentInChildren = GetComponentInChildren<ChangeTileMaterial>();
        if (componentInChildren != null)
        {
            tileMaterial = componentInChildren.material;
            return;
        }
        if (CurrentRoom != null)
        {
            tileMaterial = CurrentRoom.floorMaterial;
        }
    }

    public TileFogOfWar TileFOW
    {
        get
        {
            return tileFOW;
        }
    }

    public PathNode Node
    {
        get
        {
            return pathNode;
        }
    }

    public GridObject gridObject
    {
        get
        {
            return griObj;
        }
    }

    public PathPredictionEffect PathPrediction
    {
        get
        {
            return prediction;
        }
    }

    public TileEffects Effects
    {
        get
        {
            return tileEffects;
        }
    }

    public Room CurrentRoom
    {
        get
        {
            // Looked up on each read, not cached, and GetComponentInParent also checks this object
            // itself.
            return transform.GetComponentInParent<Room>();
        }
    }

    /// <summary>
    /// Does nothing when the tile has no TileMarking child.
    /// </summary>
    public void MarkTile(Sprite _sprite, float _alpha, bool _white)
    {
        if (tileMarker != null)
        {
            tileMarker.MarkTile(_sprite, _alpha, _white);
        }
    }

    public void OnHoverEnter()
    {
        isHovered = true;
        // Invoked only when a listener is assigned, so hovering with no listener just sets the
        // flag.
        if (GlobalEventsManager.Instance.onTileHover != null)
        {
            GlobalEventsManager.Instance.onTileHover.Invoke(this);
        }
    }

    public void OnHoverExit()
    {
        // Leaving only clears the flag; no event is raised.
        isHovered = false;
    }

    public void OnClick()
    {
        if (GlobalEventsManager.Instance.onTileClick != null)
        {
            GlobalEventsManager.Instance.onTileClick.Invoke(this);
        }
    }

    public bool InRoom
    {
        get
        {
            return GetComponentInParent<Room>() != null;
        }
    }

    public bool BlockedByScenery
    {
        get
        {
            // Looks at objects in this same cell, ignoring any that carry an Entity so units never
            // block; one with blockMovement set makes the tile blocked.
            var relativeGridObjectsWithComponent = gridObject.GetRelativeGridObjectsWithComponent<PathRemoveConnections>(IntVector2.zero, (PathRemoveConnections x) => x.GetComponent<Entity>() == null);
            if (relativeGridObjectsWithComponent.Count > 0)
            {
                foreach (var pathRemoveConnections in relativeGridObjectsWithComponent)
                {
                    if (pathRemoveConnections.blockMovement)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    public bool CanBeInvestigated
    {
        get
        {
            // Example: a room tile holding scenery with blockMovement set gives false, as does any
            // tile outside a room.
            return InRoom && !BlockedByScenery;
        }
    }

    public Door LinkedDoor
    {
        get
        {
            return linkedDoor;
        }
        set
        {
            linkedDoor = value;
        }
    }

    public TileMaterials.Materials ThisTileMaterial
    {
        get
        {
            return tileMaterial;
        }
        set
        {
            tileMaterial = value;
        }
    }
}
