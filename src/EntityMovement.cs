/*
 * Moves one entity over the tile grid. It finds paths and reachable areas through the shared
 * Pathfinding instance, tracks diagonal steps and tiles moved per turn, and answers state queries
 * such as running, immobilized or obstructing. Init must run first; it hooks the entity's
 * turn-start event to reset the per-turn tile count. GetPath supplies neighbour, permission, cost
 * and priority callbacks to FindPath. GetMoveAreaNodes and GetPathInToAttackRange build on
 * GetPath, with AllowMove as the usual permission test. TeleportUnit relocates the entity
 * directly, refreshes vision, and raises the reach-tile events on the global manager and on the
 * entity.
 */
using UnityEngine;
using Game.Abilities;
using Game.Abilities.Effects;
using Game.Actions;
using Solnelix;
using Game;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

[Serializable]
public class EntityMovement
{
	public bool IgnoreObstructions { get { return ignoreObstructions; } }
	public IntWrapper TilesMovedThisTurn { get { return tilesMovedThisTurn; } }
	public PathNode NextNode { get { return nextNode; } set { nextNode = value; } }
	public float WalkSpeed { get { return walkSpeed; } set { walkSpeed = value; } }
	public float RunSpeed { get { return runSpeed; } set { runSpeed = value; } }
	public float Acceleration{ get { return acceleration; } }

	[SerializeField]
	private float walkSpeed = 3f, runSpeed = 6f, acceleration = 20f;
	private Entity user;
	[SerializeField]
	private bool ignoreObstructions = false, isObstruction = true;
	[GameSave]
	private IntWrapper tilesMovedThisTurn = new IntWrapper(0);
	/// <summary>
	/// Count of diagonal steps. GetPath copies it onto the start node so diagonal-step costs and
	/// priorities can depend on it.
	/// </summary>
	private int diagonals;

	public event Action cancelMovement;

	private bool isFreeMovement;
	private bool exitingHiding;
	private PathNode nextNode;
	/// <summary>
	/// Static, so all instances share the one delegate that Cost creates lazily.
	/// </summary>
	private static Pathfinding.CostFunction cost;

	public void Init(Entity _user)
	{
		user = _user;
		
		user.Events.onTurnStart.AddListener(() =>
		{
			tilesMovedThisTurn.Value = 0;
		});
	}

    /// <summary>
    /// Calls GetPath with no end node, so the search expands every node the test allows, then
    /// returns Pathfinding's expanded-node list. With a null node no search runs, and the list left
    /// over from the previous search is returned.
    /// </summary>
    public List<PathNode> GetMoveAreaNodes(PathNode _node, Func<PathNode, PathNode, bool> _allowNodeTest = null)
    {
        // if entity is inside hiding spot and can't move out, stop here
        if(user.HidingSpot != null && user.Movement.IsHidingSpotExitObstructed) return new List<PathNode>();

        if(_node != null)
        {
            _node.diagonals = diagonals;
            GetPath (_node, null, _allowNodeTest);
        }

        return Pathfinding.Instance.GetExpandedNodes ();
    }

	/// <summary>
	/// FindPath receives four callbacks: neighbours come from movementConnections, every step is
	/// allowed when no test is given, cost uses the shared Cost, and the last callback is the
	/// priority. A null _end2 means there is no target.
	/// </summary>
	public List<PathNode> GetPath(PathNode _start, PathNode _end2, Func<PathNode, PathNode, bool> _allowNodeTest = null)
	{
        _start.diagonals = Diagonals;
		return Pathfinding.Instance.FindPath (_start, _end2, (PathNode x) =>
        {
            return x.movementConnections;
        }, (PathNode x, PathNode y) =>
        {
            return _allowNodeTest == null || _allowNodeTest(x, y);
        }, Cost, (PathNode _node2, PathNode _end) =>
        {
            // The priority is path distance, plus 1% of the straight-line distance to the end as a
            // tie-breaker, plus 0.1 for a diagonal step at an even count, plus 10 when another
            // entity blocks the node. For example, distance 4, 5 units from the end, on a diagonal
            // with an even count gives 4 + 0.05 + 0.1 = 4.15. Blocked nodes are only penalized
            // here; the allow test decides whether they are passable.
            float num = _node2.distance;
            if (_end != null)
            {
                num += Vector3.Distance(_node2.transform.position, _end.transform.position) * 0.01f;
            }
            if (Pathfinding.IsDiagonal(_node2.cameFrom, _node2) && _node2.diagonals % 2 == 0)
            {
                num += 0.1f;
            }
            if (_node2.IsObstructedByEntity(user, _node2, false, true, true, false, false, null))
            {
                num += 10f;
            }

            return num;
        });
	}

