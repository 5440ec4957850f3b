/*
 * Loops an object's local rotation through a list of Euler targets, one at a time and in order,
 * wrapping to the first after the last. Progress (index, current angles, blend factor) is saved,
 * and OnPostLoad restarts the coroutine from those saved values.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RotationEffects : MonoBehaviour
{
	private void Start()
	{
		this.currentRot = base.transform.localEulerAngles;
		this.lerpT = 0f;
		base.StartCoroutine(this.Rotate());
	}

	private void OnPostLoad()
	{
		base.StartCoroutine(this.Rotate());
	}

	private IEnumerator Rotate()
	{
		for (;;)
		{
			if (this.doRotations && this.rotationVectors.Count > 0)
			{
				RotationEffectParams currentParam = this.rotationVectors[this.index];
				Vector3 startingRot = this.currentRot;
				// Vector3.Slerp clamps lerpT at 1, so after rotateTime seconds currentRot equals
				// the target and the loop ends; while doRotations is false the loop waits in place
				// without advancing.
				while (this.currentRot != currentParam.rotationTarget)
				{
					if (this.doRotations)
					{
						this.lerpT += Time.deltaTime / currentParam.rotateTime;
						this.currentRot = Vector3.Slerp(startingRot, currentParam.rotationTarget, this.lerpT);
						base.transform.localRotation = Quaternion.Euler(this.currentRot);
					}
					yield return null;
				}
				this.lerpT = 0f;
				this.index++;
				if (this.index >= this.rotationVectors.Count)
				{
					this.index = 0;
				}
			}
			yield return null;
		}
	}

	public void DoRotation(bool _val)
	{
		this.doRotations = _val;
	}

	[GameSave]
	private int index;

	public List<RotationEffectParams> rotationVectors;

	[GameSave]
	private Vector3 currentRot;

	[GameSave]
	private float lerpT;

	[GameSave]
	[SerializeField]
	public bool doRotations;
}
