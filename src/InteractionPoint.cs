/*
 * Marks a grid position where an entity lines up to use an interest point. It holds occupied and
 * targeted flags that callers set. Awake adds a GridObject if the object has none.
 */
using Game;
using Solnelix;
using UnityEngine;

public class InteractionPoint : GameBehaviour
{
    private bool isOccupied;
    private bool isTarget;

    private GridObject gridObj;
    private Tile tile;

    #region Properties

    public Tile InteractTile { get { 
            // Looks up the tile at zero offset from this grid object on first read and caches it;
            // First() takes the first match.
            if (tile == null) { tile = gridObj.GetRelativeGridObjectsWithComponent<Tile>(IntVector2.zero).First(); }
            return tile; 
        } }

    public bool IsOccupied { get { return isOccupied; } set { isOccupied = value; } }
    public bool IsTarget { get { return isTarget; } set { isTarget = value; } }

    #endregion

    #region Unity Functions

    protected override void Awake()
    {
        base.Awake();
        gridObj = GetComponent<GridObject>();
        if (gridObj == null)
        {
            gridObj = gameObject.AddComponent<GridObject>();
        }
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();
    }

    #endregion
}