    /// <summary>
    /// The delegate is created on first access and then reused by every instance.
    /// </summary>
    public Pathfinding.CostFunction Cost
    {
        get
        {
            if (cost == null)
            {
                cost = new Pathfinding.CostFunction(Pathfinding.DefaultDiagonalCost);
            }
            return cost;
        }
    }

	[GameSave]
	public int Diagonals { get { return diagonals; } set { diagonals = value; } }

	/// <summary>
	/// The event is raised only when it has subscribers.
	/// </summary>
	public void CancelMovement()
    {
        if (cancelMovement != null) cancelMovement();
    }

    public bool IsFreeMovement
    {
        get
        {
            // Movement also counts as free while a cutscene is active.
            return isFreeMovement || (CutsceneManager.Instance != null && CutsceneManager.Instance.IsCutsceneActive);
        }
    }

    public bool IsRunning
    { 
        get 
		{ 
			// Because && binds tighter than ||, this is true when the unit is Alert and either
			// disallows move commands or is not controllable. It is also true when any ability has
			// an in-use MoveEffect flagged as running.
			return user.Unit.alertState == Unit.AlertState.Alert && (!user.Commands.AllowMoveCommands || !user.Commands.IsControllable) || user.Abilities.Instances.Exists (x =>
			{
				if (x == null) return false;
				return x.AbilityEffects.Any (y =>
			{
				if (y == null) return false;
				if (y.InUse)
				{
					MoveEffect _move = y as MoveEffect;
					if (_move != null) return _move.isRunning;
				}
				return false;
			});
			});
		}
    }

    public bool IsMoving { get { return user.Actions != null ? user.Actions.IsActionActive(DefaultActions.Instance.move) : false; } }

    public bool IsImmobilized
    {
        get
        {
            // Scans every effect instance in the global manager for an active immobilize that
            // targets this entity's GameObject.
            return EffectInstanceManager.Instance.effectInstances.Exists(x => x is ImmobilizeForTime && x.IsActive && x.CachedEffectTargetGOs.Contains(user.gameObject));
        }
    }

    public Tile CurrentMoveTile
    {
        get
        {
            // While hidden, movement starts from the hiding spot's external tile.
            if (user.HidingSpot != null) return user.HidingSpot.ExternalTile;
            return user.CurrentTile;
        }
    }

    public bool IsObstruction
    {
        get
        {
            // The stored flag alone is not enough: a dead, disabled or inactive entity reads false
            // even after being set to true.
            return user != null && user.gameObject.activeInHierarchy && isObstruction && user.IsAlive && user.enabled;
        }

        set
        {
            isObstruction = value;
        }
    }

    public void SetEntityObstruction(bool _value)
    {
        isObstruction = _value;
    }

	/// <summary>
	/// The checks run in order (AP limit, entity obstruction with the pass-through flags, fog,
	/// environment, then doors), and the first failing check rejects the step. Example: with 3
	/// current AP, a node at distance 4 is rejected when _limitToAP is true.
	/// </summary>
	public static bool AllowMove(PathNode _node1, PathNode _node2, Entity _user, bool _fogIsBlocking = true, bool _goThroughFriendly = false, bool _goThroughEnemies = false, bool _goThroughUnseenFriends = false, bool _goThroughUnseenEnemies = true, bool _limitToAP = true, bool _fogIsSight = true, Tile _targetTile = null)
	{
		if (_limitToAP && _node2.distance > _user.AP.Current.Value) return false;
		if (_node2.IsObstructedByEntity(_user, _node1, _goThroughFriendly, _goThroughUnseenFriends, _goThroughUnseenEnemies, _fogIsSight, _goThroughEnemies, _targetTile)) return false;
		if (_fogIsBlocking && _node2.IsObstructedFog()) return false;
		if (_node2.IsObstructedEnvironment()) return false;
        if (Door.IsDoorBlocking(_node1.gridObject, _node2.gridObject, _user)) return false;

		return true;
	}

    public bool IsHidingSpotExitObstructed
    {
        get
        {
            // The exit counts as blocked when any entity stands on the external tile, with no
            // pass-through allowed, or when the environment blocks it.
            return user.HidingSpot != null && (user.HidingSpot.ExternalTile.Node.IsObstructedByEntity(user, null, false, false, false, false, false, null) || user.HidingSpot.ExternalTile.Node.IsObstructedEnvironment());
        }
    }

