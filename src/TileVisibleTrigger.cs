/*
 * Fires the trigger once the tiles under a set of grid objects show as visible in the fog of war,
 * either all of them (And) or any one of them (Or). On every tile visibility change it looks up
 * the Tile at each grid object's position. It caches that tile in the tiles list, which runs in
 * step with gridObjects, and looks it up again when the grid object has moved off its cached tile.
 * Shroud counts as visible only when includeShroud is set.
 */
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;
using Solnelix;

[AddComponentMenu("Triggers/Tile Visible Trigger")]
[AdvancedInspector.AdvancedInspector]
public class TileVisibleTrigger : Trigger 
{
	/// <summary>
	/// Chooses whether every listed tile must be visible (And) or just one (Or).
	/// </summary>
	public enum LogicType
	{
		And,
		Or,
	}

	//-------------------------------------------------------------------------
	// INSPECTOR VARIABLES

	[Inspect][SerializeField] private List<GridObject> gridObjects;
	[Inspect][SerializeField] private LogicType logicType;
	[Inspect][SerializeField] private bool includeShroud;

	// Testing variables
	[Inspect("IsPlaying")][ReadOnly][SerializeField] private List<Tile> tiles = new List<Tile>();

	protected override void Start()
	{
		base.Start();
		GlobalEventsManager.Instance.onTileVisibilityChange += OnTileChange;
	}

	/// <summary>
	/// Runs on every global visibility change and re-tests all tiles from scratch. The triggered
	/// flag stops it after the first fire, even when repeatingTrigger is set.
	/// </summary>
	private void OnTileChange()
	{
		if(!triggered)
        {
			// And starts true and a hidden tile clears it; Or starts false and a visible tile sets
			// it. With an empty gridObjects list, And fires straight away and Or never fires.
			bool isTriggered = true;
			if(logicType == LogicType.Or)
            {
				isTriggered = false;
            }

			for(int i = 0; i < gridObjects.Count; i++)
            {
				// Check tile exists, otherwise get it
				if(tiles.Count <= i || tiles[i] == null 
				    || gridObjects[i].position != tiles[i].gridObject.position)
                {
					// Adds a null slot so tiles[i] can be assigned, keeping index i of tiles
					// matched to index i of gridObjects.
					if(tiles.Count <= i)
					{
						tiles.Add(null);
					}
					tiles[i] = Grid.Instance.GetGridObjectsWithComponent<Tile>(gridObjects[i].position).First();
                }

				// A position with no Tile is skipped, so it neither passes nor fails the check.
				if(tiles[i] != null)
                {
					// Example: with And and tiles [Visible, Shroud], the Shroud tile fails unless
					// includeShroud is set. That sets isTriggered false and the loop stops.
					if(tiles[i].TileFOW.FOWState == TileVisibilityState.Visible 
						||(includeShroud && tiles[i].TileFOW.FOWState == TileVisibilityState.Shroud))
                    {
						if(logicType == LogicType.Or)
                        {
							isTriggered = true;
							break;
                        }
                    }
                    else
                    {
						if(logicType == LogicType.And)
						{
							isTriggered = false;
							break;
						}
					}
                }
            }

            if (isTriggered)
            {
				// onUpdate fires both before and after SetOffTrigger.
				if(onUpdate != null) onUpdate.Invoke();
				SetOffTrigger();
				if(onUpdate != null) onUpdate.Invoke();
			}
		}
	}
}
