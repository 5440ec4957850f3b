/*
 * Runs glowing trails around a four-cornered box: on enable it spawns one trail per edge, a
 * quarter of repeatTime apart, each looping from one corner toward the next until its object is
 * destroyed. Every spawned trail is recorded in trails, and OnDisable destroys them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShimmerBoxEffect : MonoBehaviour
{
	private void OnEnable()
	{
		base.StartCoroutine(this.CreateTrail());
	}

	private void OnDisable()
	{
		while (this.trails.Count > 0)
		{
			for (int i = 0; i < this.trails.Count; i++)
			{
				TrailRenderer trailRenderer = this.trails[i];
				this.trails.Remove(trailRenderer);
				UnityEngine.Object.Destroy(trailRenderer.gameObject);
			}
		}
	}

	private IEnumerator RemoveOldTrails()
	{
		yield return null;
		yield break;
	}

	private IEnumerator CreateTrail()
	{
		base.StartCoroutine(this.GlowTrail(this.corner1.transform, this.corner2.transform));
		// With the default repeatTime of 1.2 the four trails start 0.3 seconds apart.
		yield return new WaitForSeconds(this.repeatTime / 4f);
		base.StartCoroutine(this.GlowTrail(this.corner2.transform, this.corner3.transform));
		yield return new WaitForSeconds(this.repeatTime / 4f);
		base.StartCoroutine(this.GlowTrail(this.corner3.transform, this.corner4.transform));
		yield return new WaitForSeconds(this.repeatTime / 4f);
		base.StartCoroutine(this.GlowTrail(this.corner4.transform, this.corner1.transform));
		yield return new WaitForSeconds(this.repeatTime / 4f);
		yield break;
	}

	private IEnumerator GlowTrail(Transform _startPos, Transform _endPos)
	{
		// Loaded from Resources by name, so the prefab has to live in a Resources folder and carry
		// both RectTransform and TrailRenderer components.
		GameObject trailGO = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UIBoxOutlineEffect"));
		trailGO.transform.SetParent(base.transform);
		trailGO.transform.localScale = Vector3.one;
		trailGO.transform.rotation = _startPos.transform.rotation;
		RectTransform rectTransform = trailGO.GetComponent<RectTransform>();
		TrailRenderer trailRenderer = trailGO.GetComponent<TrailRenderer>();
		rectTransform.position = _startPos.transform.position;
		trailGO.transform.forward = _endPos.transform.forward;
		// The final rotation is zero, overriding the rotation and forward set just above.
		rectTransform.eulerAngles = new Vector3(0f, 0f, 0f);
		this.trails.Add(trailRenderer);
		float t = 0f;
		while (rectTransform != null)
		{
			t += Time.deltaTime;
			if (trailGO != null)
			{
				rectTransform.position = Vector3.Lerp(_startPos.transform.position, _endPos.transform.position, t * this.speed);
			}
			if (t > this.repeatTime)
			{
				// t wraps back below repeatTime and the trail is cleared so the jump back to the
				// start corner draws no streak; with speed 0.5 and repeatTime 1.2, t*speed peaks
				// at 0.6, so each pass covers 60% of the edge.
				t %= this.repeatTime;
				trailRenderer.Clear();
			}
			yield return null;
		}
		yield break;
	}

	public Transform corner1;

	public Transform corner2;

	public Transform corner3;

	public Transform corner4;

	private float currentFlash;

	private bool finish;

	public float speed = 0.5f;

	public float repeatTime = 1.2f;

	public float flashCount = 5f;

	public List<TrailRenderer> trails = new List<TrailRenderer>();
}
