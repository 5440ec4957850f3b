/*
 * Draws the player's tile overlays for movement area, range and area-of-effect zones. Each one
 * clears a named Wang area, then hands the node list to a WangTileset, which computes a rotation
 * index per node from the area set and a neighbour function and calls OnWang to place one coloured
 * sprite tile per node. The move area is owned by one origin Transform at a time and is rebuilt
 * only when its node set changes. The AoE call also tints and lights up target entities and
 * remembers them so the next call can undo that. A WorldCrosshair created in Awake is shown or
 * hidden through SetWorldCrosshair.
 */
using AdvancedInspector;
using Solnelix;
using System;
using System.Collections.Generic;
using UnityEngine;

[AdvancedInspector(true, false)]
public class TileHighlightPlayer : MonoBehaviour
{
    public WangTileset moveAreaTileset;
    private const string moveAreaWangType = "Move Area";
    [SerializeField] private Color moveAreaColour = Color.white;

    public WangTileset rangeAreaTileset;
    private const string rangeAreaWangType = "Range Area";
    [SerializeField] private Color rangeAreaColour;

    public WangTileset aoeAreaTileset;

    [SerializeField] private Color invalidColour = Color.grey;

    public GameObject worldCrosshairPrefab;

    /// <summary>
    /// The Transform that currently owns the move area; calls from other origins are ignored until
    /// it clears the area by passing null.
    /// </summary>
    private Transform moveAreaOrigin = null;
    /// <summary>
    /// Node set last drawn, kept to skip redrawing an identical area; null when nothing is drawn.
    /// </summary>
    private HashSet<PathNode> prevMoveTiles = null;
    private bool isMoveAreaActive = false;
    private bool isRangeAreaActive = false;
    private WorldCrosshair worldCrosshair;

    /// <summary>
    /// Entities tinted by the last SetAoEArea call that was given targets.
    /// </summary>
    private List<Entity> targetEnts = new List<Entity>();

    private static TileHighlightPlayer instance;

    private void Awake()
    {
        instance = this;

        // The crosshair is created as a child of this object and hidden at once with a clear
        // colour.
        worldCrosshair = Instantiate(worldCrosshairPrefab, transform).GetComponent<WorldCrosshair>();
        worldCrosshair.SetPosition(false, Vector3.zero, Vector3.zero, false, Color.clear);
    }

    public void SetMoveArea(Transform _origin, List<PathNode> _moveArea)
    {
        // Example: after origin A draws an area, calls from B do nothing until A calls with null.
        if (moveAreaOrigin != null && moveAreaOrigin != _origin)
        {
            return;
        }

        HashSet<PathNode> newTiles = null;
        if (_moveArea == null)
        {
            // Nothing is drawn and nothing is requested, so the state is left unchanged.
            if (prevMoveTiles == null)
            {
                return;
            }

            WangTileset.ClearWangArea(moveAreaWangType);

            isMoveAreaActive = false;
            moveAreaOrigin = null;
        }
        else
        {
            newTiles = new HashSet<PathNode>(_moveArea);

            if (prevMoveTiles != null)
            {
                // SetEquals ignores order and duplicates, so the same nodes in another order do
                // not trigger a rebuild.
                if (prevMoveTiles.SetEquals(_moveArea))
                {
                    return;
                }
            }

            WangTileset.ClearWangArea(moveAreaWangType);

            isMoveAreaActive = true;
            moveAreaOrigin = _origin;

            // Every node's rotation lookup shares newTiles and finds neighbours through
            // GetSurrounding(false).
            moveAreaTileset.Do(_moveArea, x => WangTileset.PathNode2RotationIndex(x, newTiles, y => y.GetSurrounding(false)), (x, y, z) => OnWang(x, y, z, moveAreaTileset, moveAreaWangType, moveAreaColour));
        }

        // Null after a clear, so the next non-null area is always drawn.
        prevMoveTiles = newTiles;
    }

    public void SetRangeArea(List<PathNode> _nodes)
    {
        // Cleared on every call, so passing null just removes the range overlay.
        WangTileset.ClearWangArea(rangeAreaWangType);

        if (_nodes == null)
        {
            isRangeAreaActive = false;
        }
        else
        {
            isRangeAreaActive = true;
            moveAreaTileset.Do(_nodes, x => WangTileset.PathNode2RotationIndex(x, new HashSet<PathNode>(_nodes), y => y.GetSurroundingVisionOrMovement()), (x, y, z) => OnWang(x, y, z, rangeAreaTileset, rangeAreaWangType, rangeAreaColour));
        }
    }

