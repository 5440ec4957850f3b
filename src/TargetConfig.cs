/*
 * Decides which game objects an effect may target, using a target-type bit set plus label,
 * component, alert-state and movement settings that are serialized and saved with the game.
 * ValidTargets builds its list in stages. It collects entities that pass ValidEntityTarget, adds
 * or removes the user, and adds in-room tiles from the supplied tiles. It then adjusts the user's
 * tiles, filters by EmptyTile and MoveTile, adds component holders and drops anything at the
 * origin. ValidEntityTarget runs its checks in a fixed order and shares the label tests with the
 * tile pass. FormatTargetTypes separately turns a flag set into a short English phrase.
 */
using Solnelix;
using Game;
using Game.Actions;
using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Handles serializable representation of valid targets for an Effect.
/// </summary>
[Serializable]
public class TargetConfig
{
#region Fields
    [EnumFlags]
    [SerializeField]
    [GameSave]
    EffectTargetTypes targetTypes;
    /// <summary>
    /// With the Component flag set, true adds every component of the named type under the grid as a
    /// target. False instead keeps only entities that carry that component.
    /// </summary>
    [SerializeField]
    [GameSave]
    bool allComponents = true;
    /// <summary>
    /// True requires an entity to carry every entry in labels; false accepts any one of them.
    /// </summary>
    [SerializeField]
    [GameSave]
    bool needsAll = false;
    /// <summary>
    /// Same all-or-any choice as needsAll, but for ignoreLabels.
    /// </summary>
    [SerializeField]
    [GameSave]
    bool needsAllIgnore = false;
    /// <summary>
    /// A type name, resolved by Type.GetType in ValidTargets and by GetComponent(string) in
    /// ValidEntityTarget.
    /// </summary>
    [SerializeField]
    [GameSave]
    string component = string.Empty;
    [SerializeField]
    [GameSave]
    List<string> labels = new List<string>();
    [SerializeField]
    [GameSave]
    List<string> ignoreLabels = new List<string>();
    /// <summary>
    /// Passed inverted into both trailing arguments of EntityMovement.AllowMove when MoveTile
    /// reachability is computed.
    /// </summary>
    [SerializeField]
    [GameSave]
    bool moveTileUnitsBlock = true;
    /// <summary>
    /// Allowed alert states, consulted only when the AlertState flag is set.
    /// </summary>
    [EnumFlags]
    [SerializeField]
    [GameSave]
    Unit.AlertState targetAlertStates;
    /// <summary>
    /// Forwarded to IsMyFriend and IsMyEnemy when allegiance is tested.
    /// </summary>
    [SerializeField]
    [GameSave]
    bool assimilatedAlertTest = false;
#endregion

#region Constructors
    /// <summary>
    /// Leaves targetTypes at zero. Such a config selects nothing, and FormatTargetTypes describes
    /// it as "something".
    /// </summary>
    public TargetConfig()
    {
    }

