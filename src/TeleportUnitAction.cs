/*
 * Moves a chosen object to either a fixed point or one drawn from a pool, then updates grid
 * placement, vision and tile-reached events for each Entity beneath it. OnAction checks the setup
 * and starts a coroutine. That coroutine picks a point, shifts the selection history, moves the
 * object, may wait for a focus camera, and then notifies the entities. Random picks either sample
 * the pool directly or draw from a saved shuffled deck; both skip points whose cell holds a
 * living, non-exiled entity and can skip the current or previous selection. Selections and the
 * deck are saved, so these rules carry over loads.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;
using Solnelix;

[AddComponentMenu("Actions/Teleport Unit")]
[AdvancedInspector(true, false)]
public class TeleportUnitAction : GameAction
{
    public enum TeleportRandomMethodEnum
    {
        Shuffle,
        TrueRandom
    }

    [SerializeField]
    [Inspect]
    private GameObject teleportObject;

    [SerializeField]
    [Inspect]
    private bool randomPosition;

    [SerializeField]
    [Inspect("SetPosition")]
    private GameObject position;

    [SerializeField]
    [Inspect("RandomPosition")]
    private TeleportRandomMethodEnum randomMethod;
    [SerializeField]
    [Inspect("RandomPosition")]
    [Descriptor("Allow Consecutive Same Positions", "Can the same position be selected multiple times in a row?")]
    private bool allowConsecutiveSamePosition;
    [SerializeField]
    [Inspect("RandomPosition")]
    private bool allowPreviousPosition;
    [SerializeField]
    [Inspect("RandomPosition")]
    private List<GameObject> positionsPool;

    /// <summary>
    /// The point moved to most recently; lastSelection holds the one before it, and both feed the
    /// exclusion rules.
    /// </summary>
    [GameSave]
    private GameObject currentSelection;
    [GameSave]
    private GameObject lastSelection;

    /// <summary>
    /// Remaining draws for the Shuffle method; entries are removed as they are used, and the deck
    /// is rebuilt from the pool once empty.
    /// </summary>
    [GameSave]
    private List<GameObject> shuffledPositions = new List<GameObject>();

    private enum CameraFollowMethod
    {
        None = 0,
        FocusPoint = 2
    }

    [SerializeField]
    [Inspect]
    private CameraFollowMethod cameraMethod;
    [SerializeField]
    [Inspect]
    private FocusPoint focusToFollow;

    [SerializeField]
    [Inspect]
    UnityEvent onPreTeleport = new UnityEvent();
    [SerializeField]
    [Inspect]
    UnityEvent onPostTeleport = new UnityEvent();

    protected override void Start()
    {
        base.Start();
        // Null pool entries are dropped once at start, so later picks need no null check.
        positionsPool.RemoveAll(x => x == null);
    }

    protected override void OnAction()
    {
        // An inactive or disabled component ignores the trigger before the base action runs.
        if(!enabled || !gameObject.activeInHierarchy)
        {
            return;
        }

        base.OnAction();

        // Any setup error is logged and cancels this activation, so nothing is moved.
        if (ErrorHandle())
        {
            return;
        }
        StartCoroutine(TeleportUnit());
    }

    private IEnumerator TeleportUnit()
    {
        GameObject teleportPos = ChooseTeleportPoint();

        // The history shifts even when no point is found, so a failed pick leaves currentSelection
        // null.
        lastSelection = currentSelection;
        currentSelection = teleportPos;

        if (teleportPos)
        {
            // Entities are gathered before the move so that their old tiles can be captured.
            List<Entity> childEntities = teleportObject.GetComponentsInChildren<Entity>().ToList();

            List<Tile> prevTiles = new List<Tile>();
            foreach (var ent in childEntities)
            {
                prevTiles.Add(ent.CurrentTile);
            }

            List<List<Tile>> prevMultiTiles = new List<List<Tile>>();
            for (int i = 0; i < childEntities.Count; i++)
            {
                prevMultiTiles.Add(new List<Tile>());
                prevMultiTiles[i] = childEntities[i].CurrentTiles;
            }

            onPreTeleport.Invoke();
            // Only position and rotation are copied; scale is left as it is.
            teleportObject.transform.position = teleportPos.transform.position;
            teleportObject.transform.rotation = teleportPos.transform.rotation;

            // Entity updates wait for the camera coroutine; in FocusPoint mode that is when the
            // focus camera no longer has a current focus.
            yield return StartCoroutine(FollowWithCamera());

            for (int i = 0; i < childEntities.Count; i++)
            {
                // Runs before the vision and event calls below, which read CurrentTile and
                // CurrentTiles after it.
                childEntities[i].UpdateGridObjects();
                if(childEntities[i].Vision)
                {
                    childEntities[i].Vision.ForceUpdateVision();
                }
                // Refreshes vision for every other entity whose last visible tiles overlap either
                // this entity's old tiles or its new ones.
                EntityVision.UpdateAllVision(x => (x.Vision.LastVisionData.allVisionTiles.Intersect(prevMultiTiles[i]).Count() > 0
                                    || x.Vision.LastVisionData.allVisionTiles.Intersect(childEntities[i].CurrentTiles).Count() > 0)
                                    && x != childEntities[i]);

                if (GlobalEventsManager.Instance.onEntityReachedTile != null)
                {
                    // Both the global and the per-entity notifications receive the tile from
                    // before the move and the current tile.
                    GlobalEventsManager.Instance.onEntityReachedTile(childEntities[i], prevTiles[i], childEntities[i].CurrentTile);
                }
                childEntities[i].Events.onReachTile.Invoke(prevTiles[i], childEntities[i].CurrentTile);
            }
            // Raised once after all entities are handled, and never when no point was found.
            onPostTeleport.Invoke();
        }
    }

    private IEnumerator FollowWithCamera()
    {
        switch (cameraMethod)
        {
            case CameraFollowMethod.FocusPoint:
                if(focusToFollow != null)
                {
                    FocusPointCam.Instance.SetCurrent(focusToFollow);
                    // Waits frame by frame until the focus camera has no current focus.
                    while(FocusPointCam.Instance.Current != null)
                    {
                        yield return null;
                    }
                }
                break;
            default:
                break;
        }
    }

    private GameObject ChooseTeleportPoint()
    {
        // The fixed position is the result unless random mode is on; in random mode the result is
        // null if no valid point remains.
        GameObject teleportPos = position;
        if(randomPosition)
        {
            teleportPos = null;
            if(randomMethod == TeleportRandomMethodEnum.TrueRandom)
            {
                List<GameObject> tempPool = new List<GameObject>(positionsPool);
                // Excludes the current and previous selections as configured; for example, pool A,
                // B, C with current B and previous A leaves only C.
                if (!allowConsecutiveSamePosition && currentSelection)
                {
                    tempPool.Remove(currentSelection);
                }
                if(!allowPreviousPosition && lastSelection)
                {
                    tempPool.Remove(lastSelection);
                }

                // Draws at random, discarding occupied points until a free one is found or the
                // pool runs out.
                while(tempPool.Count > 0)
                {
                    var randomSelect = UnityEngine.Random.Range(0, tempPool.Count);
                    teleportPos = tempPool[randomSelect];

                    var teleportGridPos = Grid.Instance.GetGridObject<GridObject>(teleportPos.transform.position);
                    // A point counts as free when no living, non-exiled entity stands on its grid
                    // cell.
                    if(Grid.Instance.GetGridObjectsWithComponentInParent<Entity>(teleportGridPos.position, x => !x.IsExiled && x.IsAlive).Count == 0)
                    {
                        // If the loop ends because the pool ran out, teleportPos is left null.
                        break;
                    }

                    tempPool.Remove(teleportPos);
                    teleportPos = null;
                }
            }
            else if(randomMethod == TeleportRandomMethodEnum.Shuffle)
            {
                // Refilled only when exhausted, so each pool entry comes up once per cycle unless
                // it is pruned.
                if (shuffledPositions.Count == 0)
                {
                    shuffledPositions = GenerateNewShuffledList();
                }

                // Pruning can empty the deck, so the deck is rebuilt and pruned once more; if it
                // is still empty, the result is null.
                RemoveInvalidPositions(shuffledPositions);

                if(shuffledPositions.Count == 0)
                {
                    shuffledPositions = GenerateNewShuffledList();
                }

                RemoveInvalidPositions(shuffledPositions);
                if (shuffledPositions.Count > 0)
                {
                    teleportPos = shuffledPositions[0];
                    // Takes from the front, so the order fixed at shuffle time decides the
                    // sequence.
                    shuffledPositions.RemoveAt(0);
                }
            }
        }

        return teleportPos;
    }

    private List<GameObject> GenerateNewShuffledList()
    {
        // Copies the pool so that shuffling leaves positionsPool in its inspector order.
        List<GameObject> newShuff = new List<GameObject>(positionsPool);
        newShuff.Shuffle();
        return newShuff;
    }

    private void RemoveInvalidPositions(List<GameObject> _shuff)
    {
        // Iterates backwards so that RemoveAt does not shift entries still to be checked.
        for(int i = _shuff.Count - 1; i >= 0; i--)
        {
            var position = _shuff[i];
            bool remove = false;
            if((!allowConsecutiveSamePosition && position == currentSelection)
               || (!allowPreviousPosition && position == lastSelection))
            {
                remove = true;
            }
            else
            {
                var teleportGridPos = Grid.Instance.GetGridObject<GridObject>(position.transform.position);
                if (Grid.Instance.GetGridObjectsWithComponentInParent<Entity>(teleportGridPos.position, x => !x.IsExiled && x.IsAlive).Count != 0)
                {
                    remove = true;
                }
            }

            if (remove)
            {
                _shuff.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Returns true if any check fails; every check runs, so all problems are logged in one pass.
    /// </summary>
    bool ErrorHandle()
    {
        bool errors = false;
        if (!teleportObject)
        {
            Debug.LogError("TeleportUnitAction Failed: No GameObject passed in.", gameObject);
                errors = true;
        }
        if (!position && !randomPosition)
        {
            Debug.LogError("TeleportUnitAction Failed: No Gameobject pass into Position.", gameObject);
            errors = true;
        }
        if (randomPosition && positionsPool.Count == 0)
        {
            Debug.LogError("TeleportUnitAction Failed: No PositionPool entries.", gameObject);
            errors = true;
        }
        if(randomPosition)
        {
            // Excluding the current or the previous point needs at least two entries.
            if(!allowConsecutiveSamePosition || !allowPreviousPosition)
            {
                if (positionsPool.Count == 1)
                {
                    Debug.LogError("TeleportUnitAction Failed: Only 1 entry for PositionPool. Needs multiple for non-consecutive selections or ignoring the previous selection.", gameObject);
                    errors = true;
                }
            }
        }
        // Excluding both needs at least three entries; with only two, both may be excluded at once
        // and nothing is left.
        if(randomPosition && (!allowConsecutiveSamePosition && !allowPreviousPosition) && positionsPool.Count <= 2)
        {
            Debug.LogError("TeleportUnitAction Failed: Needs more than 2 entries for PositionPool to allow non-consecutive selections that ignore the previous selection.", gameObject);
            errors = true;
        }
        return errors;
    }

    /// <summary>
    /// Inspector visibility helpers: the fixed position is shown only when random mode is off.
    /// </summary>
    private bool SetPosition()
    {
        return !randomPosition;
    }

    private bool RandomPosition()
    {
        return randomPosition;
    }
}
