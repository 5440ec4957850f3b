/*
 * Runs a timed purge once activated. OnAction only sets a saved flag; Update then advances a saved
 * timer and fires four steps (tile blackout, killing units, closing and locking doors, and
 * switching on an effect object), each after its own delay. On the first triggered frame, Update
 * builds the set of affected tiles from Tile components under the purge parents, plus the inside
 * tile of any vent whose outside tile is in that set. A saved flag keeps each step from repeating
 * across frames and loads, and the component disables itself once all steps have fired.
 */
using AdvancedInspector;
using Solnelix;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[AdvancedInspector]
public class PurgeAction : GameAction
{
    /* Inspector Logic */
    [SerializeField]
    [Inspect]
    private List<GameObject> purgeParents;
    [SerializeField]
    [Inspect]
    private GameObject effectParent;

    /// <summary>
    /// Each delay is compared with strictly greater than, so a delay of 0 fires on the first frame
    /// that has a positive deltaTime.
    /// </summary>
    [SerializeField]
    [Inspect]
    private float doorLockDelay;
    [SerializeField]
    [Inspect]
    private float effectDelay;
    [SerializeField]
    [Inspect]
    private float killDelay;
    /// <summary>
    /// Seconds after activation before the tiles are blacked out; unlike the other delays, it lacks
    /// the Inspect attribute.
    /// </summary>
    [SerializeField]
    private float blackoutDelay;

    /* Save Parameters */
    [GameSave]
    private bool triggered;

    [GameSave]
    private bool triggeredBlackout;
    [GameSave]
    private bool triggeredKill;
    [GameSave]
    private bool triggeredDoorLock;
    [GameSave]
    private bool triggeredEffect;

    /// <summary>
    /// Seconds since activation; it is saved, so after a load the delays continue from where they
    /// stopped.
    /// </summary>
    [GameSave]
    private float timer;

    /// <summary>
    /// Not saved, so it is null after a load until Update rebuilds it.
    /// </summary>
    private HashSet<Tile> tiles;

    [Inspect(10)]
    [Descriptor("Activate Purge", "")]
    protected override void OnAction()
    {
        triggered = true;
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        // The tile set is not saved, so this call returns early on load; the saved blackout state
        // is restored by Update rebuilding the set, re-applying the blackout if it already ran,
        // and running any step whose flag is still false.
        if(triggered)
        {
            PurgeTiles();
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (triggered)
        {
            timer += Time.deltaTime;
            if (tiles == null)
            {
                // Built lazily on the first triggered frame.
                tiles = new HashSet<Tile>();
                foreach (var purgeParent in purgeParents)
                {
                    foreach (var tile in purgeParent.GetComponentsInChildren<Tile>())
                    {
                        if (!tiles.Contains(tile))
                        {
                            tiles.Add(tile);
                        }
                    }
                }
                // A vent whose outside tile is purged adds its inside tile, so units standing on
                // that inside tile are also killed and blacked out.
                foreach(var vent in Game.Vent.AllVents)
                {
                    if (vent == null || vent.HidingSpot == null || vent.HidingSpot.ExternalTile == null)
                    {
                        continue;
                    }

                    if (tiles.Contains(vent.HidingSpot.ExternalTile))
                    {
                        if (!tiles.Contains(vent.HidingSpot.InternalTile))
                        {
                            tiles.Add(vent.HidingSpot.InternalTile);
                        }
                    }
                }

                // After a load the blackout may already have run; re-apply it to the rebuilt set.
                if (triggeredBlackout)
                {
                    PurgeTiles();
                }
            }

            if (!triggeredBlackout && timer > blackoutDelay)
            {
                triggeredBlackout = true;
                PurgeTiles();
            }

            if(!triggeredKill && timer > killDelay)
            {
                triggeredKill = true;
                KillUnits();
            }

            if(!triggeredDoorLock && timer > doorLockDelay)
            {
                triggeredDoorLock = true;
                LockDoors();
            }

            if(!triggeredEffect && timer > effectDelay)
            {
                triggeredEffect = true;
                EffectSpawn();
            }

            // Once every step has run, disabling the component stops Update, and with it the
            // timer.
            if (triggered && triggeredBlackout && triggeredDoorLock && triggeredKill && triggeredEffect)
            {
                enabled = false;
            }
        }
    }

    /// <summary>
    /// Doors are found under the purge parents directly, not through the tile set, so this step
    /// does not depend on the set being built.
    /// </summary>
    private void LockDoors()
    {
        foreach (var purgeParent in purgeParents)
        {
            var doors = purgeParent.GetComponentsInChildren<Door>();

            foreach(var door in doors)
            {
                door.Close();
                door.Lock();
            }
        }
    }

    private void KillUnits()
    {
        if (tiles == null)
        {
            return;
        }
        LifeformManager.Instance.allEntities.ForEach(x =>
        { 
            if (x != null)
            {
                // A unit with PurgeImmunity is spared.
                if (x.IsAlive && x.GetComponent<PurgeImmunity>() == null)
                {
                    var tile = x.CurrentTile;
                    if (tiles.Contains(tile))
                    {
                        // Damage equals the unit's maximum health, so each living unit on a purged
                        // tile takes its full health pool as explosion damage.
                        var damage = new DamageInfo(x.Health.Max.Value, DamageType.Explosion, null, x.gameObject, null, true, false, null);
                        x.Damage(damage);
                    }
                }
            }
        });

        // Fog of war is recalculated once after all the damage, not once per unit.
        FogOfWarManager.Instance.Recalculate(false);
    }

    private void PurgeTiles()
    {
        if (tiles == null)
        {
            return;
        }

        foreach (var tile in tiles)
        {
            tile.TileFOW.PurgeTile();
        }

        FogOfWarManager.Instance.Recalculate(false);
    }

    private void EffectSpawn()
    {
        if (effectParent == null)
        {
            return;
        }

        // The effect object is switched on before its Trigger is fired.
        effectParent.gameObject.SetActive(true);

        var trigger = effectParent.GetComponent<Trigger>();
        if (trigger != null)
        {
            trigger.SetOffTrigger();
        }
    }
}
