/*
 * Marks tiles as visible while a reveal area is switched on. Child box colliders define the area,
 * CalculateTiles turns them into in-room tiles, and the shared Areas list lets the fog manager
 * call Reveal on each active area during its recalculation. SwitchOn and SwitchOff add or remove
 * the area and trigger an immediate recalculation. A timed switch-on counts remainingTime down and
 * saves it, so a loaded game resumes with the time left.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Solnelix;
using Game;

public class FogRevealArea : GameBehaviour {
    #region Variables

    [SerializeField]
    [HideInInspector]
    [GameSaveAttribute]
    private bool                    revealing;

    [SerializeField]
    [HideInInspector]
    [GameSaveAttribute]
    private float                   remainingTime;

    [SerializeField]
    private bool                    revealOnEnable;
    /// <summary>
    /// Tiles recomputed by CalculateTiles on enable, switch-on, load and every box move.
    /// </summary>
    private List<TileFogOfWar>      tiles = new List<TileFogOfWar>();

    [SerializeField]
    private bool                    followEntity;

    [SerializeField]
    private Entity                  entityToFollow;
    private FollowTargetCustom      ftc;

    #endregion

    #region Static Properties

    /// <summary>
    /// Shared across all instances; the fog manager walks it on each recalculation.
    /// </summary>
    public static List<FogRevealArea> Areas = new List<FogRevealArea>();

    #endregion

    #region Monobehaviour Calls

    protected override void Awake() {
        base.Awake();
        ftc = GetComponent<FollowTargetCustom>();
        // Each Awake drops destroyed areas from the shared list, keeping areas registered by
        // instances that woke earlier.
        Areas.RemoveAll(a => a == null);
        if (followEntity) {
            if (entityToFollow == null) {
                entityToFollow              = GetComponentInParent<Entity>();
            }
            if (entityToFollow != null) {
                // Keeps the boxes on the followed entity by moving them each time it reaches a
                // tile.
                entityToFollow.Events.onReachTile.AddListener(delegate(Tile x, Tile y) {
                    MoveBoxes();
                });
            }
        }
    }

    protected override void OnEnable() {
        base.OnEnable();
        // With revealOnEnable, the area registers and forces a recalculation without going through
        // SwitchOn, so no timer is started.
        if (revealOnEnable) {

            CalculateTiles();
            if (!Areas.Contains(this)) {
                Areas.Add(this);
            }
            if (FogOfWarManager.Instance != null) {
                FogOfWarManager.Instance.Recalculate(false);
            }
        }
    }

    public override void OnPostLoad() {
        base.OnPostLoad();
        CalculateTiles();
        if (ftc)
            ftc.UpdateTransform();
        if (entityToFollow)
            MoveBoxes();
        // Restarts a saved reveal with the saved time left, so a reveal that had 3 seconds
        // remaining switches off 3 seconds after loading.
        if (revealing)
            SwitchOn(remainingTime);
    }

    public void SwitchOn() {
        SwitchOn(0);
    }

    public void SwitchOn(float _time)
    {
		// While loading from a slot, the saved remainingTime is kept rather than overwritten.
		if (!LoadLevel.LoadingFromSlot) {
			remainingTime = _time;
		}
        CalculateTiles();
        if (!Areas.Contains(this)) {
            Areas.Add(this);
        }
        if (FogOfWarManager.Instance != null) {
            FogOfWarManager.Instance.Recalculate(false);
        }
        // Any earlier timer is cancelled, so calling again restarts the countdown; a time of 0 or
        // less leaves the area on until SwitchOff.
        CancelInvoke("SwitchOff");
        if (_time > 0) {
            Invoke("SwitchOff", _time);
        }
    }

    public void SwitchOff() {
        Areas.Remove(this);
        if (FogOfWarManager.Instance != null) {
            FogOfWarManager.Instance.Recalculate(false);
        }
        revealing                   = false;
    }

    /// <summary>
    /// Counts down only while positive, for saving; switch-off itself is driven by Invoke.
    /// </summary>
    protected void Update()
    {
        if (remainingTime > 0f) {
            remainingTime -= Time.deltaTime;
        }
    }

    #endregion

    #region Public Functions

    /// <summary>
    /// Collects every in-room tile whose whole-unit coordinates lie inside any child box; points
    /// without a tile are skipped.
    /// </summary>
    public void CalculateTiles() {
        if (Grid.Instance != null) {
            tiles.Clear();
            var boxes   = GetComponentsInChildren<BoxCollider>();
            foreach (BoxCollider boxCollider in boxes) {
                Bounds bounds       = boxCollider.bounds;
                // Samples whole-unit points inside each box: x bounds 0.5..3.2 give x = 1, 2, 3,
                // and a box spanning no whole number yields no tiles.
                for (float x = Mathf.Ceil(bounds.min.x); x <= Mathf.Floor(bounds.max.x); x++) {
                    for (float z = Mathf.Ceil(bounds.min.z); z <= Mathf.Floor(bounds.max.z); z++) {
                        IntVector2 pos          = Grid.Instance.WorldToGridSpace(new Vector3(x, 0f, z));
                        TileFogOfWar tileFOW    = Grid.Instance.GetGridObjectsWithComponent<TileFogOfWar>(pos).First();
                        if (tileFOW != null && tileFOW.AssignedTile != null && tileFOW.AssignedTile.InRoom) {
                            tiles.Add(tileFOW);
                        }
                    }
                }
            }
        }
    }

    public void MoveBoxes() {
        var boxes   = GetComponentsInChildren<BoxCollider>();
        foreach (BoxCollider boxCollider in boxes) {
            // Every child box moves to the entity's position, and the tiles are then recomputed
            // for the new place.
            boxCollider.transform.position = entityToFollow.transform.position;
        }
        CalculateTiles();
    }

    public bool Reveal()
    {
        // Reactivates the object, but a parent that is inactive keeps activeInHierarchy false, and
        // then no tile is changed; it returns true either way.
        gameObject.SetActive(true);
        revealing                   = true;
        if (gameObject.activeInHierarchy) {
            for (int i = 0; i < tiles.Count; i++) {
                if (tiles[i] != null) {
                    // Purge tiles stay purged, matching the manager's vision rule.
                    if (tiles[i].FOWState != TileVisibilityState.Purge) {
                        tiles[i].FOWState   = TileVisibilityState.Visible;
                    }
                }
            }
        }
        return true;
    }


    #endregion
}