    public TargetConfig(EffectTargetTypes _targetTypes)
    {
        this.targetTypes = _targetTypes;
    }
#endregion

#region Public Methods
    /// <summary>
    /// _testTiles must be non-null when Tile, NotUserTile, EmptyTile or MoveTile is set, because
    /// the tile pass and the MoveTile predicate read it. When it is non-null, entities are limited
    /// to those standing on one of those tiles. Later stages only remove objects or add them
    /// without duplicates, except the Component stage, so stage order matters.
    /// </summary>
    public List<GameObject> ValidTargets(Entity _user, Transform _origin, List<Tile> _testTiles = null)
    {
        List<GameObject> validTargets = new List<GameObject>();
        List<Entity> entitiesInRange = new List<Entity>();
        // Scans every entity the LifeformManager knows about, but only when an entity-selecting
        // flag is set.
        if (IsGettingEntities)
        {
            for (int i = 0; i < LifeformManager.Instance.allEntities.Count; i++)
            {
                Entity testEnt = LifeformManager.Instance.allEntities[i];
                if (ValidEntityTarget(_user, testEnt, _testTiles))
                {
                    entitiesInRange.Add(testEnt);
                }
            }
        }

        for (int i = 0; i < entitiesInRange.Count; i++)
        {
            validTargets.Add(entitiesInRange[i].gameObject);
        }

        // User adds the user even if the entity pass rejected it, and the Contains check keeps it
        // from appearing twice.
        if (targettypes.HasFlag(EffectTargetTypes.User) && !validTargets.Contains(_user.gameObject))
        {
            validTargets.Add(_user.gameObject);
        }

        // Runs after the User step, so User|NotUser ends with the user removed.
        if (targettypes.HasFlag(EffectTargetTypes.NotUser) && validTargets.Contains(_user.gameObject))
        {
            validTargets.Remove(_user.gameObject);
        }

        // NotUserTile also adds the tiles here and relies on a later step to strip the user's own
        // tiles.
        bool isChainGettingTiles =
            targettypes.HasFlag(TargetConfig.EffectTargetTypes.Tile) ||
            targettypes.HasFlag(TargetConfig.EffectTargetTypes.NotUserTile) ||
            targettypes.HasFlag(TargetConfig.EffectTargetTypes.EmptyTile) ||
            targettypes.HasFlag(TargetConfig.EffectTargetTypes.MoveTile);

        if (isChainGettingTiles)
        {
            Tile tileTest = null;
            for (int i = 0; i < _testTiles.Count; i++)
            {
                tileTest = _testTiles[i];
                // Tiles outside a room are never added.
                if (tileTest.InRoom)
                {
                    if(targettypes.HasFlag(EffectTargetTypes.Label))
                    {
                        List<Entity> entsOnTile = Grid.Instance.GetGridObjectsWithComponentInParent<Entity>(tileTest.gridObject.position, x => !x.IsExiled);
                        // With Label set, a tile is skipped in two cases. First, labels are
                        // required and no non-exiled entity on it has them, which an empty tile
                        // fails. Second, any entity on it carries an ignored label.
                        if((labels.Count > 0 && (entsOnTile.Count == 0 || !entsOnTile.Exists(x => EntHasValidLabel(x)))) || 
                           (ignoreLabels.Count > 0 && entsOnTile.Exists(x => EntHasInvalidLabel(x))))
                        {
                            continue;
                        }
                    }
                    validTargets.Add(tileTest.gameObject);
                }
            }
        }

        // Adds each tile the user occupies, which can be more than one, skipping tiles already
        // listed.
        if (targettypes.HasFlag(EffectTargetTypes.UserTile))
        {
            foreach (Tile t in _user.CurrentTiles)
            {
                if (!validTargets.Contains(t.gameObject))
                {
                    validTargets.Add(t.gameObject);
                }
            }
        }

        // The user's tiles are removed only when User is not also set. They are found through the
        // user's grid objects.
        if (targettypes.HasFlag(TargetConfig.EffectTargetTypes.NotUserTile) && !targetTypes.HasFlag(TargetConfig.EffectTargetTypes.User))
        {
            foreach (GridObject go in _user.GridObjects)
            {
                if (validTargets.Contains(go.tile.gameObject))
                {
                    validTargets.Remove(go.tile.gameObject);
                }
            }
        }

        if (targettypes.HasFlag(EffectTargetTypes.EmptyTile))
        {
            // Only objects with a Tile component are tested. A tile is dropped if it holds a
            // living obstructing entity, has a PathObstruct, or its node has no movement
            // connections. Entity targets are kept.
            validTargets.RemoveAll(x =>
            {
                Tile t = x.GetComponent<Tile>();
                if (t != null)
                {
                    if (t.gridObject.GetRelativeGridObjectsWithComponentInParent<Entity>(IntVector2.zero).Exists(y => y.IsAlive && y.Movement.IsObstruction))
                        return true;
                    if (t.gridObject.GetRelativeGridObjectsWithComponent<PathObstruct>(IntVector2.zero).Count > 0)
                        return true;
                    if (t.Node.movementConnections.Count == 0)
                        return true;
                }

                return false;
            });
        }

        if (targetTypes.HasFlag(EffectTargetTypes.MoveTile))
        {
            // Reachable nodes are gathered from the user's current tile. The predicate also
            // rejects nodes whose tile is not in _testTiles, so tiles outside the supplied area
            // never count as reachable.
            List<PathNode> moveNodes = _user.Movement.GetMoveAreaNodes(_user.CurrentTile.Node,
                delegate (PathNode origin, PathNode node)
                {
                    return EntityMovement.AllowMove(origin, node, _user, true, !moveTileUnitsBlock, !moveTileUnitsBlock) && _testTiles.Contains(node.Tile);
                }
            );

            // Drops tiles whose node is not in the reachable set; objects without a Tile component
            // are kept.
            validTargets.RemoveAll(x =>
            {
                Tile t = x.GetComponent<Tile>();

                if (t != null && !moveNodes.Contains(t.Node))
                {
                    return true;
                }

                return false;
            });
        }

        if (targetTypes.HasFlag(TargetConfig.EffectTargetTypes.Component) && allComponents)
        {
            // The true argument includes inactive children, and these objects are appended without
            // a duplicate check.
            List<Component> tileComponentGOs = new List<Component>(Grid.Instance.GetComponentsInChildren(Type.GetType(component), true));
            validTargets.AddRange(tileComponentGOs.ConvertAll(x => x.gameObject));
        }


        if (targetTypes.HasFlag(EffectTargetTypes.NotOnOrigin) && _origin != null)
        {
            Vector3 originPos = _origin.position;
            // Mathf.Approximately on the distance removes any object at the origin's position,
            // tile or entity alike. The stage is skipped when _origin is null.
            validTargets.RemoveAll(x =>
            {
                return Mathf.Approximately(Vector3.Distance(x.transform.position, originPos), 0);
            });
        }

        return validTargets;
    }

