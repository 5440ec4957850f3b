/*
 * Fades the alpha of an Image toward 0 or 1 over a given duration, and other code reaches it
 * through the static Instance. FadeOut and FadeIn start coroutines that set the target alpha and
 * duration, raise IsFading, and wait on UpdateFade. Fading in also fires onPanelFadedIn when it
 * finishes. A fully opaque panel blocks raycasts, and a fully transparent one lets them through.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;
using Solnelix;

//
// Fade Panel.
//
public class FadePanel : MonoBehaviour {

	private static FadePanel instance;

	[SerializeField]
	float targetAlpha;

	private Image panel;

	private bool isFading;
	public bool IsFading{get{return isFading;}}

	[SerializeField]
	UnityEvent onPanelFadedIn;
	
	float duration = 1;

	void Awake()
	{
		if(instance == null)
		{
			instance = this;

			// Only the first instance gets its Image, so any later instance keeps panel null.
			panel = GetComponent<Image>();
		}
	}
	
	public static FadePanel Instance { get { return instance; } }

	public void FadeOut(float _duration)
	{
		StartCoroutine(FadeOutPanel(_duration));
	}

	public void FadeIn(float _duration)
	{
		StartCoroutine(FadeInPanel(_duration));
	}

	public IEnumerator FadeOutPanel(float _duration)
	{
		
		targetAlpha = 0;

		duration = _duration;

		isFading = true;

		enabled = true;
		yield return StartCoroutine(UpdateFade());

		isFading = false;
	}

	public IEnumerator FadeInPanel(float _duration)
	{
		
		targetAlpha = 1;

		duration = _duration;

		isFading = true;

		enabled = true;
		yield return StartCoroutine(UpdateFade());

		onPanelFadedIn.Invoke();

		isFading = false;
	}
	
	IEnumerator UpdateFade(){
		
		// When alpha already equals the target, nothing changes, including raycastTarget.
		if(panel.color.a != targetAlpha){
			//Initial colour.
			Color newColor = panel.color;

			// A duration of zero or less snaps alpha to the target at once and avoids dividing by
			// zero below.
			if(duration <= 0){
				newColor = panel.color;
				newColor.a = targetAlpha;
				panel.color = newColor;
			}

			else{
				// For example, a duration of 0.5 gives 2 per second, so t reaches 1 after about
				// half a second of real time, whatever the timeScale.
				float increasePerSec = 1/duration;
				float t = 0;

				Color startCol = panel.color;

				newColor = panel.color; 

				while(t < 1){

					t += (increasePerSec * Time.unscaledDeltaTime);

					newColor.a = Mathf.Lerp(startCol.a, targetAlpha, t);
					panel.color = newColor;
					yield return null;
				}

				//Set the final values after the loop ends to account for the differences in get/set.
				newColor.a = targetAlpha;
				panel.color = newColor;
			}

			if(panel.color.a <= 0) {
				panel.raycastTarget = false;
			}

			if(panel.color.a >= 1){
				panel.raycastTarget = true;
			}
		}

	}
	
	
}
