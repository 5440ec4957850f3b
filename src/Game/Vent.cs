/*
 * Links hiding spots of vent type into systems so an occupant can move between them for a fixed AP
 * cost. VentConnection points to another HidingSpot and holds path display data. After load, Vent
 * links to every Vent the grid reports with the same systemIndex, unless saved connections exist.
 * When a connected spot is clicked, the occupant moves to that spot's inside tile and vision and
 * fog are recalculated. Entering, exiting, selecting and the start of each turn refresh the fog
 * and vent UI. Each vent registers in a static list.
 */
namespace Game
{
	using System.Collections;
	using System.Collections.Generic;
	using Game.Actions;
	using Solnelix;
	using UnityEngine;
	using UnityEngine.Events;

	/// <summary>
	/// Only otherHidingSpot is marked GameSave, and Vent sets no other field.
	/// </summary>
	[System.Serializable, GameSave]
	public class VentConnection
	{
		[GameSave]
		public HidingSpot otherHidingSpot;
		public float pathFlowTime;
		public List<GameObject> pathUIElements = new List<GameObject>();
		public List<PathNode>   pathNodes  = new List<PathNode>();
		public List<MeshRenderer> pathRenderers = new List<MeshRenderer>();
		public Vector3 separation = Vector3.zero;

		public Vent OtherVent
		{
			get
			{
				// Null when there is no linked spot or it has no Vent.
				return otherHidingSpot == null ? null : otherHidingSpot.GetComponent<Vent>();
			}
		}
	}

	public class Vent : GameBehaviour, ISelectable, IInteractable
	{
		[SerializeField]
		private VentSystemIndex systemIndex = VentSystemIndex.One;

		[GameSave]
		private List<VentConnection> connections;

		private HidingSpot hidingSpot;
		public List<PathNode> allConnectionNodes = new List<PathNode>();

		private VentUI ventUI;
		
		public List<VentConnection> Connections
		{
			get { return connections; }
		}

		public VentUI VentUI
		{
			get { return ventUI; }
		}

		private bool isSelected;

		public bool IsSelected
		{
			get { return isSelected; }
		}

		/// <summary>
		/// Each Awake clears the shared list and each Start adds its own vent. Unity runs the
		/// Awakes of objects in a loading scene before their Starts, so the list then holds every
		/// started vent.
		/// </summary>
		protected override void Awake()
		{
			ventUI = GetComponent<VentUI>();
			allVents.Clear();
			base.Awake();

			if (!enabled) { return; }

			hidingSpot = GetComponent<HidingSpot>();

			GlobalEventsManager.Instance.onStartTurn += OnStartTurn;
		}

		void Start()
		{
			allVents.Add(this);
		}

		public override void OnPostLoad()
		{
			base.OnPostLoad();

			if (!enabled) { return; }

			// Connections are built only when none were loaded, so saved links are kept.
			if (connections == null || connections.Count == 0)
			{
				connections = new List<VentConnection>();
				List<Vent> vents = Grid.Instance.GetAllGridObjectsWithComponent<Vent>();
				foreach(Vent vent in vents)
				{
					if (vent.systemIndex == this.systemIndex)
					{
						VentConnection c = new VentConnection();
						c.otherHidingSpot = vent.hidingSpot;
						this.connections.Add(c);
					}
				}
			}

			hidingSpot.onEnter.AddListener((x)=>FogOfWarManager.Instance.DelayedRecalculate());
			hidingSpot.onExit.AddListener((x) => FogOfWarManager.Instance.DelayedRecalculate());
			hidingSpot.onEnter.AddListener((x) =>
			{
				VentUI.DisplayUI();
			});
			hidingSpot.onExit.AddListener((x) =>
			{
				VentUI.DisplayUI();
			});
			ventUI.InitUI();
		}

