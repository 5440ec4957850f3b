/*
 * Runs a coordinated attack in which each entity whose MainAttack has a GroupAttackTarget hits
 * that target, and keeps the marker UI in sync. Awake subscribes UpdateGroupAttackUI to ability,
 * death, movement and game-start events. That method works out which marks are still valid, shows
 * a summed damage preview on each marked entity, and shows the execute, cancel and background
 * controls. StartGroupAttack runs PerformGroupAttack, which pauses reaction handling and runs
 * every valid attack at once under one tracking camera. It then clears every mark through
 * CancelGroupAttack, reports the outcome through onGroupAttack, and handles reactions last.
 */
using UnityEngine;
using System.Collections;
using Solnelix;
using System.Collections.Generic;
using UnityEngine.Events;
using System.Linq;
using Game.Abilities;
using Game;
using Game.Actions;

public class GroupAttack : MonoBehaviour
{
    /// <summary>
    /// Arguments are the number of attackers, the number of targets killed, and the total damage
    /// dealt to each target.
    /// </summary>
    public class GroupAttackEvent : UnityEvent<int, int, Dictionary<Entity, int>> { }

    [SerializeField]
    private Ability cancelGAAbility = null;

    [SerializeField]
    private GameObject executionButton = null;

    [SerializeField]
    private GameObject cancelButton = null;

    [SerializeField]
    private GameObject backgroundImage = null;

    private static GroupAttack ga = null;

    public GroupAttackEvent onGroupAttack = new GroupAttackEvent();

    private void Awake()
    {
        ga = this;

        GlobalEventsManager.Instance.onAbilityStart.AddListener(UpdateGroupAttackUI);
        GlobalEventsManager.Instance.onAbilityEnd.AddListener(UpdateGroupAttackUI);
        GlobalEventsManager.Instance.onEntityDeath += (x) => UpdateGroupAttackUI();
        GlobalEventsManager.Instance.onEntityReachedTile += (x, y, z) => UpdateGroupAttackUI();

        InitialisationManager.Instance.onGameStartEvery += UpdateGroupAttackUI;

        // Runs once at wake so the markers and buttons match any marks already set.
        UpdateGroupAttackUI();
    }

    public void StartGroupAttack()
    {
        StartCoroutine(PerformGroupAttack());
    }

    private IEnumerator PerformGroupAttack()
    {
        //disable reaction handling to prevent other reactions from triggering in between attacks
        Reactions.Instance.AllowReactionHandling = false;

        List<Entity> attackingEntities = new List<Entity>();
        List<Entity> targetedEntities = new List<Entity>();
        Dictionary<Entity, int> uniqueTargets = new Dictionary<Entity, int>();

        //setup attacks
        foreach (Entity ent in LifeformManager.Instance.allEntities)
        {
            // Entities without a MainAttack cannot take part and are skipped.
            if (!ent.MainAttack)
                continue;

            Entity target = ent.MainAttack.GroupAttackTarget;

            if (target && ValidConnection(ent, target))
            {
                // Each target's hearing is switched off for the attack and switched back on
                // afterwards only if it survived.
                target.CanHear = false;
                targetedEntities.Add(target);
                attackingEntities.Add(ent);

                // Damage is worked out before any attack runs. For example, two attackers dealing
                // 3 and 4 to the same target store 7 for it.
                DamageInfo info = Attack.CalculateDamageInfo(ent, ent.MainAttack, target, ent.transform.position, AttackPreview.CalculateAbilityDamageMods);


                //add up all the damage of the same target
                if (!uniqueTargets.ContainsKey(target))
                    uniqueTargets.Add(target, info.Damage);
                else
                    uniqueTargets[target] += info.Damage;
            }
        }

        // Every mark may have lost its connection since the buttons were last refreshed.
        if (attackingEntities.Count == 0)
        {
            Reactions.Instance.AllowReactionHandling = true;
            UpdateGroupAttackUI();
            yield break;
        }

        //sort by distance from camera
        attackingEntities = attackingEntities.OrderByDescending(x => Vector3.Distance(x.transform.position, LookAtPointCam.Instance.LookAtPoint)).ToList();

        //do camera tracking
        var track = TrackingCam.Instance.BeginTracking(attackingEntities.Last(), attackingEntities.Last().transform, "Group Attack", new List<Faction>() { Faction.Alien });

        //wait until panned in
        while (TrackingCam.Instance.IsPanning(track))
            yield return null;

        //do all attacks
        for (int i = 0; i < attackingEntities.Count; i++)
        {
            // Every attack starts in the same frame; the target is read again from MainAttack,
            // which is why the marks are cleared only after this.
            StartCoroutine(attackingEntities[i].Actions.DoAction(DefaultActions.Instance.attack, attackingEntities[i].MainAttack.GroupAttackTarget.gameObject));
        }

        //wait untill all are complete
        while (attackingEntities.Exists(x => x.Actions.IsActionActive(DefaultActions.Instance.attack)))
            yield return null;

        //end tracking
        TrackingCam.Instance.EndTracking(track);

        //re-handle reactions
        Reactions.Instance.AllowReactionHandling = true;

        // Clears every mark and hands the cancel ability back once the attacks are done, which
        // also refreshes the UI.
        CancelGroupAttack();

        foreach (Entity ent in targetedEntities)
        {
            if (ent != null && ent.IsAlive)
                ent.CanHear = true;
        }

        List<Entity> killedTargets = new List<Entity>();

        foreach (Entity ent in uniqueTargets.Keys)
        {
            // A target counts as killed if it is no longer alive once all attacks have finished.
            if (!ent.IsAlive)
                killedTargets.Add(ent);
        }

        onGroupAttack.Invoke(attackingEntities.Count, killedTargets.Count, uniqueTargets);

        // Reactions held back during the attack are handled only after the result event has fired.
        yield return StartCoroutine(Reactions.Instance.HandleReactions());
    }

