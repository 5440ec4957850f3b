/*
 * Turns a click on a GameObject into a command for the entity it is attached to. OnCommand
 * classifies the target with GetAttemptedActionType, gates it through CanUseActionType, then
 * DoActionType either starts a default action in a coroutine or acts at once (door, group attack).
 * While a queued action runs, currentAction is non-null and every new command is refused.
 * UpdateMoveArea runs on many entity and global events; it sets DisplayMoveArea, whose setter
 * pushes the reachable tiles to the highlighter and refreshes the path prediction that a Move
 * command copies as its route.
 */
using Game;
using Game.Abilities;
using Game.Actions;
using Solnelix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(Entity))]
public class EntityCommands : MonoBehaviour, ISelectable
{
    /// <summary>
    /// When false, CanUseActionType refuses every command type and UpdateMoveArea turns the move
    /// area off.
    /// </summary>
    [SerializeField]
    private bool isControllable;

    public bool IsControllable
    {
        get { return this.isControllable; }
        set { this.isControllable = value; }
    }

    /// <summary>
    /// Gates Move and EnterHidingSpot commands and whether the move area is shown.
    /// </summary>
    [SerializeField]
    private bool allowMoveCommands = true;

    [GameSave]
    public bool AllowMoveCommands
    {
        get { return this.allowMoveCommands; }
        set { this.allowMoveCommands = value; }
    }

    /// <summary>
    /// Checked inside AttackChecks, so it gates both Attack and GroupAttack.
    /// </summary>
    [SerializeField]
    private bool allowAttackCommands = true;

    [GameSave]
    public bool AllowAttackCommands
    {
        get { return this.allowAttackCommands; }
        set { this.allowAttackCommands = value; }
    }

    [SerializeField]
    private bool allowInHidingSpots = true;

    [GameSave]
    public bool AllowInHidingSpots
    {
        get { return this.allowInHidingSpots; }
        set { this.allowInHidingSpots = value; }
    }

    /// <summary>
    /// Flags field; a hiding spot is accepted only if its SpotType flag is set here, checked both
    /// when commanding and when predicting a path to it.
    /// </summary>
    [SerializeField, EnumFlags]
    private HidingSpotType validHidingSpots = HidingSpotType.Vent | HidingSpotType.Locker;

    [GameSave]
    public HidingSpotType ValidHidingSpots
    {
        get { return this.validHidingSpots; }
        set { this.validHidingSpots = value; }
    }

    /// <summary>
    /// Classification of a click, chosen from the clicked object's components in
    /// GetAttemptedActionType.
    /// </summary>
    private enum ActionType
    {
        None,
        Move,
        Attack,
        GroupAttack,
        EnterHidingSpot,
        ExitHidingSpot,
        OpenDoor
    }

    private Entity user;
    private Unit unit;

    /// <summary>
    /// Holds the running action coroutine; the completion callback in DoQueuedActions sets it back
    /// to null, and while it is set CanUseActionType returns false.
    /// </summary>
    private IEnumerator currentAction;

    /// <summary>
    /// Subscribes UpdateMoveArea to every event that can change AP, ability use, movement,
    /// selection or hiding state, so the highlighted area stays in step without polling.
    /// </summary>
    private void Awake()
    {
        user = GetComponent<Entity>();
        unit = GetComponent<Unit>();

        user.AP.Current.onValueChanged += (x, y) => { UpdateMoveArea(); };
        user.Events.onAbilityActivate.AddListener((x, y, z) => { UpdateMoveArea(); });
        user.Events.onAbilityBegin.AddListener((x, y, z) => { UpdateMoveArea(); });
        user.Events.onAbilityFinish.AddListener((x, y, z) => { UpdateMoveArea(); });
        user.Events.onDeath.AddListener(() => { UpdateMoveArea(); });
        user.Events.onRevive.AddListener(() => { UpdateMoveArea(); });
        user.Events.onReachTile.AddListener((x, y) => { UpdateMoveArea(); });
        user.Events.onActionBegin.AddListener((x, y) => { UpdateMoveArea(); });
        user.Events.onActionFinish.AddListener((x, y) => { UpdateMoveArea(); });
        user.Events.onSelected.AddListener(UpdateMoveArea);
        user.Events.onDeselected.AddListener(UpdateMoveArea);
        user.Events.onAbilityEffectBegin.AddListener((x, y, z) => { UpdateMoveArea(); });
        user.Events.onAbilityEffectEnd.AddListener((x, y, z) => { UpdateMoveArea(); });

        GlobalEventsManager.Instance.onHidingSpotEntered.AddListener((x) => { UpdateMoveArea(); });
        GlobalEventsManager.Instance.onEntityReachedTile += (x, y, z) => { UpdateMoveArea(); };
    }