    /// <summary>
    /// Called with no arguments it hides the crosshair, since _active defaults to false.
    /// </summary>
    public void SetWorldCrosshair(bool _active = false, Vector3 _start = new Vector3(), Vector3 _end = new Vector3(), bool _highlighted = false, Color _colour = new Color())
    {
        if (worldCrosshair == null)
        {
            return;
        }

        worldCrosshair.SetPosition(_active, _start, _end, _highlighted, _colour);
    }

    public void SetAoEArea(string _wangType, List<PathNode> _nodes, Color _aoeColour, List<GameObject> _targets)
    {
       
        WangTileset.ClearWangArea(_wangType);
        // Undoes the previous call's tint on each remembered entity before redrawing; the override
        // removed is built from the colour passed now.
        foreach (Entity ent in targetEnts)
        {
            if (ent && ent.UI)
            {
                ent.UI.Highlight.RemoveOverrideColour(AoEZoneOverrideColour(_aoeColour));
                // Glow is only faded for entities not among the passed targets; entities that are
                // targeted again keep glowing instead of flickering off and on.
                if (_targets == null || !_targets.Contains(ent.gameObject))
                {
                    ent.UI.Highlight.FadeGlowOff();
                }
            }
        }

        // With null nodes, the area of this type is cleared and the old targets are untinted, but
        // targetEnts is kept, so the next call processes the same entities again.
        if (_nodes == null)
        {
            return;
        }

        // The rotation lookup passes a Tile.InRoom test on each node to GetSurrounding.
        aoeAreaTileset.Do(_nodes, x => WangTileset.PathNode2RotationIndex(x, new HashSet<PathNode>(_nodes), y => y.GetSurrounding(z => z.Tile.InRoom)),
            (x, y, z) => OnWang(x, y, z, aoeAreaTileset, _wangType, _aoeColour));

        if(_targets != null)
        {
            OverrideColour targetAoe = AoEZoneOverrideColour(_aoeColour);
            // The remembered list is replaced only when targets are given.
            targetEnts.Clear();
            foreach (GameObject target in _targets)
            {
                // Targets without an Entity component or without UI are skipped and not
                // remembered.
                Entity ent = target.GetComponent<Entity>();
                if (ent && ent.UI)
                {
                    ent.UI.Highlight.AddOverrideColour(targetAoe);
                    ent.UI.Highlight.GlowOn();
                    targetEnts.Add(ent);
                }
            }
        }
        
    }

    /// <summary>
    /// Places one overlay tile for a node. It takes a tile for this wang type from the tileset's
    /// prefab, names it after the node's grid position, and puts it on the node rotated about Y by
    /// the config's angle for this rotation index. It then sets the tile's sprite and colour; nodes
    /// without a config get no tile.
    /// </summary>
    private void OnWang(PathNode _node, int _rotationIndex, WangConfig _config, WangTileset _tileset, string _wangType, Color _wangColor = new Color())
    {
        if (_config == null)
        {
            return;
        }

        if (_node == null)
        {
            return;
        }

        Transform wangTransform = WangTileset.GetNewWangTile(_wangType, _tileset.tilePrefab);
        wangTransform.name = _node.gridObject.position.ToString();
        wangTransform.position = _node.transform.position;
        wangTransform.localRotation = Quaternion.Euler(0f, _config.GetRotation(_rotationIndex), 0f);

        SpriteRenderer spriteRend = wangTransform.GetComponentInChildren<SpriteRenderer>(true);
        if (spriteRend == null)
        {
            return;
        }

        // The config's object must be a Sprite, or this cast throws.
        spriteRend.sprite = (Sprite)_config.unityObject;
        spriteRend.color = _wangColor;
    }

    public Transform MoveAreaOrigin { get { return moveAreaOrigin; } }
    public bool IsMoveAreaActive { get { return isMoveAreaActive; } }
    public bool IsRangeAreaActive { get { return isRangeAreaActive; } }
    public static TileHighlightPlayer Instance { get { return instance; } }
    public Color RangeAreaColour { get { return rangeAreaColour; } }
    public Color InvalidColour { get { return invalidColour; } }

    /// <summary>
    /// Builds a new override on each call, at priority 4 against 2 for the range override.
    /// </summary>
    public OverrideColour AoEZoneOverrideColour(Color _aoeCol)
    {
        OverrideColour oc = new OverrideColour();
        oc.color = _aoeCol;
        oc.priority = 4;

        return oc;
    }

    public OverrideColour RangeAreaOverrideColour
    {
        get
        {
            OverrideColour oc = new OverrideColour();
            oc.color = RangeAreaColour;
            oc.priority = 2;

            return oc;
        }
    }
}
