using System.Collections;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;

namespace Game.Actions
{
	/// <summary>
	/// Moves the unit to its designated exit, or else to the nearest reachable exit, and exiles it
	/// on arrival.
	/// </summary>
	public class EntityFleeAction : BasicAction
	{
		Tile exitTile;
		List<ExitTile> exitList = new List<ExitTile>();
		Dictionary<ExitTile, float> exitTileDict = new Dictionary<ExitTile, float>();

		public EntityFleeAction() { }


		public override void Init(Entity _user)
		{
			base.Init(_user);
		}

		public override void OnActionPrepare(object _targetObj)
		{
			base.OnActionPrepare(_targetObj);

			GridObject designatedExit = User.Unit.designatedExitTile;
			if(designatedExit != null)
			{
				exitTile = designatedExit.GetRelativeGridObjectWithComponent<Tile>(IntVector2.zero);
			}

			// The field exitTile is kept across calls, so an exit found earlier is reused.
			if (exitTile == null)
			{
				exitTile = FindExit();
			}
		}

		public override IEnumerator DoAction(object _targetObj)
		{
			if (exitTile != null)
			{
				
				yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, exitTile.gameObject));

				if (User.CurrentTile == exitTile)
				{
					// Escaping happens only if the move really ended on the exit tile.
					EscapeLevel();
				}
			}
			else
			{
				// This path never calls OnActionFinish.
				Debug.LogError(User + " could not find an exit tile");
			}
		}

		/// <summary>
		/// Sorts exits by straight-line distance, then returns the first one with a path. The
		/// dictionary and list are cleared on each call.
		/// </summary>
		Tile FindExit()
		{
			float dist = 0f;
			exitTileDict.Clear();
			exitList.Clear();
			var exits = FindObjectsOfType<ExitTile>();
			foreach (var exit in exits)
			{
				dist = Vector3.Distance(transform.position, exit.transform.position);
				exitTileDict.Add(exit, dist);
				exitList.Add(exit);
			}

			exitList.Sort(ExitSorter);

			foreach(ExitTile exit in exitList)
			{
				List<PathNode> path = null;
				GridObject exitGO = exit.GetComponent<GridObject>();
				if(exitGO != null)
				{
					// First() gives null when no Tile is found, and the null check after it skips
					// that exit.
					Tile exitTile = User.GridObject.grid.GetGridObjectsWithComponent<Tile>(exitGO.position).First();
					if (exitTile != null)
					{
						var from = User.CurrentTile.Node;
						var to = exitTile.Node;
						//look for a path; if there's no path to the exit, continue to the next nearest one and so on
						path = User.Movement.GetPath(from, to, (x, y) =>
							EntityMovement.AllowMove(x, y, User, false, true, false, false, true, false, false, null));
						if (path != null)
						{
							return exitTile;
						}
					}
				}
			}
			return null;
		}

		int ExitSorter(ExitTile _x, ExitTile _y)
		{
			float xDist = exitTileDict[_x];
			float yDist = exitTileDict[_y];

			if (xDist < yDist)
			{
				return -1;
			}
			else if (yDist < xDist)
			{
				return 1;
			}

			return 0;
		}

		void EscapeLevel()
		{
			User.Exile();

			GlobalEventsManager.Instance.onEntityEscaped?.Invoke(User);
		}
	}
}