    public void OnSelect()
    {
    }

    public void OnDeselect()
    {
    }

    /// <summary>
    /// The move area is refreshed right after acting so the highlight reflects the command just
    /// started.
    /// </summary>
    public void OnCommand(GameObject _target)
    {
        ActionType type = GetAttemptedActionType(_target);

        //it is the current players turn/in control
        if (CanUseActionType(type, _target))
        {
            DoActionType(type, _target);
            UpdateMoveArea();
        }
    }

    /// <summary>
    /// Checks run in a fixed order: a Tile wins over a HidingSpot, then Door, then any Entity found
    /// on the object or a parent, so clicking a child collider of a unit counts as targeting that
    /// unit.
    /// </summary>
    private ActionType GetAttemptedActionType(GameObject _target)
    {
        if (_target == null)
        {
            return ActionType.None;
        }

        if (_target.GetComponent<Tile>() != null)
        {
            // While hidden, a tile click is read as leaving the spot rather than a plain move.
            if (user.HidingSpot != null)
            {
                return ActionType.ExitHidingSpot;
            }

            return ActionType.Move;
        }
        else if (_target.GetComponent<HidingSpot>() != null)
        {
            return ActionType.EnterHidingSpot;
        }
        else if (_target.GetComponent<Door>() != null)
        {
           return ActionType.OpenDoor;
        }
        else
        {
            if (_target.GetComponentInParent<Entity>() != null)
            {
                // Holding the group-attack setup binding turns an attack click into a group
                // attack, but only when not in a hiding spot.
                if (!user.HidingSpot && PlayerBindings.Instance.PlayerActions.groupAttackSetup.IsPressed)
                {
                    return ActionType.GroupAttack;
                }

                return ActionType.Attack;
            }
        }

        return ActionType.None;
    }

