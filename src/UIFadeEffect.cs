/*
 * Fades an objective's UI after a delay when it completes or fails (if the objective allows it) or
 * on demand, then hides it and possibly its manager.
 */
using System.Collections;
using UnityEngine;

public class UIFadeEffect : MonoBehaviour
{
	public void FadeUIComplete(Objective _objective)
	{
		if (_objective.FadeWhenCompleted)
		{
			base.StartCoroutine(this.FadeOut(_objective, this.fadeDelay));
		}
	}

	public void FadeUIFail(Objective _objective)
	{
		if (_objective.FadeWhenFailed)
		{
			base.StartCoroutine(this.FadeOut(_objective, this.fadeDelay));
		}
	}

	public void FadeOut(Objective _objective)
	{
		base.StartCoroutine(this.FadeOut(_objective, this.fadeDelay));
	}

	public IEnumerator FadeOut(Objective _objective, float _delay)
	{
		float delay = _delay;
		if (!_objective.IsSubObjective)
		{
			// Top-level objectives wait two seconds longer: with the default fadeDelay of 1 that
			// is 3 seconds, then 1.1 more before hiding.
			delay += 2f;
		}
		yield return new WaitForSeconds(delay);
		_objective.ui.BroadcastMessage("FadeOut", SendMessageOptions.DontRequireReceiver);
		yield return new WaitForSeconds(this.disappearDelay);
		_objective.ui.gameObject.SetActive(false);
		if (_objective.manager.mainUI.connectedObjective == _objective)
		{
			_objective.manager.gameObject.SetActive(false);
		}
		yield break;
	}

	public float fadeDelay = 1f;

	public float disappearDelay = 1.1f;
}