    public void CancelGroupAttack()
    {
        foreach (Entity ent in LifeformManager.Instance.allEntities)
        {
            //canceling an attack needs the ability back
            if (ent.MainAttack && ent.MainAttack.GroupAttackTarget != null)
            {
                ent.Abilities.AddAbility(cancelGAAbility);
                ent.MainAttack.GroupAttackTarget = null;
            }
        }

        UpdateGroupAttackUI();
    }

    public static GroupAttack Instance { get { return ga; } }

    /// <summary>
    /// True only when both entities exist, the marker is alive with a MainAttack whose
    /// GroupAttackTarget is the marked entity, the marked entity is alive, and Attack.CanAttack
    /// allows the hit at the marked entity's current position.
    /// </summary>
    public static bool ValidConnection(Entity _marker, Entity _marked)
    {
        if (!_marker || !_marked)
            return false;

        if (!_marker.IsAlive || !_marker.MainAttack || _marker.MainAttack.GroupAttackTarget != _marked)
            return false;

        if (!_marked.IsAlive)
            return false;

        if (!Attack.CanAttack(_marker, _marker.MainAttack, _marked, _marked.transform.position))
            return false;

        return true;
    }

    /// <summary>
    /// Works in three passes: it checks the marks, groups the attackers by target, and then updates
    /// every entity's marker and tile.
    /// </summary>
    private void UpdateGroupAttackUI()
    {
        bool executionAllowed = false;

        //remove ability from mark-overflow
        foreach (Entity e in LifeformManager.Instance.allEntities)
        {
            if (!e)
                continue;
            
            if(e.MainAttack &&e.MainAttack.GroupAttackTarget)
            {
                // One valid connection is enough to show the execute, cancel and background
                // controls.
                if (ValidConnection(e, e.MainAttack.GroupAttackTarget))
                {
                    executionAllowed = true;
                }
                else if (e.MainAttack.GroupAttackTarget && !LoadLevel.LoadingFromSlot)
                {
                    // A mark that is no longer valid gets the cancel ability added, except while
                    // loading from a slot.
                    e.Abilities.AddAbility(cancelGAAbility);
                }
            }
        }

        // Stays null until some entity has a mark; it includes invalid marks too, so their targets
        // still show a marker.
        Dictionary<Entity, List<Entity>> attackers = null;

        //setup attackers dictionary
        foreach(Entity e in LifeformManager.Instance.allEntities)
        {
            if( e.MainAttack != null && e.MainAttack.GroupAttackTarget != null)
            {
                if (attackers == null)
                    attackers = new Dictionary<Entity, List<Entity>>();

                if (!attackers.ContainsKey(e.MainAttack.GroupAttackTarget))
                {
                    attackers.Add(e.MainAttack.GroupAttackTarget, new List<Entity>());
                }

                attackers[e.MainAttack.GroupAttackTarget].Add(e);
            }
        }

        foreach(Entity e in LifeformManager.Instance.allEntities)
        {
            List<Entity> attackingEntities = null;

            // Entities without a UI or a groupAttackMarker are left untouched.
            if (e.UI == null || e.UI.groupAttackMarker == null)
                continue;

            //fill the attacking entities list if it is a marked target
            if(attackers != null && attackers.ContainsKey(e))
                attackingEntities = (attackers[e]);

            int damageAmount = 0;

            if (attackingEntities != null)
            {
                DamageInfo info = null;

                foreach (Entity ent in attackingEntities)
                {
                    info = Attack.CalculateDamageInfo(ent, ent.MainAttack, e, ent.transform.position, AttackPreview.CalculateAbilityDamageMods);

                    damageAmount = damageAmount + info.Damage;
                }
            }

            //hide / show the marker
            e.UI.groupAttackMarker.EnableMarkerUI(attackingEntities != null);
            // The text is set even for unmarked entities, which get "0".
            e.UI.groupAttackMarker.SetDamageText(damageAmount.ToString());

            //set up the marker tile
            e.UI.GroupAttackTile.SetActive(attackingEntities != null);

            if (attackingEntities != null)
            {
                e.UI.GroupAttackTile.transform.rotation = Quaternion.identity;
                // A marked target's tile is reset in rotation and moved under the grid. Unmarked
                // tiles go back under their entity at local zero.
                e.UI.GroupAttackTile.transform.SetParent(Solnelix.Grid.Instance.transform);
            }
            else
            {
                e.UI.GroupAttackTile.transform.SetParent(e.transform);
                e.UI.GroupAttackTile.transform.localPosition = Vector3.zero;
            }
        }

        //show
        if (executionButton)
            executionButton.SetActive(executionAllowed);

        //background image
        if (backgroundImage)
            backgroundImage.SetActive(executionAllowed);

        if (cancelButton)
            cancelButton.SetActive(executionAllowed);
    }

}