    /// <summary>
    /// General checks that apply to every type come first; any of them failing refuses the command
    /// before the per-type rules in the switch are looked at.
    /// </summary>
    private bool CanUseActionType(ActionType _actionType, GameObject _target)
    {
        if (_target == null)
        {
            return false;
        }

        // True only with the ControlHumans debug option on a human-faction unit; it blocks Move
        // commands and lets AttackChecks ignore the friendly check.
        bool cheatControl = SROptions.Current.ControlHumans && user.Faction == Faction.Human;

        if (!isControllable)
            return false;
        
        HidingSpot hidingSpot = _target.GetComponent<HidingSpot>();
        Door door = _target.GetComponent<Door>();

        if (currentAction != null)
        {
            return false;
        }

        if (user.Actions.IsActionActive(DefaultActions.Instance.enterHidingSpot))
        {
            return false;
        }

        if (user.Actions.IsActionActive(DefaultActions.Instance.exitHidingSpot))
        {
            return false;
        }

        if (TurnManager.IsSomeoneDoingSomething)
        {
            return false;
        }

        if (Reactions.Instance.IsReacting)
        {
            return false;
        }

        // Any non-null ability instance currently in use blocks new commands.
        if (user.Abilities.Instances.Find((x) => { return x != null && x.InUse; }))
        {
            return false;
        }

        // Commands are allowed only on this entity's turn, unless the ControlHumans option is set,
        // which lifts the turn check for every faction.
        if (user.Turn != TurnManager.Instance.CurrentTurn && !SROptions.Current.ControlHumans)
        {
            return false;
        }

        switch (_actionType)
        {
            case ActionType.Move:
            {
                if (!allowMoveCommands || cheatControl)
                {
                    return false;
                }

                CutsceneManager cutscene = CutsceneManager.Instance;

                if (cutscene != null && cutscene.IsCutsceneActive)
                {
                    return false;
                }

                if (user.Movement.IsImmobilized)
                {
                    return false;
                }

                // Zero AP blocks moving unless free movement is on; for example AP 0 with free
                // movement still passes this step.
                if (user.AP.Current.Value == 0 && !user.Movement.IsFreeMovement)
                {
                    return false;
                }
                else if (DisableUnitActionPassiveEffect.IsActionDisabled(user, DefaultActions.Instance.move))
                {
                    return false;
                }

                return true;
            }
            case ActionType.Attack:
            {
                if (!AttackChecks(_target))
                {
                    return false;
                }

                if (user.Movement.IsImmobilized)
                {
                    return false;
                }

                return true;
            }
            case ActionType.GroupAttack:
            {
                // Group attacks need the ability with this id on the user; an empty or null result
                // refuses the command.
                List<Game.Abilities.Ability> groupAttack = user.Abilities.GetAbility("abl_active_groupAttack");

                if (groupAttack == null || groupAttack.Count == 0)
                {
                    return false;
                }

                if (!AttackChecks(_target))
                {
                    return false;
                }

                return true;
            }
            case ActionType.OpenDoor:
            {
                if (door == null)
                {
                    return false;
                }

                if (user.Movement.IsImmobilized)
                {
                    return false;
                }

                return true;
            }
            case ActionType.EnterHidingSpot:
            {
                if (user.HidingSpot != null)
                {
                    return false;
                }

                if (user.Movement.IsImmobilized)
                {
                    return false;
                }

                if (!allowMoveCommands)
                {
                    return false;
                }

                if (!allowInHidingSpots)
                {
                    return false;
                }

                if (hidingSpot == null)
                {
                    return false;
                }

                if (!validHidingSpots.HasFlag(hidingSpot.SpotType))
                {
                    return false;
                }

                if (!CanReachHidingSpot(hidingSpot))
                {
                    return false;
                }

                if (DisableUnitActionPassiveEffect.IsActionDisabled(user, DefaultActions.Instance.enterHidingSpot))
                {
                    return false;
                }

                return true;
            }
            case ActionType.ExitHidingSpot:
            {
                if (user.HidingSpot == null)
                {
                    return false;
                }

                if (user.Movement.IsImmobilized)
                {
                    return false;
                }

                if (user.Movement.IsHidingSpotExitObstructed)
                {
                    return false;
                }

                // Leaving a hiding spot needs a non-empty predicted path, which
                // UpdatePredictionPath builds from the hovered tile.
                if (PathPrediction.Instance.PredictionPath.Count == 0)
                {
                    return false;
                }

                if (DisableUnitActionPassiveEffect.IsActionDisabled(user, DefaultActions.Instance.exitHidingSpot))
                {
                    return false;
                }

                return true;
            }
            default: break;
        }

        return false;
    }

