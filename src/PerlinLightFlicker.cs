/*
 * Drives a light's intensity between two limits from Perlin noise, each instance sampling its own
 * random row so lights flicker out of step.
 */
using System;
using UnityEngine;

public class PerlinLightFlicker : MonoBehaviour
{
	private void Start()
	{
		this.random = UnityEngine.Random.Range(0f, 65535f);
	}

	private void Update()
	{
		float noise = Mathf.PerlinNoise(this.random, Time.time * this.speed);
		this.light.intensity = Mathf.Lerp(this.minIntensity, this.maxIntensity, noise);
	}

	public Light light;

	private float random;

	public float minIntensity = 0.25f;

	public float maxIntensity = 0.5f;

	public float speed = 1f;
}