		public void OnSelect()
		{
			// Selecting does nothing during the Human turn when a TurnManager exists.
			if (TurnManager.Instance != null && TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Human) { return; }
			if (hidingSpot.ExternalTile.TileFOW.FOWState != TileVisibilityState.Visible) { return; }
			if (!enabled) { return; }
			isSelected = true;
			VentUI.DisplayUI();
		}

		public void OnDeselect()
		{
			if (!enabled) { return; }
			isSelected = false;
			VentUI.HideUI();
		}

		public void OnCommand(GameObject _go)
		{
			if (!enabled) { return; }
			// A transfer needs an occupier with no action in use, a clicked HidingSpot, and a
			// connection to it.
			if (hidingSpot.Occupier != null && !hidingSpot.Occupier.Actions.ActionInUse)
			{
				HidingSpot otherHidingSpot = _go.GetComponent<HidingSpot>();

				if (otherHidingSpot != null)
				{
					VentConnection connection = connections.Find((x) => x.otherHidingSpot == otherHidingSpot);

					if (connection != null)
					{
						if (EnterTransferSystem(connection))
						{
							// Selection follows the entity to the destination spot.
							FindInteractableObjects.Instance.Select(connection.otherHidingSpot.gameObject);
						}
					}
				}
			}
		}

		public void OnClick()
		{
			
		}

		public void OnHoverEnter()
		{
			VentUI.HoverEnterUI();
		}

		public void OnHoverExit()
		{
			VentUI.HoverExitUI();
		}

		/// <summary>
		/// For example, 5 AP becomes 3. The occupant moves without calling Enter or Exit, so no
		/// enter or exit events fire. The condition reads e's AP, so the spot needs an occupier.
		/// </summary>
		public bool EnterTransferSystem(VentConnection _connection)
		{
			Entity e = hidingSpot.Occupier;

			if (_connection != null && _connection.otherHidingSpot != null && _connection.otherHidingSpot.Occupier == null && e.AP.Current.Value >= CalculateVentAPCost())
			{
				HidingSpot other = _connection.otherHidingSpot;
				e.AP.Current.Value -= CalculateVentAPCost();
				other.Occupier = e;
				e.HidingSpot = other;
				hidingSpot.Occupier = null;
				// Moves only the grid position, to the destination's inside tile.
				e.GridObject.position = other.InternalTile.gridObject.position; // Set position to position of the Vent;
				e.UpdateGridObjects();
				e.Vision.ForceUpdateVision();
				FogOfWarManager.Instance.Recalculate(false);

				return true;
			}

			return false;
		}

		/// <summary>
		/// An occupied vent refreshes its occupant's vision and, one frame later, its move area.
		/// </summary>
		void OnStartTurn(TurnManager.TurnType _turnType)
		{
			if (!enabled) { return; }
			if (hidingSpot.Occupier != null)
			{
				hidingSpot.Occupier.Vision.ForceUpdateVision();
				StartCoroutine(UpdateMoveArea());
			}

			FogOfWarManager.Instance.DelayedRecalculate();
		}

		IEnumerator UpdateMoveArea()
		{
			yield return null;
			if (hidingSpot.Occupier != null && hidingSpot.Occupier.Commands != null)
			{
				hidingSpot.Occupier.Commands.UpdateMoveArea();
			}
		}

		public static int CalculateVentAPCost()
		{
			return 2;
		}

        /// <summary>
        /// Makes the same occupancy and AP checks as EnterTransferSystem, also rejects this vent
        /// itself, and does not check that the target is connected.
        /// </summary>
        public bool IsValidTransferTarget(Vent _targetVent)
        {
            if (!hidingSpot.Occupier) { return false; }
            if (_targetVent == this) { return false; }
            if (_targetVent.hidingSpot.Occupier) { return false; }
            if (hidingSpot.Occupier.AP.Current.Value < CalculateVentAPCost()) { return false; }
            return true;
        }

        public HidingSpot HidingSpot
		{
			get { return hidingSpot; }
		}

		static List<Vent> allVents = new List<Vent>();
		public static List<Vent> AllVents
		{
			get { return allVents; }
		}
	}
}
