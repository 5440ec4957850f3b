/*
 * Counts timer down each frame. Once it is below zero and fadeOut is set, it starts coroutines
 * that fade the alpha of every listed text and image to zero over duration seconds, each keeping
 * its RGB.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class FadeOverTime : MonoBehaviour {

    public bool fadeIn;
    public bool fadeOut;
    public float timer;
    public float duration;
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        timer -= Time.deltaTime;
        if (timer < 0)
        {
            for (int i = 0; i < texts.Count; i++)
            {
                // If fadeOut starts false, the first frame past zero starts nothing. The flag is
                // set at the end of that frame, so fades begin on the following frame.
                if (fadeOut)
                {
                    var targetColour = texts[i].color;
                    targetColour.a = 0;
                    // The start colour is read now, so a coroutine starts from whatever colour the
                    // element already has.
                    StartCoroutine(LerpColor(texts[i].color, targetColour, null, texts[i]));
                }
            }
            for (int i = 0; i < images.Count; i++)
            {
                if (fadeOut)
                {
                    var targetColour = images[i].color;
                    targetColour.a = 0;
                    StartCoroutine(LerpColor(images[i].color, targetColour, images[i], null));
                }
            }
            fadeOut = true;
        }
    }

    public List<TextMeshProUGUI> texts = new List<TextMeshProUGUI>();
    public List<Image> images = new List<Image>();

    /// <summary>
    /// Exactly one of _image and _tmp is expected; the other is passed as null and skipped.
    /// </summary>
    private IEnumerator LerpColor(Color _startColor, Color _endColor, Image _image, TextMeshProUGUI _tmp)
    {
        float progress = 0;
        while (progress < duration)
        {
            var tempColor = Color.Lerp(_startColor, _endColor, progress / duration);
            if(_image != null)
            {
                _image.color = tempColor;
            }
            if (_tmp != null)
            {
                _tmp.color = tempColor;
            }
            progress += Time.deltaTime;
            yield return null;
        }
    }
}
