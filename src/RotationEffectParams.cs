/*
 * Serializable step pairing a target Euler rotation with its duration in seconds.
 */
using System;
using AdvancedInspector;
using UnityEngine;

[Serializable]
[AdvancedInspector(false, false)]
public class RotationEffectParams
{
	public Vector3 rotationTarget = Vector3.zero;

	public float rotateTime = 1f;
}