    public bool ExitingHiding { get { return exitingHiding; } set { exitingHiding = value; } }

	/// <summary>
	/// Teleports the unit.
	/// </summary>
	public void TeleportUnit(Transform _teleportTransform)
	{
        // Picks the first grid tile at the destination that the environment does not block and no
        // entity blocks, with friendlies passable.
        Tile _tile = Solnelix.Grid.Instance.GetGridObjectsWithComponent<Tile>(_teleportTransform.position, (x) =>
        {
            return x != null && !x.Node.IsObstructedByEntity(user, user.CurrentTile.Node, true, true, false, false, false, null) && !x.Node.IsObstructedEnvironment();
        }).First();

        // First() gives null when no tile is free, so the teleport is refused then.
        if (_tile != null)
        {
            Tile prevTile = user.CurrentTile;

            // The old tiles are captured before the move so the vision refresh can find entities
            // that saw either the old or the new position.
            List<Tile> prevTiles = user.CurrentTiles;
            user.transform.position = _teleportTransform.position;
            user.transform.rotation = _teleportTransform.rotation;
            user.UpdateGridObjects();

            Tile nextTile = user.CurrentTile;

            List<Tile> newTiles = user.CurrentTiles;

            if (user.Vision)
            {
                user.Vision.ForceUpdateVision();

                // The user is excluded because its own vision was just forced to update.
                EntityVision.UpdateAllVision((x) =>
                {
                    return (x.Vision.LastVisionData.allVisionTiles.Intersect(prevTiles).Count() > 0 || x.Vision.LastVisionData.allVisionTiles.Intersect(newTiles).Count() > 0) && x != user;
                }); 
            }

            // A teleport counts as one tile moved, whatever the distance.
            tilesMovedThisTurn.Value++;

            if (GlobalEventsManager.Instance.onEntityReachedTile != null) GlobalEventsManager.Instance.onEntityReachedTile.Invoke(user, prevTile, nextTile);
            user.Events.onReachTile.Invoke(prevTile, nextTile);
        }
	}

    /// <summary>
    /// Walks a path toward _attackTile while spending _usableAP, and returns the shortest prefix,
    /// start node included, that ends where an attack is possible. It returns null for a null tile,
    /// no path, an unaffordable step or no attack position; a one-node path is returned as is.
    /// </summary>
    public List<PathNode> GetPathInToAttackRange(Tile _attackTile, AttackConfig _attackConfig, Entity _defender, Vector3 _defenderPosition, int _usableAP)
    {
        if (_attackTile == null)
            return null;

        Tile currentTile = user.HidingSpot ? user.HidingSpot.ExternalTile : user.CurrentTile;
        List<PathNode> pathNodes = user.Movement.GetPath(currentTile.Node, _attackTile.Node, (x, y) =>
        {
            // Fog does not block, nothing can be passed through, AP is not limited and fog does
            // not count as sight. The target tile is handed to the obstruction check.
            return EntityMovement.AllowMove(x, y, user, false, false, false, false, false, false, false, _attackTile);
        });

        if(pathNodes == null || pathNodes.Count == 0)
            return null;

        if (pathNodes.Count == 1)
            return pathNodes;

        // The running diagonal count is written onto each node before costing so
        // DefaultDiagonalCost sees earlier diagonals. Example: with 5 AP and step costs 2, 2, 3,
        // two steps are taken and the third breaks the loop.
        int diagonalCount = user.Movement.Diagonals;
        int nodesUsed = 0;
        for(int i = 0; i < pathNodes.Count - 1; i++)
        {
            pathNodes[i].diagonals = diagonalCount;

            int cost = Pathfinding.DefaultDiagonalCost(pathNodes[i], pathNodes[i + 1]);            
            // A step too expensive for the remaining AP ends the walk, since later steps cannot
            // be reached.
            if (_usableAP >= cost)
            {
                if (Pathfinding.IsDiagonal(pathNodes[i], pathNodes[i + 1]))
                    diagonalCount++;

                nodesUsed++;
                _usableAP -= cost;

                if(Attack.CanAttackFromPosition(user, pathNodes[i + 1].transform.position, _attackConfig, _defender, _defenderPosition))
                {
                    // nodesUsed equals i + 1 here, so this returns nodes 0 through i + 1.
                    return pathNodes.GetRange(0, nodesUsed + 1);
                }
            }
            else
                break;
        }

        return null;
    }    
}
