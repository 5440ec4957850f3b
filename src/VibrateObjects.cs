/*
 * Jitters an object around its starting local position every vibrateStep seconds while shaking,
 * scaling a random unit-sphere offset per axis, and restores that position when stopped.
 */
using System;
using Solnelix;
using UnityEngine;

public class VibrateObjects : GameBehaviour
{
	protected override void Start()
	{
		base.Start();
		this.timer.Start(false);
		this.startPos = base.transform.localPosition;
	}

	public void StartVibrate()
	{
		this.isShaking = true;
	}

	private void Update()
	{
		// The deltaTime check keeps the object still while time is paused; the default step of
		// 0.032 gives about 31 moves per second.
		if (this.isShaking && this.timer.TimeElapsed > this.vibrateStep && Time.deltaTime > 0f)
		{
			this.timer.Start(false);
			Vector3 a = UnityEngine.Random.insideUnitSphere;
			a.x *= this.x;
			a.y *= this.y;
			a.z *= this.z;
			base.transform.localPosition = this.startPos + a;
		}
	}

	public void StopVibrate()
	{
		this.isShaking = false;
		base.transform.localPosition = this.startPos;
	}

	public override void OnPostLoad()
	{
		base.OnPostLoad();
		if (this.isShaking)
		{
			this.StartVibrate();
		}
	}

	public float x = 1f;

	public float y = 1f;

	public float z = 1f;

	[GameSave]
	private bool isShaking;

	public float vibrateStep = 0.032f;

	private Vector3 startPos;

	private global::Solnelix.Timer timer = new global::Solnelix.Timer();
}
