/*
 * Places one marker per entity on the tile it should investigate. The marker is red on the last
 * tile an alien was seen and yellow on its investigate tile. It is hidden when enemies are in
 * view, the entity is dead, or the tile is not in a room. OnPostLoad creates the marker and
 * subscribes vision, death, exile and investigate-tile changes, and each of these leads to
 * OnUpdate. OnUpdate chooses the tile and, when its position changes, starts a coroutine that
 * waits until no active InvestigateTile is there before showing the marker and playing the sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

public class InvestigateTileController : GameBehaviour
{
    private Transform uiTransform = null;
    private Entity user = null;
    private Vector3 lastPosition = Vector3.zero;

    /// <summary>
    /// Static, so every controller shares one folder, created on the first OnPostLoad; the NoSave
    /// tag keeps it out of saves.
    /// </summary>
    private static GameObject folder = null;

    public AudioLibrary investigateLib;

    private Tile tile = null;

    protected override void Awake()
    {
        base.Awake();

        // Awake and OnPostLoad both look up the parent Entity; the lookup in OnPostLoad is the one
        // used for subscriptions.
        user = GetComponentInParent<Entity>();
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        if (folder == null)
        {
            folder = new GameObject("InvestigateTileControllers");
            folder.tag = "NoSave"; // Do not save
        }

        user = GetComponentInParent<Entity>();
        if (user != null)
        {
            user.Unit.onInvestigateTileChanged += OnUpdate;

            user.Events.onEnterVision.AddListener(OnEntitySeen);
            user.Events.onExitVision.AddListener(OnEntityLeave);
            user.Events.onMoveInsideVision.AddListener(OnEntitySeen);
            // Death and exile go through the DamageInfo overload, which discards the info.
            user.Events.onDeath.AddListener(OnUpdate);
            user.Events.onExile.AddListener(OnUpdate);
        }

        // Create investigate tile indicator
        if (Prefabs.Instance != null)
        {
            // Without a Prefabs instance no marker is created, and OnUpdate returns early every
            // time.
            uiTransform = Instantiate(Prefabs.Instance.investigateTilePrefab, Vector3.zero, Quaternion.identity).transform;
            uiTransform.parent = folder.transform;
            uiTransform.gameObject.SetActive(false);

			uiTransform.gameObject.AddComponent<Solnelix.GridObject>();
        }

        OnUpdate();
    }

    private void OnUpdate(DamageInfo _info)
    {
        OnUpdate();
    }

    private void OnUpdate()
    {
        // Fail conditions
        if (user == null)
            return;

        if (!user.gameObject.activeInHierarchy)
            return;

        if (uiTransform == null)
            return;

        // Update
        tile = null;

        // Get the correct location of the tile
        if (user.IsAlive)
            tile = GetEntityTile();

        // Show investigate tile only if they are in a room
        if (tile != null && tile.InRoom)
        {
            // lastPosition limits the coroutine to real moves. Resetting it to zero in the else
            // branch makes the same tile count as new once it becomes valid again.
            if (lastPosition != tile.transform.position)
            {
                lastPosition = tile.transform.position;
                uiTransform.position = lastPosition;

                // Earlier coroutines are not stopped, so several can wait at once. Each reads the
                // shared tile field and shows the marker when its check passes.
                StartCoroutine(AttemptToSpawnInvestigate());
            }
        }
        else
        {
            lastPosition = Vector3.zero;
            if (uiTransform.gameObject.activeSelf)
                uiTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Polls once per frame and follows later changes to the shared tile field. If tile becomes
    /// null it stops without showing the marker or playing the sound.
    /// </summary>
    private IEnumerator AttemptToSpawnInvestigate()
    {
        // Wait until tile is free
        bool tileFree = false;

        while (!tileFree)
        {
            if (tile != null)
            {
                // A zero offset asks for objects on this tile itself. Null or inactive entries do
                // not count as occupying it.
                List<InvestigateTile> tileObjects = tile.gridObject.GetRelativeGridObjectsWithComponent<InvestigateTile>(IntVector2.zero);

                bool occupied = false;
                foreach (InvestigateTile investigateTile in tileObjects)
                {
                    if (investigateTile == null || !investigateTile.gameObject.activeInHierarchy)
                        continue;

                    occupied = true;
                    break;
                }

                tileFree = !occupied;
            }
            // Tile doesn't exist
            else
            {
                yield break;
            }

            yield return null;
        }

        // Show
        if (!uiTransform.gameObject.activeSelf)
        {
            uiTransform.gameObject.SetActive(true);
        }

        // Play SFX
        if (investigateLib != null)
            investigateLib.PlayClip(lastPosition); 
    }

    /// <summary>
    /// Only a living, non-exiled user with no enemies in vision gets a tile. The last alien tile,
    /// when flagged for showing, takes priority over the investigate tile. The marker's sprite
    /// colour is set here as a side effect.
    /// </summary>
    private Tile GetEntityTile()
    {
        Tile result = null;

        if (user.IsAlive && !user.IsExiled && user.Vision.EnemiesInVision.Count == 0)
        {
            SpriteRenderer sr = uiTransform.gameObject.GetComponentInChildren<SpriteRenderer>(true);

            // Check last seen enemy tile
            if (user.Unit.LastAlienTile && user.Unit.showLastEnemyTile)
            {
                result = user.Unit.LastAlienTile;
                sr.color = Color.red;
            }
            // Check investigate tile
            else if (user.Unit.TileToInvestigate != null && user.Unit.showInvestigateTile)
            {
                result = user.Unit.TileToInvestigate;
                sr.color = Color.yellow;
            }
        }

        if (result != null)
        {
            foreach(Entity enemy in user.Vision.EnemiesInVision)
            {
                if ( enemy == null)
                {
                    continue;
                }

                if (enemy.IsAlive && !enemy.IsExiled)
                {
                    return null;
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Only enemies count. A living enemy that is not remains always updates. Remains update while
    /// not yet in AllRemainsSeen. Anything else updates while not in AllCorpsesSeen. For example,
    /// remains already in AllRemainsSeen fall through to the AllCorpsesSeen check.
    /// </summary>
    private void OnEntitySeen(Entity _entitySeen)
    {
        if (user != null && user.IsMyEnemy(_entitySeen))
        {
            if (_entitySeen.IsAlive && !_entitySeen.HasLabel("Remains"))
            {
                user.Unit.EntityEnteredVision(_entitySeen, _entitySeen.CurrentTile);
                OnUpdate();
            }
            else if (_entitySeen.HasLabel("Remains") && !user.Unit.AllRemainsSeen.Contains(_entitySeen))
            {
                user.Unit.EntityEnteredVision(_entitySeen, _entitySeen.CurrentTile);
                OnUpdate();
            }
            else if (!user.Unit.AllCorpsesSeen.Contains(_entitySeen))
            {
                user.Unit.EntityEnteredVision(_entitySeen, _entitySeen.CurrentTile);
                OnUpdate();
            }
        }
    }

    /// <summary>
    /// Ignored for alien-faction users and for null or dead entities. Only a living enemy leaving
    /// vision is recorded, together with the tile it was on.
    /// </summary>
    private void OnEntityLeave(Entity _entityLeavingVision)
    {
        if (user.Faction != Faction.Alien && _entityLeavingVision != null && user.IsMyEnemy(_entityLeavingVision) && _entityLeavingVision.IsAlive)
        {
            user.Unit.EntityLeftVision(_entityLeavingVision, _entityLeavingVision.CurrentTile);
            OnUpdate();
        }
    }

}
