/*
 * Drives the turn overlays and the HUD objects listed in swarmerUIObjects. Expand and Contract are
 * coroutines that scale a rect's height between 0 and 1 while fading images in or out, and
 * DisplayRect chains them with a hold time. Callers may run several of them at once, and all of
 * them write the one showingScreen flag. Once OnPostLoad runs, action, ability, reaction and
 * cutscene events recompute HUD visibility, while DisplayButtons sets it directly. Both give way
 * to any enabled DisableUIPassiveEffect.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class HandleScreenOverlays : GameBehaviour
{
	static HandleScreenOverlays hso;

	public DisplayRectStruct swarmTurnRect;
	public DisplayRectStruct humanTurnRect;
	public DisplayRectStruct humanTurnBackgroundTop;
	public DisplayRectStruct humanTurnBackgroundBottom;

	[Tooltip("Objects passed into here will be hidden during the Humans' turn.")]
	public List<GameObject> swarmerUIObjects;

	[HideInInspector]
	public bool showingScreen = false;

	public FadeInOutImages fadeImages;

	public override void OnPostLoad()
	{
		base.OnPostLoad();

		GlobalEventsManager.Instance.onActionBegin.AddListener(UpdateUIObjects);
		GlobalEventsManager.Instance.onActionFinish.AddListener(UpdateUIObjects);

		GlobalEventsManager.Instance.onAbilityStart.AddListener(UpdateUIObjects);
		GlobalEventsManager.Instance.onAbilityEnd.AddListener(UpdateUIObjects);

		GlobalEventsManager.Instance.onReactionStart.AddListener(UpdateUIObjects);
		GlobalEventsManager.Instance.onAllReactionsEnded.AddListener(UpdateUIObjects);

		CutsceneManager.Instance.onCutsceneFinish.AddListener(UpdateUIObjects);
	}

	public void ResetOverlays()
	{
		//Sets the scale to be absolutely minimized, named after each object itll be changing the scale on.
		swarmTurnRect.rect.localScale = new Vector3 (1, 0, 1);
		humanTurnRect.rect.localScale = new Vector3 (1, 0, 1);
		humanTurnBackgroundTop.rect.localScale = new Vector3(1, 0, 1);
		humanTurnBackgroundBottom.rect.localScale = new Vector3(1, 0, 1);

		fadeImages.SetToAlpha();
	}

	/// <summary>
	/// Acts only during the Alien turn of a game in progress. The HUD then shows when nobody is
	/// acting and either no cutscene plays or the playing one displays the HUD. Outside that case
	/// the objects keep their state.
	/// </summary>
	void UpdateUIObjects()
	{
		if (TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Alien &&
			GameStateManager.Instance.CurrentGameState == GameState.InProgress)
		{
			bool active = (!TurnManager.IsSomeoneDoingSomething &&
							(!CutsceneManager.Instance.CutscenePlaying || CutsceneManager.Instance.Current.DisplayHUD));

			foreach (PassiveEffect effect in PassiveEffectManager.Instance.passiveEffects)
			{
				DisableUIPassiveEffect disable = effect as DisableUIPassiveEffect;
				if (disable != null && disable.Enabled)
				{
					active = false;
				}
			}


			for (int i = 0; i < swarmerUIObjects.Count; i++)
			{
				swarmerUIObjects[i].SetActive(active);
			}
		}
	}

	/// <summary>
	/// True shows the controls and false hides them. The change only applies in the InProgress
	/// state.
	/// </summary>
	public void DisplayButtons(bool _show)
	{
		if (GameStateManager.Instance.CurrentGameState == GameState.InProgress)
		{
			bool active = _show;

			foreach (PassiveEffect effect in PassiveEffectManager.Instance.passiveEffects)
			{
				DisableUIPassiveEffect disable = effect as DisableUIPassiveEffect;
				if(disable != null && disable.Enabled)
				{
					active = false;
				}
			}

			for (int i = 0; i < swarmerUIObjects.Count; i++)
			{
				swarmerUIObjects[i].SetActive(active);
			}
		}
	}
	
	public IEnumerator Expand(DisplayRectStruct _drs)
	{
		// Three frames pass, one here and two in the loop, before the scale or showingScreen
		// changes.
		yield return null;
	    for (int i = 0; i < 2; i++)
	    {
		    yield return null;
        }
		

		float t = 0f;
        showingScreen = true;
		fadeImages.FadeIn();
		while( t < 1.0f )
		{
			
			_drs.rect.localScale = Vector3.Lerp(new Vector3(1, 0, 1), new Vector3(1, 1, 1), t);
			// t climbs by displaySpeed per second, so a speed of 2 finishes in about half a
			// second. t only reaches 1 when displaySpeed is positive.
			t += Time.deltaTime * _drs.displaySpeed;
			yield return null;
		}
		_drs.rect.localScale = new Vector3 (1, 1, 1);
		
		yield break;
	}

	public IEnumerator Contract(DisplayRectStruct _drs)
	{
		float t = 0f;
		// Starting from the current scale lets a partly expanded rect shrink from its present
		// height instead of jumping to full height first.
		Vector3 initialScale = _drs.rect.localScale;
		fadeImages.FadeOut();

		while (t < 1.0f)
		{
			_drs.rect.localScale = Vector3.Lerp(initialScale, new Vector3(1, 0, 1), t);
			t += Time.deltaTime * _drs.displaySpeed;
			yield return null;
		}
		
		_drs.rect.localScale = new Vector3 (1, 0, 1);
		showingScreen = false;
		yield break;
	}

	public IEnumerator DisplayRect(DisplayRectStruct _drs)
	{
		float t = 0f;
		StartCoroutine(Expand(_drs));
		t = 0f;
		
		if (_drs.displayTime == 0)
		{
			yield break;
		}

		while (t < _drs.displayTime)
		{
			t += Time.deltaTime;
			yield return null;
		}

		t = 0f;
		StartCoroutine(Contract(_drs));
		
		yield break;
	}
	
	public static HandleScreenOverlays Instance
	{
		get
		{
			// Caches the first scene instance found. While none exists this returns null and
			// searches again on each access.
			if (hso == null)
			{
				hso = FindObjectOfType<HandleScreenOverlays>();
			}
			
			return hso;
		}
	}

	public bool IsEndTurnButtonActive
	{
		get
		{
			// Reports on the first listed object only; an empty list or a missing first entry
			// reads as inactive.
			return (swarmerUIObjects.Count > 0 && swarmerUIObjects[0] != null && swarmerUIObjects[0].gameObject.activeSelf);
		}
	}
}
