using System.Collections.Generic;
using UnityEngine;
using HighlightingSystem;

/// <summary>
/// Script used to highlight any objects during a scene. Use events to toggle. This is useful for tutorials.
/// </summary>
public class CutsceneHighlight : MonoBehaviour 
{
	/// <summary>
	/// The object to be highlighted.
	/// </summary>
	[Tooltip("The object to be highlighted.")]
	[SerializeField] private List<GameObject> highlightObjects;

	[Tooltip("Audio that should play over a single highlight pulse.")]
	[SerializeField] private AudioLibrary pulseSFX;
	private AudioSource pulseSource;

	/// <summary>
	/// The colour of the object's highlight.
	/// </summary>
	[Tooltip("The colour of the object's highlight.")]
	[SerializeField] private Color highlightColour = Color.red;

	/// <summary>
	/// Should the highlight for this object pulse?
	/// </summary>
	[Tooltip("Should the highlight for this object pulse?")]
	[SerializeField] private bool pulseHighlight = true;

	/// <summary>
	/// How many times per second should the highlight pulse?
	/// </summary>
	[Tooltip("How many times per second should the highlight pulse?")]
	[SerializeField] private float pulseFrequency = 1f;

	/// <summary>
	/// Filled by HighlighterCheck and never cleared, so each call appends the same highlighters
	/// again.
	/// </summary>
	private List<Highlighter> highlighters = new List<Highlighter>();

	/// <summary>
	/// Triggers the highlight effect.
	/// </summary>
	public void StartHighlight()
	{	
		if (!HighlighterCheck())
		{
			return;
		}
			
		// The pulse starts from a fully transparent copy of the colour, so it fades in and out
		// instead of jumping.
		Color startColour = new Color(highlightColour.r, highlightColour.g, highlightColour.b, 0f);

		for (int i = 0; i < highlighters.Count; i++)
		{
			if (pulseHighlight)
			{
				highlighters[i].FlashingOn(startColour, highlightColour, pulseFrequency);
			}
			else
			{
				highlighters[i].ConstantOn(highlightColour, true);
			}
		}

		if (pulseHighlight && pulseSFX != null)
		{
			// The sound plays at the first object's position only; the list has already been
			// checked as non-empty.
			pulseSource = pulseSFX.PlayClip(highlightObjects[0].transform.position, null);
		}
	}

	/// <summary>
	/// Turns off the highlighter effect.
	/// </summary>
	public void StopHighlight()
	{
		if (!HighlighterCheck())
		{
			return;
		}

		if (pulseSFX != null && pulseSource != null)
		{
			pulseSource.Stop();
			// The source's whole GameObject is destroyed, so PlayClip is expected to return a
			// source on its own object.
			Destroy(pulseSource.gameObject);
		}

		for (int i = 0; i < highlighters.Count; i++)
		{
			highlighters[i].Off();
		}
	}

	/// <summary>
	/// Grab the existing Highlighter components if they exist.
	/// Add the components if they don't exist.
	/// </summary>
	/// <returns>If the object is highlightable.</returns>
	private bool HighlighterCheck()
	{			
		// An empty list logs an error and makes both Start and Stop do nothing.
		if (highlightObjects.Count == 0)
		{
			Debug.LogError("No highlight objects selected for " + gameObject.name, gameObject);
			return false;
		}
			
		Highlighter h = null;
		for (int i = 0; i < highlightObjects.Count; i++)
		{
			h = highlightObjects[i].GetComponent<Highlighter>();
			if (h == null)
			{
				// A Highlighter is added at runtime when the object has none, so objects need no
				// setup in the scene.
				highlighters.Add(highlightObjects[i].AddComponent<Highlighter>());
			}
			else
			{
				highlighters.Add(h);
			}
		}

		return true;
	}
}