    /// <summary>
    /// Shared by Attack and GroupAttack; the target is the Entity on the clicked object or one of
    /// its parents.
    /// </summary>
    private bool AttackChecks(GameObject _target)
    {
        Entity target = _target.GetComponentInParent<Entity>();
        bool cheatControl = SROptions.Current.ControlHumans && user.Faction == Faction.Human;

        if (target == null)
        {
            return false;
        }

        if (!target.IsAlive)
        {
            return false;
        }

        if (!target.IsRendererVisible)
        {
            return false;
        }

        if (!allowAttackCommands)
        {
            return false;
        }

        if (DisableUnitActionPassiveEffect.IsActionDisabled(user, DefaultActions.Instance.attack))
        {
            return false;
        }

        // Compares the entity owning the clicked object, so a click on a child collider of the
        // user is refused as well.
        if (target == this.user)
        {
            return false;
        }

        //player cant attack friendlies
        if (!this.unit.AllowFriendlyFire && user.IsMyFriend(target, true) && !cheatControl)
        {
            return false;
        }

        if (user.Movement.IsHidingSpotExitObstructed)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Only Move, Attack, EnterHidingSpot and ExitHidingSpot add a default action to the queue;
    /// OpenDoor and GroupAttack act immediately and queue nothing.
    /// </summary>
    private void DoActionType(ActionType _actionType, GameObject _target)
    {
        List<GameObject> actions = new List<GameObject>();
        System.Object targetObj = _target;

        switch (_actionType)
        {
            case ActionType.Move:
            {
                actions.Add(DefaultActions.Instance.move);
                // Move targets a copy of the current prediction path instead of the clicked tile,
                // so later changes to the prediction list do not alter the route handed to the
                // action.
                targetObj = new List<PathNode>(PathPrediction.Instance.PredictionPath);
                break;
            }
            case ActionType.Attack:
            {
                actions.Add(DefaultActions.Instance.attack);
                break;
            }
            case ActionType.ExitHidingSpot:
            {
                actions.Add(DefaultActions.Instance.exitHidingSpot);
                break;
            }
            case ActionType.EnterHidingSpot:
            {
                actions.Add(DefaultActions.Instance.enterHidingSpot);
                break;
            }
            case ActionType.OpenDoor:
            {
                Door door = _target.GetComponent<Door>();

                if (door == null)
                {
                    break;
                }

                unit.OpenDoor(door);
                break;
            }
            case ActionType.GroupAttack:
            {
                List<Game.Abilities.Ability> groupAttack = this.user.Abilities.GetAbility("abl_active_groupAttack");
                if (groupAttack == null || groupAttack.Count == 0)
                {
                    break;
                }

                if (user.MainAttack == null)
                {
                    break;
                }

                // Clicking the current group attack target again cancels the group attack instead
                // of re-activating it.
                if (user.MainAttack.GroupAttackTarget != null && user.MainAttack.GroupAttackTarget.gameObject == _target)
                {
                    groupAttack.First().Cancel();
                    break;
                }

                Game.Abilities.Ability ability = groupAttack.First();

                // The ability receives two targets: the clicked object as the picked target and
                // this entity as the user.
                List<Target> targets = new List<Target>();
                targets.Add(new Target(_target, TargetType.PickTarget));
                targets.Add(new Target(this.user.gameObject, TargetType.User));

                ability.OnActivate(targets);
                break;
            }
            default: break;
        }

        if (actions.Count > 0)
        {
            StartCoroutine(DoQueuedActions(actions, targetObj));
        }
    }

    /// <summary>
    /// Runs the queued actions one after another, waiting for each action's coroutine to finish
    /// before removing it and starting the next.
    /// </summary>
    private IEnumerator DoQueuedActions(List<GameObject> _actions, System.Object _targetObj)
    {
        while (_actions.Count > 0)
        {
            GameObject currentActionGO = _actions.First();

            this.currentAction = this.user.Actions.DoAction(currentActionGO, _targetObj, (x) =>
            {
                currentAction = null;
            });

            yield return StartCoroutine(this.currentAction);
            _actions.Remove(currentActionGO);
        }   
    }

    /// <summary>
    /// Only predicts when this entity, or the hiding spot it occupies, is the current selectable
    /// and something is hovered.
    /// </summary>
    private void UpdatePredictionPath()
    {
        GameObject interactable = FindInteractableObjects.Instance.Interactable;
        GameObject selectable = FindInteractableObjects.Instance.Selectable;

        if (interactable != null && selectable != null)
        {
            if (selectable == this.gameObject || (this.user.HidingSpot != null &&
                selectable == this.user.HidingSpot.gameObject))
            {
                if (this.DisplayMoveArea)
                {
                    PathNode node = interactable.GetComponentInParent<PathNode>();

                    // A hovered hiding spot has no PathNode of its own, so its external tile's
                    // node is used, provided hiding is allowed and the spot type is valid.
                    if (node == null)
                    {
                        HidingSpot hidingSpot = interactable.GetComponent<HidingSpot>();

                        if (allowInHidingSpots && hidingSpot != null && validHidingSpots.HasFlag(hidingSpot.SpotType))
                        {
                            node = hidingSpot.ExternalTile.Node;
                        }
                    }
                    
                    PathPrediction.Instance.PredictPath(this.user, node);
                }
                else
                {
                    PathPrediction.HidePath();
                }
            }
        }

        // With nothing selected the path is hidden, whatever is hovered.
        if (selectable == null)
        {
            PathPrediction.HidePath();
        }
    }

    /// <summary>
    /// Decides whether the spot can be entered: it must be free, affordable, and reachable on foot
    /// with the AP left after paying the entry cost.
    /// </summary>
    private bool CanReachHidingSpot(HidingSpot _spot)
    {
        EnterHidingSpot hidingSpot = DefaultActions.Instance.enterHidingSpot.GetComponent<EnterHidingSpot>();

        if (hidingSpot == null)
        {
            return false;
        }

        //hiding spot is occupied
        if (_spot.Occupier != null)
        {
            return false;
        }

        //you can never afford to enter the hiding spot
        if (user.AP.Current.Value - hidingSpot.apCost < 0)
        {
            return false;
        }

        //store current ap value, check for moveable safetly ap amount, then set it back
        int oldValue = user.AP.Current.Value;
        // AP is lowered for the path search so movement limits reflect the cost of entering; with
        // AP 5 and cost 2 the path is searched with 3, then AP is set back to 5.
        user.AP.Current.Value -= hidingSpot.apCost;

        // Takes the first PathNode in the grid cell holding the spot's external point as the path
        // goal.
        PathNode node = Solnelix.Grid.Instance.GetGridObjectsWithComponent<PathNode>(
            Solnelix.Grid.Instance.WorldToGridSpace(_spot.externalPoint.position)).First();

        List<PathNode> path = user.Movement.GetPath(user.CurrentTile.Node, node, (x, y) => EntityMovement.AllowMove(x, y, this.user));

        //set back to original amount and test
        user.AP.Current.Value = oldValue;

        if (path != null && path.Count > 0)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Switches the move area off when neither this entity nor its hiding spot is selected;
    /// otherwise shows it only if the unit is controllable, may move, is not moving, immobilized,
    /// blocked from leaving a spot or exiting one, and has no ability in use.
    /// </summary>
    public void UpdateMoveArea()
    {
        if (FindInteractableObjects.Instance.Selectable != this.gameObject &&
            !(this.user.HidingSpot != null && this.user.HidingSpot.gameObject == FindInteractableObjects.Instance.Selectable))
        {
            this.DisplayMoveArea = false;
            return;
        }

        bool isSelected = true;

        bool move = true;
        bool ability = !this.user.Abilities.HasAbilityInUse;

        if (this.user.Movement.IsMoving)
        {
            move = false;
        }

        if (this.user.Movement.IsImmobilized)
        {
            move = false;
        }

        if (this.user.Movement.IsHidingSpotExitObstructed)
        {
            move = false;
        }

        if (this.user.Movement.ExitingHiding)
        {
            move = false;
        }

        // Since isSelected is always true here, this equals isControllable && allowMoveCommands &&
        // move && ability.
        this.DisplayMoveArea = !isControllable || !allowMoveCommands || !isSelected || !move ? false : ability;
    }

    /// <summary>
    /// Reads back from the highlighter: true only when the active move area belongs to this
    /// entity's transform; the setter writes the node list (or null to clear) and then refreshes
    /// the path prediction.
    /// </summary>
    public bool DisplayMoveArea
    {
        get
        {
            if (TileHighlightPlayer.Instance == null)
            {
                return false;
            }

            return (TileHighlightPlayer.Instance.MoveAreaOrigin == this.user.transform && TileHighlightPlayer.Instance.IsMoveAreaActive);
        }
        set
        {
            TileHighlightPlayer player = TileHighlightPlayer.Instance;

            if (player == null)
            {
                return;
            }

            if (!value)
            {
                player.SetMoveArea(this.user.transform, null);
            }
            else
            {
                List<PathNode> nodes = this.user.Movement.GetMoveAreaNodes(this.user.MovementTile.Node, (x, y) => EntityMovement.AllowMove(x, y, this.user));

                // A result of exactly one node is emptied unless the entity is in a hiding spot,
                // so nothing is highlighted in that case.
                if (nodes != null && nodes.Count == 1 && this.user.HidingSpot == null)
                {
                    nodes.Clear();
                }

                player.SetMoveArea(this.user.transform, nodes);
            }

            // Runs after the area changes so the prediction matches the new display state, hiding
            // the path when the area is off.
            UpdatePredictionPath();
        }
    }
}
