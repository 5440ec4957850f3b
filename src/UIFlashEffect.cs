/*
 * Spawns a flash prefab over a target rect, plays an optional sound and destroys the flash four
 * seconds later; live flashes are tracked so they can be cleared.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;

public class UIFlashEffect : MonoBehaviour
{
	private void OnEnable()
	{
		// A flash whose coroutine stopped while the object was inactive never reached its own
		// cleanup, so leftovers are destroyed when the component is enabled again.
		while (this.effects.Count > 0)
		{
			if (this.effects[0] != null)
			{
				UnityEngine.Object.Destroy(this.effects[0]);
			}
			this.effects.RemoveAt(0);
		}
	}

	public void DoUIFlashEffect(Objective _objective)
	{
		if (_objective.ui != null)
		{
			RectTransform rect = _objective.ui.GetComponent<RectTransform>();
			this.DoUIFlashEffect(rect);
		}
	}

	public void DoUIFlashEffect(RectTransform _rect)
	{
		base.StartCoroutine(this.UIFlash(_rect));
	}

	private IEnumerator UIFlash(RectTransform _rect)
	{
		GameObject effect = UnityEngine.Object.Instantiate<GameObject>(this.uiFlashEffectPrefab);
		RectTransform effectTrans = effect.GetComponent<RectTransform>();
		effectTrans.transform.Reset(_rect);
		if (this.flashSound != null)
		{
			this.flashSound.PlayClip(Vector3.zero, null);
		}
		this.effects.Add(effect);
		yield return new WaitForSeconds(4f);
		this.effects.Remove(effect);
		UnityEngine.Object.Destroy(effect);
		yield break;
	}

	[SerializeField]
	private GameObject uiFlashEffectPrefab;

	[SerializeField]
	private AudioLibrary flashSound;

	private List<GameObject> effects = new List<GameObject>();
}
