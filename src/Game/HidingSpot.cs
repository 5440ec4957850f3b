/*
 * Lets one entity at a time hide in a locker or vent spot, and keeps a world-space UI in sync with
 * whoever is inside. The Enter and Exit coroutines set or clear the occupier and move selection
 * between the entity and the spot. They also raise the spot's, the entity's and the global events,
 * then hold an entering or exiting flag for a fixed wait. Hover handling works out the acting
 * entity, checks fog of war and whether the spot is reachable, then previews a path and sets the
 * hide cursor. While the spot is selected, selection and commands go on to the occupier. The
 * inside and outside tiles are found lazily from two transforms and found again after load.
 */
namespace Game
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using Game.Actions;
	using Solnelix;
	using UnityEngine;
	using UnityEngine.Events;

	/// <summary>
	/// Hiding spot represents a place that an Entity can enter that
	/// gives cover, or a Vent which allows them to move between other Vents.
	/// Can either be a locker structure that is entered, or a vent that can
	/// be infiltrated.
	/// </summary>
	[GameSave]
	public class HidingSpot : GameBehaviour, Solnelix.IInteractable, Solnelix.ISelectable
	{
		/// <summary>
		/// A concrete, serializable subclass is needed for Unity to show and save a UnityEvent that
		/// takes an Entity.
		/// </summary>
		[Serializable]
		public class UnityEventEntity : UnityEvent<Entity> { }

		/// <summary>
		/// The outside point gives the tile used for pathing and fog checks, and Vent transfers
		/// move the entity onto the inside point's tile.
		/// </summary>
		public Transform internalPoint, externalPoint;

		/// <summary>
		/// Marked as flags, but the switches in SetCursorIcon and HideType match exact values, so a
		/// combined value matches neither the Locker case nor the Vent case.
		/// </summary>
		[SerializeField, Solnelix.EnumFlags]
		private HidingSpotType hidingSpotType;

		/// <summary>
		/// Applied as the UI's local position after it is placed relative to this spot in Start.
		/// </summary>
		[SerializeField]
		private Vector3 worldUIOffset = Vector3.zero;

		public UnityEventEntity onEnter, onExit;

		/// <summary>
		/// UI that displays while in the hiding spot
		/// </summary>
		private HidingSpotUI ui;
		
		/// <summary>
		/// Current occupier if any
		/// </summary>
		[GameSave]
		private Entity occupier = null;

		/// <summary>
		/// True only while an Enter coroutine is in its wait.
		/// </summary>
		private bool isEntering = false;
		/// <summary>
		/// True only while an Exit coroutine is in its wait.
		/// </summary>
		private bool isExiting = false;
		/// <summary>
		/// Only stored and exposed through AllowExit.
		/// </summary>
		private bool allowExit = true;

		/// <summary>
		/// Null until the first InternalTile or ExternalTile access, or until OnPostLoad.
		/// </summary>
		private Tile internalTile;
		private Tile externalTile;
        /// <summary>
        /// Null on lockers, and DisplayVentCursor then always returns false.
        /// </summary>
        private Vent vent;

        protected override void Awake()
        {
            base.Awake();
            vent = GetComponent<Vent>();
        }

        protected override void Start()
		{
			base.Start();

			// A disabled spot creates no UI, so ui stays null and the Occupier setter and
			// OnPostLoad skip all UI updates.
			if (!enabled) { return; }

			ui = Instantiate(DefaultPrefabs.Instance.hidingUI).GetComponent<HidingSpotUI>();
			ui.InitUI(this);

			ui.transform.Reset(transform);
			ui.transform.localPosition = worldUIOffset;
		}

		public override void OnPostLoad()
		{
			base.OnPostLoad();

			// Refreshes the UI for an occupier present after load, with the same no-UI check the
			// Occupier setter uses.
			if (ui != null && Occupier != null && Occupier.UI != null) { ui.UpdateUI(occupier); }

			// Recomputes the cached tiles after load, since positions may differ from the ones
			// cached before loading. First gives null if no Tile sits at the point.
			this.internalTile = Grid.Instance.GetGridObjectsWithComponent<Tile>(Grid.Instance.WorldToGridSpace(internalPoint.position)).First<Tile>();
			this.externalTile = Grid.Instance.GetGridObjectsWithComponent<Tile>(Grid.Instance.WorldToGridSpace(externalPoint.position)).First<Tile>();
		}

		/// <summary>
		/// Runs only when started as a coroutine. If the entity was selected, selection moves to
		/// the spot, which then passes OnSelect and OnCommand on to it.
		/// </summary>
		public IEnumerator Enter(Entity _entity)
		{
			isEntering = true;

			this.Occupier = _entity;
			Occupier.HidingSpot = this;

			if (FindInteractableObjects.Instance.Selectable == Occupier.gameObject)
			{
				FindInteractableObjects.Instance.Select(gameObject);
			}
			onEnter.Invoke(Occupier);
			_entity.Events.onEnterHidingSpot.Invoke(this);
			GlobalEventsManager.Instance.onHidingSpotEnter.Invoke(this);
			
			// WaitForSeconds uses scaled time, so IsEntering stays true for 1.5 game seconds.
			yield return new WaitForSeconds(1.5f);

			isEntering = false;
		}

		/// <summary>
		/// Clears Occupier at once but keeps the entity's HidingSpot for one more second. During
		/// that time the entity still points at this spot while the spot reports no occupant.
		/// </summary>
		public IEnumerator Exit(Entity _entity)
		{
			isExiting = true;
			
			_entity.AniConfig.UpdateVisiblity(false);
			onExit.Invoke(_entity);
			_entity.Events.onExitHidingSpot.Invoke(this);
			
			// Must run before Occupier is cleared, since it reads occupier to give selection back
			// to the entity.
			if (Occupier != null && FindInteractableObjects.Instance.Selectable == gameObject)
			{
				FindInteractableObjects.Instance.Select(occupier.gameObject);
			}

			Occupier = null;

			yield return new WaitForSeconds(1f);

			_entity.HidingSpot = null;

			isExiting = false;
		}

		/// <summary>
		/// The acting entity is either the selected entity or, when a hiding spot is selected, that
		/// spot's occupier. Only a controllable entity that allows move commands gets a preview.
		/// </summary>
		public void OnHoverEnter()
		{
			GameObject currentSelection = FindInteractableObjects.Instance.Selectable;
			if (currentSelection == null) { return; }

			Entity currentSelectionEntity = currentSelection.GetComponent<Entity>();

			if (!currentSelectionEntity)
			{
				HidingSpot currentSelectionHidingSpot = currentSelection.GetComponent<HidingSpot>();
				if (currentSelectionHidingSpot) { currentSelectionEntity = currentSelectionHidingSpot.occupier; }
			}

			if (currentSelectionEntity != null && currentSelectionEntity.Commands != null && currentSelectionEntity.Commands.AllowMoveCommands && currentSelectionEntity.Commands.IsControllable)
			{
				// Spots whose outside tile is Blackout or Purge in fog of war give no path preview
				// and no cursor change.
				if (ExternalTile.TileFOW.FOWState != TileVisibilityState.Blackout && ExternalTile.TileFOW.FOWState != TileVisibilityState.Purge && CanBeReachedByUnit(currentSelectionEntity))
				{
					// An occupied spot still sets the cursor but shows no path preview.
					if (!Occupier)
					{ PathPrediction.Instance.PredictPath(currentSelectionEntity, this.ExternalTile.Node); }
					SetCursorIcon(currentSelectionEntity);
				}
			}
			else
			{
				// When the fog or reachability check fails for a controllable entity, this branch
				// is not taken, so the cursor is left as it was.
				SetCursorIcon(null);
			}
		}

		public void OnHoverExit()
		{
			CursorManager.Instance.SetBackToDefaultCursor();
		}

		public void OnClick()
		{
		}

		/// <summary>
		/// Returns false when the enter action is missing, for a move from one vent to another, or
		/// when AP is short. For example, with 3 AP and a cost of 2, the path search runs with AP
		/// set to 1 and AP is then set back to 3.
		/// </summary>
		public bool CanBeReachedByUnit(Entity _ent)
		{
			EnterHidingSpot enterScript = DefaultActions.Instance.enterHidingSpot.GetComponent<EnterHidingSpot>();
			if (enterScript == null) { return false; }

			if (_ent.HidingSpot && _ent.HidingSpot.hidingSpotType == HidingSpotType.Vent && hidingSpotType == HidingSpotType.Vent) { return false; }	// Don't allow vent -> vent

			if (_ent.AP.Current.Value - enterScript.apCost < 0) { return false; }	// Can't afford to enter hiding spot

			int currentAp = _ent.AP.Current.Value;
			_ent.AP.Current.Value -= enterScript.apCost;

			PathNode outsideNode = Grid.Instance.GetGridObjectsWithComponent<PathNode>(Grid.Instance.WorldToGridSpace(this.externalPoint.position)).First<PathNode>();
			List<PathNode> path = _ent.Movement.GetPath(_ent.CurrentTile.Node,
				outsideNode,
				(PathNode x, PathNode y) => EntityMovement.AllowMove(x, y, _ent));

			// AP is set back whatever the path result was.
			_ent.AP.Current.Value = currentAp;
			
			// A null or empty path counts as unreachable.
			if (path != null && path.Count > 0)
			{ return true; }
			else { return false; }
		}

		void SetCursorIcon(Entity _ent)
		{
			if (_ent == null)
			{ CursorManager.Instance.SetToHideIcon(false); return; }

			EntityCommands commands = _ent.GetComponent<EntityCommands>();
			if (commands.AllowInHidingSpots)
			{
				switch(hidingSpotType)
				{
					// The locker icon shows only if the entity accepts lockers and the spot is
					// empty.
					case HidingSpotType.Locker:	CursorManager.Instance.SetToHideIcon(commands.ValidHidingSpots.HasFlag(HidingSpotType.Locker) && !Occupier); break;
					case HidingSpotType.Vent:	CursorManager.Instance.SetToHideIcon(DisplayVentCursor(_ent)); break;
				}
			}
			else
			{ CursorManager.Instance.SetToHideIcon(false); }
		}

		/// <summary>
		/// The occupier gets the clicked object through SendMessage, so it may have no handler for
		/// it.
		/// </summary>
		public void OnCommand(GameObject _go)
		{
			if (!enabled) { return; }
			if (Occupier != null)
			{
				Occupier.SendMessage("OnCommand", _go, SendMessageOptions.DontRequireReceiver);
			}
		}

		public void OnSelect()
		{
			if (!enabled) { return; }
			// A spot whose outside tile is in any fog state other than Visible passes nothing on.
			if (ExternalTile.TileFOW.FOWState != TileVisibilityState.Visible) { return; }
			if (Occupier != null)
			{
                Occupier.SendMessage("OnSelect", SendMessageOptions.DontRequireReceiver);
			}
		}

		public void OnDeselect()
		{
			if (!enabled) { return; }
			if (Occupier != null)
			{
				Occupier.SendMessage("OnDeselect", SendMessageOptions.DontRequireReceiver);
			}
		}

		private IEnumerator DelayedSelect()
		{
			FindInteractableObjects.Instance.Select(occupier.gameObject);
			yield return null;
		}

		/// <summary>
		/// 0 for Locker, 1 for Vent, and 0 for any other value, including a combined one.
		/// </summary>
		public float HideType
		{
			get
			{
				switch(this.SpotType)
				{
					case HidingSpotType.Locker: return 0;
					case HidingSpotType.Vent:	return 1;
					default:					return 0;
				}
			}
		}

		/// <summary>
		/// First gives null when no Tile is found, so the cache stays null and the lookup runs
		/// again on each access.
		/// </summary>
		public Tile InternalTile
		{
			get
			{
				if (internalTile == null)
				{ internalTile = Grid.Instance.GetGridObjectsWithComponent<Tile>(Grid.Instance.WorldToGridSpace(internalPoint.position)).First<Tile>(); }

				return internalTile;
			}
		}

		public Tile ExternalTile
		{
			get
			{
				if (externalTile == null)
				{ externalTile = Grid.Instance.GetGridObjectsWithComponent<Tile>(Grid.Instance.WorldToGridSpace(externalPoint.position)).First<Tile>(); }
				
				return externalTile;
			}
		}

		/// <summary>
		/// Setting null clears the UI. An occupier without a UI leaves the display as it was.
		/// </summary>
		public Entity Occupier
		{
			get { return occupier; }
			set
			{
				occupier = value;
				
				if (ui != null)
				{
					if (occupier == null)
					{
						ui.UpdateUI(null);
					}
					else if (occupier.UI != null)
					{
						ui.UpdateUI(occupier);
					}
				}
			}
		}

		public bool AllowExit
		{
			get { return allowExit; }
			set { allowExit = value; }
		}

		public bool IsExiting { get { return isExiting; } }
		public bool IsEntering { get { return isEntering; } }


		/// <summary>
		/// A lack of AP blocks the icon only when the entity is already in a hiding spot. For
		/// example, an entity with 1 AP inside a locker gets no vent icon, but the same entity
		/// outside gets it.
		/// </summary>
		bool DisplayVentCursor(Entity _ent)
		{
			if (Occupier) { return false; }
			if (!_ent.Commands || !_ent.Commands.ValidHidingSpots.HasFlag(HidingSpotType.Vent)) { return false; }
			if (!vent) { return false; }
			if (_ent.AP.Current.Value < Vent.CalculateVentAPCost() && _ent.HidingSpot) { return false; }
			
			return true;
		}

		public HidingSpotType SpotType { get { return hidingSpotType; } }
	}
}