    public bool IsGettingFriendOrEnemy
    {
        get
        {
            return targetTypes.HasFlag(EffectTargetTypes.Enemy) || targetTypes.HasFlag(EffectTargetTypes.Friend);
        }
    }

    /// <summary>
    /// Label counts as entity-selecting only when EntityLabelAllow permits it. Otherwise labels act
    /// as a tile filter in ValidTargets.
    /// </summary>
    public bool IsGettingEntities
    {
        get
        {
            return targetTypes.HasFlag(EffectTargetTypes.Friend) ||
                   targetTypes.HasFlag(EffectTargetTypes.Enemy) ||
                   targetTypes.HasFlag(EffectTargetTypes.IsAlive) ||
                   targetTypes.HasFlag(EffectTargetTypes.IsDead) ||
                   targetTypes.HasFlag(EffectTargetTypes.NotUser) ||
                   EntityLabelAllow;
        }
    }

    /// <summary>
    /// True when Label is set with none of Tile, UserTile, EmptyTile or MoveTile. With one of those
    /// tile flags, labels filter tiles instead of picking entities.
    /// </summary>
    bool EntityLabelAllow
    {
        get
        {
            if(targetTypes.HasFlag(EffectTargetTypes.Label))
            {
                if(targettypes.HasFlag(EffectTargetTypes.EmptyTile) || targettypes.HasFlag(EffectTargetTypes.MoveTile) || targettypes.HasFlag(EffectTargetTypes.Tile) || targettypes.HasFlag(EffectTargetTypes.UserTile))
                {
                    return false;
                }
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Checks run in this order: null, inactive, exiled, tile membership, allegiance, life state,
    /// labels, component, alert state and attack range. Each failing check returns false at once.
    /// </summary>
    public bool ValidEntityTarget(Entity _user, Entity _target, List<Tile> _testTiles = null)
    {
        // True when Friend and Enemy are both set or both clear; either way, allegiance is not
        // tested.
        bool bothFriendAndEnemy = targetTypes.HasFlag(EffectTargetTypes.Friend) == targetTypes.HasFlag(EffectTargetTypes.Enemy);

        //null target check
        if (_target == null)
        {
            return false;
        }

        if (!_target.gameObject.activeInHierarchy)
        {
            return false;
        }

        if (_target.IsExiled)
        {
            return false;
        }

        if (_testTiles != null)
        {
            bool inTile = false;

            // An entity spanning several tiles passes if any one of its grid objects sits on a
            // supplied tile.
            foreach(GridObject go in _target.GridObjects)
            {
                if(_testTiles.Contains(go.tile))
                {
                    inTile = true;
                    break;
                }
            }

            if(!inTile)
            {
                return false;
            }
        }

        if (!bothFriendAndEnemy)
        {
            bool validFriendOrEnemy = false;
            // Friend-only or Enemy-only: the target must match the one flag that is set.
            if (targetTypes.HasFlag(EffectTargetTypes.Friend) && _user.IsMyFriend(_target, assimilatedAlertTest))
            {
                validFriendOrEnemy = true;
            }

            if (targetTypes.HasFlag(EffectTargetTypes.Enemy) && _user.IsMyEnemy(_target, assimilatedAlertTest))
            {
                validFriendOrEnemy = true;
            }

            if (!validFriendOrEnemy)
            {
                return false;
            }
        }

        // IsAlive alone keeps only living targets, and IsDead alone keeps only dead ones. Both
        // together keep either, while neither falls to the final branch, which keeps only the
        // living. So Enemy|IsDead selects enemy corpses, and plain Enemy selects living enemies.
        if (targetTypes.HasFlag(EffectTargetTypes.IsAlive) && !targetTypes.HasFlag(EffectTargetTypes.IsDead))
        {
            if (!_target.IsAlive)
            {
                return false;
            }
        }
        else if (!targetTypes.HasFlag(EffectTargetTypes.IsAlive) && targetTypes.HasFlag(EffectTargetTypes.IsDead))
        {
            if (_target.IsAlive)
            {
                return false;
            }
        }
        else if (targetTypes.HasFlag(EffectTargetTypes.IsAlive) && targetTypes.HasFlag(EffectTargetTypes.IsDead))
        {
            //do nothing
        }
        else
        {
            if (!_target.IsAlive)
            {
                return false;
            }
        }

        if(!ValidEntityLabel(_target))
        {
            return false;
        }

        if (targettypes.HasFlag(EffectTargetTypes.Component) && !allComponents && _target.GetComponent(component) == null)
        {
            return false;
        }

        // Alert state and attack range are tested only for targets that have a Unit; other
        // entities pass both checks.
        if (targettypes.HasFlag(EffectTargetTypes.AlertState) && _target.Unit != null && !targetAlertStates.GetFlags().Contains(_target.Unit.alertState))
        {
            return false;
        }

        if (targetTypes.HasFlag(EffectTargetTypes.InAttackRange) && _target.Unit != null && !Attack.InRange(_user, _target.gameObject, _user.MainAttack))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Returns false for a null entity or null list. needsAll switches between requiring every
    /// label and requiring any one.
    /// </summary>
    public bool EntHasValidLabel(Entity _entity)
    {
        if (_entity == null)
            return false;
        if (labels == null)
            return false;

        if(needsAll)
        {
            return _entity.HasAllLabel(labels);
        }

        return _entity.HasAnyLabel(labels);
    }

    /// <summary>
    /// Mirrors EntHasValidLabel for ignoreLabels, using needsAllIgnore.
    /// </summary>
    public bool EntHasInvalidLabel(Entity _entity)
    {
        if (_entity == null)
            return false;
        if (ignoreLabels == null)
            return false;

        if (needsAllIgnore)
        {
            return _entity.HasAllLabel(ignoreLabels);
        }

        return _entity.HasAnyLabel(ignoreLabels);
    }

    /// <summary>
    /// Passes when Label is not set. Each list is consulted only when it is non-empty, so an empty
    /// labels list requires nothing and an empty ignoreLabels list excludes nothing.
    /// </summary>
    bool ValidEntityLabel(Entity _testEnt)
    {
        if (targettypes.HasFlag(EffectTargetTypes.Label))
        {
            if(labels != null && labels.Count > 0 && !EntHasValidLabel(_testEnt))
            {
                return false;
            }
            if (ignoreLabels != null && ignoreLabels.Count > 0 && EntHasInvalidLabel(_testEnt))
            {
                return false;
            }
        }

        return true;
    }

    public static string FormatTargetTypes(TargetConfig.EffectTargetTypes _enum, string _conjunction = "or", bool _usePlural = false)
    {
        List<string> targetTypes = new List<string>();

        // Any entity-related flag produces exactly one phrase for units, picked by life state and
        // allegiance.
        if (_enum.HasFlag(EffectTargetTypes.Enemy) || _enum.HasFlag(EffectTargetTypes.Friend) || _enum.HasFlag(EffectTargetTypes.IsAlive) || _enum.HasFlag(EffectTargetTypes.IsDead) || _enum.HasFlag(EffectTargetTypes.NotUser))
        {
            // True for IsAlive alone or for neither life flag, matching the living-only default in
            // ValidEntityTarget. When both life flags are set, the allegiance branches below
            // choose the wording.
            bool mustBeLivingOrDead = (_enum.HasFlag(EffectTargetTypes.IsAlive) && !_enum.HasFlag(EffectTargetTypes.IsDead)) ||
                                      (!_enum.HasFlag(EffectTargetTypes.IsAlive) && !_enum.HasFlag(EffectTargetTypes.IsDead));
            bool isDeadOnly = (_enum.HasFlag(EffectTargetTypes.IsDead) && !_enum.HasFlag(EffectTargetTypes.IsAlive));
            bool isFriendOnly = (_enum.HasFlag(EffectTargetTypes.Friend) && !_enum.HasFlag(EffectTargetTypes.Enemy));
            bool isHostileOnly = (_enum.HasFlag(EffectTargetTypes.Enemy) && !_enum.HasFlag(EffectTargetTypes.Friend));

            if (mustBeLivingOrDead)
            {
                if (isFriendOnly)
                {
                    targetTypes.Add(_usePlural ? "all friends" : "a friend");
                }
                else if (isHostileOnly)
                {
                    targetTypes.Add(_usePlural ? "all enemies" : "an enemy");
                }
                else {
                    targetTypes.Add(_usePlural ? "all units" : "a unit");
                }
            }
            else if (isDeadOnly)
            {
                if (isFriendOnly)
                {
                    targetTypes.Add(_usePlural ? "all friendly corpses" : "a friendly corpse");
                }
                else if (isHostileOnly)
                {
                    // Example: Enemy|IsDead with _usePlural gives "all enemy corpses".
                    targetTypes.Add(_usePlural ? "all enemy corpses" : "an enemy corpse");
                }
                else
                {
                    targetTypes.Add(_usePlural ? "all corpses" : "a corpse");
                }
            }
            else if (isFriendOnly)
            {
                targetTypes.Add(_usePlural ? "all friends" : "a friend");
            }
            else if (isHostileOnly)
            {
                targetTypes.Add(_usePlural ? "all enemies" : "an enemy");
            }
            else {
                targetTypes.Add(_usePlural ? "all units" : "a unit");
            }
        }

        if (_enum.HasFlag(EffectTargetTypes.User))
        {
            targetTypes.Add("the user");
        }

        if (_enum.HasFlag(TargetConfig.EffectTargetTypes.NotUser))
        {
            if (targetTypes.Count > 0)
            {
                // NotUser qualifies the last phrase. NotUser alone enters the unit block above
                // first, so it reads "a unit, but only units that aren't the user".
                targetTypes[targetTypes.Count - 1] += ", but only units that aren't the user";
            }
            else
            {
                targetTypes.Add(_usePlural ? "all units that aren't the user" : "a unit that isn't the user");
            }
        }

        // Tile together with NotUserTile yields the "aren't the user's tile" phrase. Without Tile,
        // NotUserTile|UserTile together read as every tile.
        if (_enum.HasFlag(TargetConfig.EffectTargetTypes.Tile))
        {
            if (_enum.HasFlag(TargetConfig.EffectTargetTypes.NotUserTile))
            {
                targetTypes.Add(_usePlural ? "all tiles that aren't the user's tile" : "a tile that isn't the user's tile");
            }
            else
            {
                targetTypes.Add(_usePlural ? "all tiles" : "a tile");
            }
        }
        else
        {
            if (_enum.HasFlag(EffectTargetTypes.NotUserTile) && _enum.HasFlag(EffectTargetTypes.UserTile))
            {
                targetTypes.Add(_usePlural ? "all tiles" : "a tile");
            }
            else
            {
                if (_enum.HasFlag(TargetConfig.EffectTargetTypes.NotUserTile))
                {
                    targetTypes.Add(_usePlural ? "all tiles that aren't the user's tile" : "a tile that isn't the user's tile");
                }

                if (_enum.HasFlag(TargetConfig.EffectTargetTypes.UserTile))
                {
                    targetTypes.Add("the user's tile");
                }
            }
        }

        // An empty flag set, or one with only flags not described here such as Label, falls back
        // to "something".
        if (targetTypes.Count == 0)
        {
            return "something";
        }

        // The phrases are joined by FormatList with the given conjunction. For example, Enemy|User
        // gives the pieces "an enemy" and "the user".
        return targetTypes.FormatList(_conjuction: _conjunction);
    }
#endregion

#region Properties
    public EffectTargetTypes targettypes
    {
        get
        {
            return targetTypes;
        }
    }

    public string Component
    {
        get
        {
            return component;
        }
    }
    public List<string> Labels
    {
        get
        {
            return labels;
        }
    }

    public List<string> IgnoreLabels
    {
        get
        {
            return ignoreLabels;
        }
    }
#endregion

#region Enums
    // Used to discern what kind of object we're setting effect TargetProjectedGeneric.
    [Flags]
    public enum EffectTargetTypes
    {  
        /// <summary>
        /// Each member is its own bit, so one config combines them; Enemy|IsDead|Label is 0x1022.
        /// </summary>
        Friend = 0x01,
        Enemy = 0x02,
        User = 0x04,
        NotUser = 0x08,
        IsAlive = 0x10,
        IsDead = 0x20,
        Tile = 0x40,
        UserTile = 0x80,
        NotUserTile = 0x100,
        EmptyTile = 0x200,
        MoveTile = 0x400,
        Component = 0x800,
        Label = 0x1000,
        AlertState = 0x2000,
        InAttackRange = 0x4000,
        NotOnOrigin = 0x8000
    }
#endregion
}
