/*
 * Runs the turn cycle as a coroutine started on every game start. Each round is an Alien turn that
 * lasts until the end-turn input, then a Human turn, repeated while the game is InProgress.
 * StartTurn rebuilds the sorted list of acting entities, fires turn events and lets each entity
 * with an EntityAI act. EndTurn waits for reactions and fires end-of-turn events. Counters feed
 * the periodic PA messages, and several are saved.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using Solnelix.Saving;
using Game.Abilities;
using Game;
using Solnelix;

public class TurnManager : MonoBehaviour {
    #region Variables
	/// <summary>
	/// Set in Awake, so the last instance to wake wins.
	/// </summary>
	private static TurnManager turnManager;

	[GameSave]
	private int turnsPassed;
	/// <summary>
	/// Not saved, so after a load it counts from zero again. It rises twice per round, once for
	/// each side.
	/// </summary>
	private int turnCount;
	[GameSave]
	private int turnsWithoutPA;
	[GameSave]
	private int playerTurnsTaken;
	private List<Entity> levelEntities;
	/// <summary>
	/// Set by OnButtonPress and cleared at the end of each round.
	/// </summary>
	private bool buttonPressed;
	private TurnType currentTurn;
	private GameObject lastSelectedGO; // Game Object selected. Used to re-select same unit on turn cycle if one of the objects dies
	private Entity lastSelectedEnt; // Entity selected. Used to re-select same unit on turn dycle if one of the objects dies
	private Entity currentEntity;

	public string currentAbilityTurn = string.Empty;

    #endregion

    public enum TurnType
	{
		None,
		Human,
		Alien,
		Any
	}

	public TurnType CurrentTurn
	{
		get { return currentTurn; }
	}

	public static TurnManager Instance
	{
		get { return turnManager; }
	}

	/// <summary>
	/// True while reactions run, or while any active, non-exiled entity has an ability in use or
	/// pending actions.
	/// </summary>
	public static bool IsSomeoneDoingSomething
	{
		get
		{
			if (Reactions.Instance.IsReacting)
			{
				return true;
			}
			for (int i = 0; i < LifeformManager.Instance.allEntities.Count; i++)
			{
				if (IsEntityDoingSomething(LifeformManager.Instance.allEntities[i]))
				{
					return true;
				}
			}
			return false;
		}
	}

	// Check if it's valid to take an action
	public bool IsValidTurn(TurnType _turn)
	{
		// Any matches every turn except None. Example: Any during Human gives true, and Any during
		// None gives false.
		if (_turn == TurnType.Any && CurrentTurn != TurnType.None)
		{
			return true;
		}
		else if (_turn == CurrentTurn)
		{
			return true;
		}
		return false;
	}

	private static bool IsEntityDoingSomething(Entity _ent)
	{
		if (_ent == null)
		{
			return false;
		}
		if (_ent.IsExiled || !_ent.gameObject.activeInHierarchy)
		{
			return false;
		}
		if (_ent.Abilities != null && _ent.Abilities.HasAbilityInUse)
		{
			return true;
		}
		if (_ent.Actions != null && _ent.Actions.ActiveActions.Count > 0)
		{
			return true;
		}
		return false;
	}

	private void Reselect(GameObject _select)
	{
		FindInteractableObjects.Instance.Select(_select);
		if (_select != null)
		{
			CycleUnitsCam.Instance.PanCameraToPointTime(_select.transform.position, CycleUnitsCam.Instance.startTurnCycleTime);
		}
	}

	private void Awake()
	{
		// The loop starts Alien, before any turn has begun. Init is subscribed to every game
		// start, and each call starts a new TurnLoop.
		turnManager = this;
		currentTurn = TurnType.Alien;
		turnsPassed = 0;
		turnsWithoutPA = 0;

		// Init key functions for update frames called later
		InitialisationManager.Instance.onGameStartEvery += Init;
		GlobalEventsManager.Instance.onPAMessageSuccess += ResetPACounter;
		GlobalEventsManager.Instance.onSelect += OnSelectEntity;
	}

	private void Init()
	{
		StartCoroutine(TurnLoop());
	}

	private void OnSelectEntity(GameObject _selectedGO)
	{
		if (_selectedGO != null)
		{
			lastSelectedGO = _selectedGO;
			// A selection with no Entity updates only lastSelectedGO, so the earlier entity stays
			// preferred when reselecting.
			if (lastSelectedGO.GetComponent<Entity>())
			{
				lastSelectedEnt = lastSelectedGO.GetComponent<Entity>();
			}
		}
	}

	public int TurnCount => turnCount;
	public int TurnsPassed => turnsPassed;
	public int PlayerTurns => playerTurnsTaken;
	public Entity CurrentEntity => currentEntity;
	private Entity LastSelectedEntity => lastSelectedEnt;

	public void OnButtonPress()
	{
		buttonPressed = true;

		// Any enabled DisableUIPassiveEffect cancels the press.
		foreach (PassiveEffect passiveEffect in PassiveEffectManager.Instance.passiveEffects)
		{
			DisableUIPassiveEffect disableUIPassiveEffect = passiveEffect as DisableUIPassiveEffect;
			if (disableUIPassiveEffect != null && disableUIPassiveEffect.Enabled)
			{
				buttonPressed = false;
			}
		}
	}

	private void Update()
	{
		// The end-turn key counts only when no tutorial is showing, the end-turn button is active
		// and time isn't paused.
		if (PlayerBindings.Instance.PlayerActions.endTurn.WasPressed && !Tutorial.Instance.IsTutorialDisplaying && 
			HandleScreenOverlays.Instance != null && HandleScreenOverlays.Instance.IsEndTurnButtonActive &&
			!TimeManager.Instance.paused)
		{
			OnButtonPress();
		}
	}

	private IEnumerator TurnLoop()
	{
		while (GameStateManager.Instance.CurrentGameState == GameState.InProgress)
		{
			turnCount++;
			playerTurnsTaken++;

			// When loading from a slot, the Alien StartTurn is skipped and only levelEntities is
			// rebuilt for EndTurn.
			if (!LoadLevelManager.loadingFromSlot)
			{
				yield return StartCoroutine(StartTurn(TurnType.Alien)); // First turn should be an alien turn
			}
			else
			{
				levelEntities = new List<Entity>(LifeformManager.Instance.allEntities);
				levelEntities = levelEntities.FindAll(x => x != null && x.gameObject.activeInHierarchy && !x.IsExiled && x.Turn == TurnType.Alien);
				levelEntities.Sort(TurnSorter);
			}

			// Delaying the button press until your turn and no outstanding reactions
			while (!buttonPressed || SRDebug.Instance.IsDebugPanelVisible)
			{
				int frame = Time.frameCount;
				if (Reactions.Instance.ShouldHandleReactions)
				{
					yield return StartCoroutine(Reactions.Instance.HandleReactions());
				}
				// If handling reactions finished within this frame, yield anyway. Otherwise the
				// wait loop would spin without ever yielding and freeze the frame.
				if (frame == Time.frameCount)
				{
					yield return null;
				}
			}

			Solnelix.FindInteractableObjects.Instance.Deselect(FindInteractableObjects.Instance.Selectable);

			yield return StartCoroutine(EndTurn(TurnType.Alien));


			turnCount++;

			yield return StartCoroutine(StartTurn(TurnType.Human));

			if (Reactions.Instance.ShouldHandleReactions)
			{
				yield return StartCoroutine(Reactions.Instance.HandleReactions());
			}

			yield return StartCoroutine(EndTurn(TurnType.Human));
			turnsPassed++;
			PACheck();

			// Cleared only after both sides have ended, so a press during the Human turn is
			// discarded.
			buttonPressed = false; // Set button pressed to false for next turn

			yield return null;
		}
	}

	public IEnumerator EndTurn(TurnType _turnType)
	{
		// Waits for every active reaction to finish before end-of-turn events fire.
		while (Reactions.Instance.Active.Count > 0)
		{
			yield return null;
		}

		if (GlobalEventsManager.Instance.onEndTurn != null)
		{
			GlobalEventsManager.Instance.onEndTurn(_turnType);
		}

		if (levelEntities != null)
		{
			for (int i = 0; i < levelEntities.Count; i++)
			{
				// Only Alien turns call OnTurnEnd here. Human entities with an EntityAI receive it
				// in DoEntityTurns.
				if (levelEntities[i] != null && (_turnType == TurnType.Alien))
				{
					levelEntities[i].OnTurnEnd();
				}
			}
		}
		if(_turnType == TurnType.Human)
		{
			// The Human turn does not finish while the pause menu is open.
			while (PauseMenu.Instance.IsPauseMenuActive)
			{
				yield return null;
			}
		}
	}

	public IEnumerator StartTurn(TurnType _turnType)
	{
		// Set first, so onStartTurn listeners and IsValidTurn already see the new side.
		currentTurn = _turnType;

		levelEntities = new List<Entity>(LifeformManager.Instance.allEntities);
		// Keeps live, active, non-exiled entities of this side, in ascending TurnPriority order.
		levelEntities = levelEntities.FindAll(x => x != null && x.gameObject.activeInHierarchy && !x.IsExiled && _turnType == x.Turn);
		levelEntities.Sort(TurnSorter);

		EffectInstanceManager.Instance.OnTurnStart(currentTurn);

		if (GlobalEventsManager.Instance.onStartTurn != null)
		{
			GlobalEventsManager.Instance.onStartTurn(currentTurn);
		}

		// Waits for any focus camera move to finish before entities start, and again after
		// reselecting.
		while (FocusPointCam.Instance.Current != null)
		{
			yield return null;
		}

		if (levelEntities != null)
		{
			foreach (Entity entity in levelEntities)
			{
				if (entity != null)
				{
					entity.OnTurnStart();
				}
			}
		}

		PauseMenuButton.Instance.UpdateVisibility();

		if (currentTurn == TurnType.Alien && CutsceneManager.Instance.Current == null)
		{
			// Prefers the last selected entity: its object if alive, otherwise null. Only when no
			// entity was ever recorded does it fall back to the last selected object.
			Reselect(LastSelectedEntity ? LastSelectedEntity.IsAlive ? LastSelectedEntity.gameObject : null : lastSelectedGO);
		}

		while (FocusPointCam.Instance.Current != null)
		{
			yield return null;
		}

		if (Reactions.Instance.ShouldHandleReactions)
		{
			yield return Reactions.Instance.HandleReactions();
		}

		yield return StartCoroutine(DoEntityTurns(levelEntities));
	}

	private IEnumerator DoEntityTurns(List<Entity> _ents)
	{
		yield return null;
		// After one frame, waits out queued or playing cutscenes and focus moves, handling
		// reactions meanwhile.
		while (CutsceneManager.GetCutsceneQueue.Count > 0 || CutsceneManager.Instance.CutscenePlaying || FocusPointCam.Instance.Current != null)
		{
			if (Reactions.Instance.ShouldHandleReactions)
			{
				yield return StartCoroutine(Reactions.Instance.HandleReactions());
			}
			else
			{
				yield return null;
			}
		}

		foreach (Entity ent in levelEntities)
		{
			currentEntity = ent;
			currentAbilityTurn = string.Empty;
			// activeSelf is checked, so entities deactivated mid-turn are skipped. Only those with
			// an EntityAI child act.
			if (ent && ent.gameObject.activeSelf)
			{
				EntityAI entAI = ent.GetComponentInChildren<EntityAI>();

				if (entAI != null)
				{
					currentAbilityTurn = entAI.name;
					yield return StartCoroutine(entAI.DoTurn(ent));
					ent.OnTurnEnd();
				}
			}

			if (Reactions.Instance.ShouldHandleReactions)
			{
				yield return StartCoroutine(Reactions.Instance.HandleReactions());
			}

			// Stops acting as soon as the game leaves the InProgress state, e.g. on mission end
			// mid-turn.
			if (GameStateManager.Instance.CurrentGameState != GameState.InProgress)
			{
				break;
			}

			
		}
		
		// Also reached after an early break, so no stale entity remains current.
		currentAbilityTurn = string.Empty;
		currentEntity = null;

		yield break;
	}

	/// <summary>
	/// Sorts in ascending priority. List.Sort is unstable, so entities with equal priority can act
	/// in any order.
	/// </summary>
	public int TurnSorter(Entity _x, Entity _y)
	{
		if (_x.TurnPriority > _y.TurnPriority)
		{
			return 1;
		}
		else if (_x.TurnPriority < _y.TurnPriority)
		{
			return -1;
		}
		return 0;
	}

	private void PACheck()
	{
		if (turnsPassed == 1 && GlobalEventsManager.Instance.onPAEventTrigger != null)
		{
			// Fires once, after the first full round.
			GlobalEventsManager.Instance.onPAEventTrigger(DialogueSystem.TriggerEvents.OpeningMessage2, 100);
		}

		//Second tutorial message, telling players how to get a new skill
		if (turnsWithoutPA >= 8 && GlobalEventsManager.Instance.onPAEventTrigger != null)
		{
			// The check runs before this round's increment, then repeats every round until
			// ResetPACounter runs.
			GlobalEventsManager.Instance.onPAEventTrigger(DialogueSystem.TriggerEvents.MiscMessage, 50);
		}

		// A flag still set at round end means no PA succeeded this round. Otherwise it is re-armed
		// for the next round.
		if (DialogueSystem.Instance.NoPAThisRound)
		{
			turnsWithoutPA += 1;
		}
		else
		{
			DialogueSystem.Instance.NoPAThisRound = true;
		}
	}

	private void ResetPACounter()
	{
		// Called on PA success. Clearing the flag stops this round counting as one without a PA.
		turnsWithoutPA = 0;
		DialogueSystem.Instance.NoPAThisRound = false;

	}
}
