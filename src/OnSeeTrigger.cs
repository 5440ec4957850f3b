/*
 * Fires its ability when entities enter, move within, leave or first enter the user's vision, or
 * when an entity dies if the target config accepts dead targets. Init subscribes one handler per
 * selected flag, while OnDestroy removes every handler whatever the flags. Both handlers filter by
 * cutscene rules, the current vision data, the target config and an optional enemies-in-vision
 * check, then pass the entity as the single TriggerTarget. A per-turn flag, cleared when the
 * user's turn starts, can limit firing to once per turn.
 */
using UnityEngine;
using UnityEngine.Events;
using Game.Abilities;
using System.Collections.Generic;
using Solnelix;

public class OnSeeTrigger : AbilityTrigger {
    /// <summary>
    /// Bit flags, so any mix of the four sight events can be selected together.
    /// </summary>
    [System.Flags]
    private enum SeeType {
        OnEnterVision = (1 << 0),
        OnMoveWithinVision = (1 << 1),
        OnLeaveVision = (1 << 2),
        OnFirstEnterVision = (1 << 3)
    }

    [SerializeField, EnumFlags]
    private SeeType sightTriggers;

    [SerializeField]
    bool oncePerTurn;

    /// <summary>
    /// Set after each firing even when oncePerTurn is off; it only blocks firing when oncePerTurn
    /// is on, and ResetTurn clears it at the user's turn start.
    /// </summary>
    bool triggeredThisTurn;

    [SerializeField]
    bool ignoreIfEnemiesInVision;

    [SerializeField]
    bool onlyIfLeftVisionByMoving;

    [SerializeField, ShowAsParent(false)]
    TargetConfig targetTypes = new TargetConfig();

    // Use this for initialization
    protected override void Init () {
        base.Init();

        if(sightTriggers.HasFlag(SeeType.OnEnterVision))
            User.Events.onEnterVision.AddListener(OnSee);

        if (sightTriggers.HasFlag(SeeType.OnMoveWithinVision)) {
            User.Events.onMoveInsideVision.AddListener(OnSee);
        }

        if (sightTriggers.HasFlag(SeeType.OnLeaveVision)) {
            User.Events.onExitVision.AddListener(OnLeftVision);
        }

        if (sightTriggers.HasFlag(SeeType.OnFirstEnterVision)) {
            User.Events.onFirstEnterVision.AddListener(OnSee);
        }

        // Deaths are only received when the target config includes IsDead and the global events
        // manager exists at Init time; OnSee still requires the dead entity to be in the user's
        // last vision.
        if ((targetTypes.targettypes & TargetConfig.EffectTargetTypes.IsDead) != 0 && GlobalEventsManager.Instance != null) {
            GlobalEventsManager.Instance.onEntityDeath += OnSee;
        }

        User.Events.onTurnStart.AddListener(ResetTurn);
	}

    void OnDestroy() {
        User.Events.onEnterVision.RemoveListener(OnSee);
        User.Events.onMoveInsideVision.RemoveListener(OnSee);
        User.Events.onExitVision.RemoveListener(OnLeftVision);
        User.Events.onFirstEnterVision.RemoveListener(OnSee);
        User.Events.onTurnStart.RemoveListener(ResetTurn);
        if (GlobalEventsManager.Instance != null)
        {
            GlobalEventsManager.Instance.onEntityDeath -= OnSee;
        }
    }

    void OnSee(Entity _entity)
    {
        if (_entity != null && !InitialisationManager.Initialising)
        {
            if (Cutscene.current != null && !Cutscene.current.AllowUnitSightHearing) {
                return;
            }

            // Passes when nothing has fired yet this turn, or whenever once-per-turn limiting is
            // off.
            if (!triggeredThisTurn || !oncePerTurn)
            {
                //ignore entities not in my line of sight
                if (!User.Vision.LastVisionData.entitiesInVision.Contains(_entity))
                    return;

                if (!targetTypes.ValidEntityTarget(User, _entity, null))
                    return;

                if (ignoreIfEnemiesInVision && OtherEnemiesInVision(_entity))
                    return;

                var triggerTargets = new List<Target>();
                triggerTargets.Add(new Target(_entity.gameObject, TargetType.TriggerTarget));

                OnTrigger(triggerTargets);
                triggeredThisTurn = true;
            }
        }
    }

    void OnLeftVision(Entity _entity)
    {
        if (_entity != null && !InitialisationManager.Initialising)
        {
            if (Cutscene.current != null && !Cutscene.current.AllowUnitSightHearing) {
                return;
            }

            if (!triggeredThisTurn || !oncePerTurn)
            {
                //ignore entities still in my line of sight
                if (User.Vision.LastVisionData.entitiesInVision.Contains(_entity))
                    return;

                if (!targetTypes.ValidEntityTarget(User, _entity, null))
                    return;

                if (ignoreIfEnemiesInVision && OtherEnemiesInVision(_entity))
                    return;

                // Skips the case where the entity was seen last time and now stands on a tile the
                // previous vision covered, so it dropped out of sight because the vision changed,
                // not because it walked away.
                if (onlyIfLeftVisionByMoving
                    && User.Vision.PreviousVisionData.entitiesInVision.Contains(_entity)
                    && User.Vision.PreviousVisionData.allVisionTiles.Contains(_entity.CurrentTile))
                {
                    //the enemy has left the vision by tiles becoming uninspected - not by the sight peeking around a wall - so we dont count it
                    return;
                }

                var triggerTargets = new List<Target>();
                triggerTargets.Add(new Target(_entity.gameObject, TargetType.TriggerTarget));

                OnTrigger(triggerTargets);
                triggeredThisTurn = true;
            }
        }
    }

    /// <summary>
    /// True if any living enemy of the user, other than the spotted entity and the user itself, is
    /// in the user's last vision.
    /// </summary>
    private bool OtherEnemiesInVision(Entity _ignoreTheSpottedEntity) {
        foreach (Entity entity in User.Vision.LastVisionData.entitiesInVision)
        {
            if (entity == _ignoreTheSpottedEntity)
                continue;

            if (entity == User)
                continue;

            if (entity.IsAlive && User.IsMyEnemy(entity, true))
            {
                return true;
            }
        }

        return false;
    }

    void ResetTurn()
    {
        triggeredThisTurn = false;
    }

    public override string PlainEnglish
    {
        get
        {
            // The description names the accepted target types joined with "or" and speaks of
            // entering vision whichever sight flags are set.
            string output = "This ability will trigger when " + TargetConfig.FormatTargetTypes(targetTypes.targettypes, "or", false) + " enters their vision.";
            return output;
        }
    }

    public override TargetType[] ReturnedTargets
    {
        get
        {
            return new TargetType[] { TargetType.User, TargetType.TriggerTarget };
        }
    }
}
