/*
 * Re-parents this object beside its watched parent at start, then once that parent reads as
 * destroyed fires onParentDestroyed once and destroys itself after destroyAfter seconds.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class OnParentDestroy : MonoBehaviour
{
	private void Start()
	{
		if (this.deParentAtStart && !LoadLevel.LoadingFromSlot)
		{
			this.DeParent();
		}
	}

	public void DeParent()
	{
		if (this.deParentAtStart)
		{
			// Becomes a sibling of the watched parent, so that parent's destruction no longer
			// takes this object with it.
			base.gameObject.transform.parent = this.parent.transform.parent;
		}
	}

	private void LateUpdate()
	{
		if (!InitialisationManager.Initialising && this.parent == null)
		{
			if (!this.once)
			{
				this.onParentDestroyed.Invoke();
				this.once = true;
			}
			this.timer += Time.deltaTime;
			if (this.timer > this.destroyAfter)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}

	public UnityEvent onParentDestroyed;

	public Transform parent;

	private float timer;

	public bool deParentAtStart;

	private bool once;

	public float destroyAfter = 3f;
}
