/*
 * Fires the owning ability when an entity enters the area that triggerArea describes around the
 * user, either by moving onto a tile there or by opening a door while standing in it. Init
 * subscribes to the global move, arrival and door events chosen by eventTiming, plus the
 * start-of-turn event, and OnDestroy removes them using the same flags. On each event the area
 * tiles are recomputed. ExtraTrigger then checks that the entity is one of the area's targets and
 * that DialoguePassed allows it; passing records the entity and marks the turn as triggered.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using Solnelix;

namespace Game.Abilities.Triggers
{
	public class OnOtherEntersUserAreaTrigger : AbilityTrigger {

		[EnumFlagsAttribute]
		[SerializeField]
		EventTiming eventTiming = EventTiming.EndMoving;

		[HideProperty("origin")]
		[SerializeField]
		AoEConfig triggerArea;

		/// <summary>
		/// When true, each step from one area tile to another also fires, not only stepping in from
		/// outside.
		/// </summary>
		[SerializeField]
		bool everyTile = false;

		[GameSave]
		List<Entity> triggeredEntities;

		[GameSave]
		bool triggeredThisTurn = false;

		[SerializeField]
		[EnumFlagsAttribute]
		DialogueRestrictions dialogueRestrictions = DialogueRestrictions.NoRestriction | DialogueRestrictions.OncePerTurn | DialogueRestrictions.OncePerUnit;



		/// <summary>
		/// Tiles of triggerArea around the user's transform, rebuilt on vision updates and before
		/// each event check.
		/// </summary>
		List<Tile> areaTiles = new List<Tile>();

		[Flags]
		public enum EventTiming
		{
			BeginMoving		= 1 << 0,
			EndMoving		= 1 << 1,
			OnDoorOpen      = 1 << 2
		}

		[Flags]
		public enum DialogueRestrictions
		{
			// Dialogue is played any number of times.
			NoRestriction = 1 << 0,

			// Dialogue is only played on the first unit. Reset at the start of the turn.
			OncePerTurn = 1 << 1,

			// Dialogue is only played on the first unit. Does not reset.
			OncePerUnit = 1 << 2
		}

		protected override void Init(){
			base.Init();
			triggeredEntities = new List<Entity>();
			UpdateTiles();
			User.Events.onUpdateVision.AddListener(UpdateTiles);
			if ((eventTiming & EventTiming.BeginMoving) == EventTiming.BeginMoving)
				GlobalEventsManager.Instance.onEntityBeginMoveTile += TriggerEntered;

			if ((eventTiming & EventTiming.EndMoving) == EventTiming.EndMoving)
                GlobalEventsManager.Instance.onEntityReachedTile += TriggerEntered;

			if ((eventTiming & EventTiming.OnDoorOpen) == EventTiming.OnDoorOpen)
                GlobalEventsManager.Instance.onDoorOpened.AddListener(DoorOpenTrigger);

             GlobalEventsManager.Instance.onStartTurn += ResetDialogueRestrictions;
        }

        void UpdateTiles()
        {
            areaTiles = triggerArea.AreaTiles(User, User.transform);
        }

        void OnDestroy() {
			// The flags are read again here, so each removal matches its Init subscription only
			// while eventTiming is unchanged.
			if ((eventTiming & EventTiming.BeginMoving) == EventTiming.BeginMoving)
				GlobalEventsManager.Instance.onEntityBeginMoveTile -= TriggerEntered;

			if ((eventTiming & EventTiming.EndMoving) == EventTiming.EndMoving)
                GlobalEventsManager.Instance.onEntityReachedTile -= TriggerEntered;

			if ((eventTiming & EventTiming.OnDoorOpen) == EventTiming.OnDoorOpen)
                GlobalEventsManager.Instance.onDoorOpened.RemoveListener(DoorOpenTrigger);

            GlobalEventsManager.Instance.onStartTurn -= ResetDialogueRestrictions;
		}

        void DoorOpenTrigger(Door _door, Entity _opener)
        {
            if (_door == null)
                return;

            if (_opener == null)
                return;

            UpdateTiles();

            // Fires only when AreGridObjectsEachSide accepts the opener's and the user's grid
            // objects and the opener stands on an area tile; the opener's tile becomes the trigger
            // target.
            if (_door.AreGridObjectsEachSide(_opener.GridObject, User.GridObject) && areaTiles.Contains(_opener.CurrentTile) )
                    ExtraTrigger(_opener, _opener.CurrentTile);
               
        }

		void TriggerEntered(Entity _mover, Tile _lastTile, Tile _newTile){
            if (_mover == null)
                return;

            if (_lastTile == null)
                return;

            if (_newTile == null)
                return;

            UpdateTiles();

            if (areaTiles.Contains(_newTile))
            {
                // Example: moving from an outside tile onto an area tile fires; moving between two
                // area tiles fires only when everyTile is on.
                if (!areaTiles.Contains(_lastTile) || everyTile)
                    ExtraTrigger(_mover, _newTile);
            }
		}

		void ExtraTrigger(Entity _ent, Tile _tile){
			List<GameObject> targetedObjects = triggerArea.Targets(User,User.transform);
			List<Target> targets = new List<Target>();
			// Because of the short-circuit, DialoguePassed runs only for entities that are
			// targeted, so only those are recorded.
			if (targetedObjects.Contains(_ent.gameObject) && DialoguePassed(_ent)){
                triggeredThisTurn = true;

                targets.Add(new Target(_ent.gameObject, TargetType.Attacker));
				targets.Add(new Target(_tile.gameObject, TargetType.TriggerTarget));
				
                OnTrigger(targets);

            }

		}

		public override string PlainEnglish{
			get{
				string output = string.Empty;
				
                output += "This ability will activate if " + TargetConfig.FormatTargetTypes(triggerArea.TargetConfig.targettypes, "or", false) + " enters " + triggerArea.AreaString + ".";

				if(everyTile)
					output += " This will also trigger when " + TargetConfig.FormatTargetTypes(triggerArea.TargetConfig.targettypes, "or", false) + " moves between tiles in the area.";

                return output;
			}
		}

		public override TargetType[] ReturnedTargets{
			get{
				return new TargetType[]{ TargetType.TriggerTarget, TargetType.Attacker };
			}
		}

		/// <summary>
		/// Returns true when no flags are set or when NoRestriction is set alone. With OncePerUnit,
		/// an entity already recorded fails, while a new one is recorded and passes. Otherwise,
		/// OncePerTurn fails once anything has fired this turn.
		/// </summary>
		bool DialoguePassed(Entity _mover)
		{
			// Assume that dialogue hasn't been played already.
			bool alreadyTriggered = false;
            
			// If no restrictions, then just let the dlog play.
			if (dialogueRestrictions.HasAnyFlag())
			{
				// If unit specific...
				if (dialogueRestrictions.HasFlag(DialogueRestrictions.OncePerUnit))
				{
					if (triggeredEntities.Contains(_mover))
						alreadyTriggered = true;
					else
						triggeredEntities.Add(_mover);

					// If once per unit AND turn...
					if (dialogueRestrictions.HasFlag(DialogueRestrictions.OncePerTurn))
					{
						if (alreadyTriggered && triggeredThisTurn == true)
							return false;
					}
				}
				// Otherwise, if we only play once per turn...
				else if (dialogueRestrictions.HasFlag(DialogueRestrictions.OncePerTurn))
				{
					if (triggeredThisTurn == true)
						return false;
				}
			}

			return !alreadyTriggered;

		}

		/// <summary>
		/// Without OncePerTurn nothing is reset, so under OncePerUnit alone each entity passes once
		/// for as long as the record lasts.
		/// </summary>
		void ResetDialogueRestrictions(TurnManager.TurnType _turnType) {
			if (dialogueRestrictions.HasFlag(DialogueRestrictions.OncePerTurn))
			{
				triggeredEntities = new List<Entity>();
				triggeredThisTurn = false;
			}
		}
	}
}
