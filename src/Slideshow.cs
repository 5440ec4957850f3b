/*
 * Shows a list of sprites one at a time on two stretched UI images created under this object,
 * switching between them with either a crossfade or a fade through a solid colour. NextSlide,
 * PreviousSlide, GoToSlide and the autoplay loop all start TransitionSlides, which picks the fade
 * routine and owns the transitioning flag. Each fade routine sets CurrentSlideIndex, which fires
 * onSlideChange, and stops once a later transition has changed that index, so overlapping
 * transitions hand over rather than fight. Pause and Resume set two flags: pausedSlideshow stops
 * the autoplay timer and pausedTransition freezes any running fade.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using AdvancedInspector;

[AdvancedInspector()]
public class Slideshow : MonoBehaviour {

    private enum TransitionTypeEnum { Fade, ColourFade }
    [Inspect]
    [SerializeField] private bool loopSlideshow = true;
    [Inspect]
    [SerializeField] private int startingSlide;
    [Inspect]
    [SerializeField] private bool autoplay;
    [Inspect]
    [SerializeField] private float displayTime;
    [Inspect]
    [SerializeField] private TransitionTypeEnum transitionMethod;
    [Inspect("FadeSelected")]
    [SerializeField] private float transitionTime = 1;
    [Inspect("ColourFadeSelected")]
    [SerializeField] private Color fadeToColour = Color.black;
    [Inspect("ColourFadeSelected")]
    [SerializeField] private float fadeToColourTime;
    [Inspect("ColourFadeSelected")]
    [SerializeField] private float fadeFromColourTime = 1;
    [Inspect]
    [SerializeField] private List<Slide> slides;
    [Inspect]
    public UnityEvent onSlideChange;
    [Inspect]
    public UnityEvent onPause;
    [Inspect]
    public UnityEvent onResume;

    /// <summary>
    /// Top image is drawn over bottom; fades work by changing its colour over a still bottom image.
    /// </summary>
    private Image topSlideshowImage;
    private Image bottomSlideshowImage;
    private int currentSlideIndex;
    private bool autoPlaying;
    /// <summary>
    /// True from the start of a transition until the matching transition finishes; the autoplay
    /// loop waits on it.
    /// </summary>
    private bool transitioning;
    private bool pausedSlideshow;
    /// <summary>
    /// Separate from pausedSlideshow because a new transition clears it while the autoplay timer
    /// stays paused.
    /// </summary>
    private bool pausedTransition;
    private Coroutine transitionCo;

    void Awake() {
        topSlideshowImage = NewImage("topImage");
        bottomSlideshowImage = NewImage("bottomImage");

        // UI draws later siblings on top, so this puts the top image in front of the bottom one.
        topSlideshowImage.transform.SetAsLastSibling();
        // The field is set first so the property setter below writes the same value and still
        // fires onSlideChange.
        currentSlideIndex = startingSlide;

        CurrentSlideIndex = startingSlide;

        if (slides.Count > 0) {
            bottomSlideshowImage.sprite = slides[CurrentSlideIndex].SlideSprite;
        }
    }

    void OnEnable() {
        transitioning = false;
        pausedSlideshow = false;
        pausedTransition = false;

        // Resets any half-finished transition left by a disable, so only the current slide shows.
        if (slides.Count > 0) {
            bottomSlideshowImage.sprite = slides[CurrentSlideIndex].SlideSprite;
            topSlideshowImage.sprite = bottomSlideshowImage.sprite;
        }
        bottomSlideshowImage.color = Color.white;
        // Fade shows the slide on the top image, ColourFade on the bottom one, matching
        // CurrentImage.
        topSlideshowImage.color = (transitionMethod == TransitionTypeEnum.Fade && slides.Count > 0) ? Color.white : Color.clear;

        if (autoplay) {
            AutoplaySlideshow();
        }
    }

    void OnDisable() {
        // Cleared so AutoplaySlideshow starts a fresh cycle after the object is enabled again.
        autoPlaying = false;
    }
    
    public void AutoplaySlideshow() {
        // Resume clears both pause flags and fires onResume, even when a cycle is already running;
        // the guard below keeps a second cycle from starting.
        Resume();
        if (!autoPlaying) {
            StartCoroutine(CycleSlideshow());
        }
    }

    public void NextSlide() {
        // With 4 slides and looping on, slide 3 wraps to 0; with looping off it gives 4, which
        // TransitionSlides rejects with an error log.
        int _index = (!loopSlideshow || (CurrentSlideIndex + 1 < slides.Count)) ? CurrentSlideIndex + 1 : 0;
        SwitchSlide(_index);
    }

    public void PreviousSlide() {
        // With looping on, slide 0 wraps to slides.Count - 1 (3 for 4 slides); with looping off it
        // gives -1, which is rejected.
        int _index = (!loopSlideshow || (CurrentSlideIndex - 1 >= 0)) ? CurrentSlideIndex - 1 : slides.Count - 1;
        SwitchSlide(_index);
    }

    public void GoToSlide(int _slideIndex) {
        SwitchSlide(_slideIndex);
    }

    private void SwitchSlide(int _index) {
        // The handle is stored but an earlier transition keeps running; it stops by itself when it
        // sees the index change.
        transitionCo = StartCoroutine(TransitionSlides(_index));
    }

    public void Pause() {
        // Also freezes a fade in progress, unless a new transition starts and clears
        // pausedTransition.
        pausedTransition = pausedSlideshow = true;
        onPause.Invoke();        
    }    

    public void Resume() {
        pausedTransition = pausedSlideshow = false;
        onResume.Invoke();        
    }

    /// <summary>
    /// Advances slides on a timer until the last slide is reached without looping, or forever when
    /// looping; runs only with more than one slide.
    /// </summary>
    IEnumerator CycleSlideshow() {
        autoPlaying = true;

        if (SlideTotal > 1) {
            while (CurrentSlideIndex < SlideTotal) {
                float _currentSlideTime = 0;
                // A negative per-slide time means use the shared displayTime, so DisplayTime -1
                // with displayTime 5 shows the slide for 5 seconds.
                float _slideDisplayTime = (slides[CurrentSlideIndex].DisplayTime < 0) ? displayTime : slides[CurrentSlideIndex].DisplayTime;

                // A manual transition ends the wait early; the timer then restarts for whatever
                // slide it landed on.
                while ((_currentSlideTime < _slideDisplayTime) && !transitioning) {
                    while (pausedSlideshow && !transitioning) { yield return null; }
                    _currentSlideTime += Time.deltaTime;                    
                    yield return null;
                }

                if (!transitioning) {
                    int _index = (!loopSlideshow || (CurrentSlideIndex + 1 < slides.Count)) ? CurrentSlideIndex + 1 : 0;
                    // Only reached when looping is off and the last slide is showing, which ends
                    // autoplay.
                    if (_index >= slides.Count) { break; }

                    transitionCo = StartCoroutine(TransitionSlides(_index));
                    yield return transitionCo;
                }
                else {
                    while (transitioning) {
                        yield return null;
                    }
                }
            }
        }
        autoPlaying = false;
    }

    IEnumerator TransitionSlides(int _toIndex) {
        if (_toIndex < 0 || _toIndex >= slides.Count) {
            Debug.LogError(_toIndex + " is not a valid slide for this slideshow.", gameObject);
            yield break;
        }

        // Clearing this lets a requested slide change finish even while the slideshow is paused.
        pausedTransition = false;
        transitioning = true;

        switch (transitionMethod) {
            case TransitionTypeEnum.Fade:
                yield return StartCoroutine(FadeTransition(_toIndex));
                break;
            case TransitionTypeEnum.ColourFade:
                yield return StartCoroutine(ColourFadeTransition(_toIndex));
                break;
        }

        // A newer transition has taken over the index, so transitioning stays true for that one to
        // clear.
        if (CurrentSlideIndex != _toIndex) { yield break; }
        transitioning = false;
    }

    IEnumerator FadeTransition(int _toIndex) {
        // The outgoing slide sits on the bottom image while the new one fades in on top.
        bottomSlideshowImage.sprite = slides[CurrentSlideIndex].SlideSprite;
        Color oldCol = Color.white; 
        Color newCol = Color.clear;
        CurrentSlideIndex = _toIndex;
        topSlideshowImage.sprite = slides[CurrentSlideIndex].SlideSprite;
        topSlideshowImage.color = newCol;

        if (transitionTime > 0) {
            // Turns seconds into a 0–1 step: transitionTime 0.5 gives a multiplier of 2, so t
            // reaches 1 after half a second.
            float normalisedMultiplier = 1 / transitionTime;
            for (float t = 0; t < 1f;) {
                while (pausedTransition) {
                    // Checked while paused too, so a newer transition can end this one without
                    // waiting for resume.
                    if (CurrentSlideIndex != _toIndex) { yield break; }
                    yield return null;
                }
                if (CurrentSlideIndex != _toIndex) { yield break; }

                // Lerps the top image from clear to white, uncovering the new slide over the old
                // one.
                topSlideshowImage.color = Color.Lerp(newCol, oldCol, t);
                t += Time.deltaTime * normalisedMultiplier;
                yield return null;
            }
        }
        // Snaps to fully opaque, covering the last frame short of t = 1 and the zero-time case.
        topSlideshowImage.color = oldCol;
    }

    IEnumerator ColourFadeTransition(int _toIndex) {
        // With no sprite the top image draws as a plain block of its colour, used as the fade
        // overlay.
        topSlideshowImage.sprite = null;
        topSlideshowImage.color = Color.clear;
        CurrentSlideIndex = _toIndex;

        if (fadeToColourTime > 0) {
            float normalisedMultiplier = 1 / fadeToColourTime;
            for (float t = 0; t < 1f;) {
                while (pausedTransition) {
                    if (CurrentSlideIndex != _toIndex) { yield break; }
                    yield return null;
                }
                if (CurrentSlideIndex != _toIndex) { yield break; }

                topSlideshowImage.color = Color.Lerp(Color.clear, fadeToColour, t);
                t += Time.deltaTime * normalisedMultiplier;
                yield return null;
            }
        } 

        topSlideshowImage.color = fadeToColour;        
        // The new slide is swapped in underneath only once the overlay is fully opaque, hiding the
        // cut.
        bottomSlideshowImage.sprite = slides[CurrentSlideIndex].SlideSprite;

        if (fadeFromColourTime > 0) {
            float normalisedMultiplier = 1 / fadeFromColourTime;
            for (float t = 0; t < 1f;) {
                while (pausedTransition) {
                    if (CurrentSlideIndex != _toIndex) { yield break; }
                    yield return null;
                }
                if (CurrentSlideIndex != _toIndex) { yield break; }

                topSlideshowImage.color = Color.Lerp(fadeToColour, Color.clear, t);
                t += Time.deltaTime * normalisedMultiplier;
                yield return null;
            }
        }
        topSlideshowImage.color = Color.clear;
    }

    /// <summary>
    /// Creates a child Image stretched by its anchors to fill this object, keeping the sprite's
    /// aspect ratio.
    /// </summary>
    Image NewImage(string _name) {
        Image _image = new GameObject().AddComponent<Image>();
        _image.transform.SetParent(transform);
        _image.gameObject.name = _name;
        _image.transform.localScale = Vector3.one;
        _image.transform.localRotation = Quaternion.identity;
        _image.transform.localPosition = Vector3.zero;
        _image.preserveAspect = true;

        RectTransform rectTrans = _image.GetComponent<RectTransform>();
        rectTrans.anchorMin = Vector2.zero;
        rectTrans.anchorMax = Vector2.one;
        rectTrans.offsetMin = Vector2.zero;
        rectTrans.offsetMax = Vector2.one;
        return _image;
    }

    /// <summary>
    /// Setting this always fires onSlideChange, even when the value is unchanged.
    /// </summary>
    int CurrentSlideIndex {
        get { return currentSlideIndex; }
        set {
            currentSlideIndex = value;
            onSlideChange.Invoke();
        }
    }

    public int CurrentSlide {
        get { return CurrentSlideIndex; }
    }

    public int SlideTotal {
        get { return slides.Count; }
    }

    public bool Paused {
        get { return pausedSlideshow; }
    }

    /// <summary>
    /// The image that shows the current slide when no transition is running, as set up in OnEnable.
    /// </summary>
    public Image CurrentImage {
        get {
            switch (transitionMethod) {
                case TransitionTypeEnum.Fade:
                    return topSlideshowImage;
                 case TransitionTypeEnum.ColourFade:
                    return bottomSlideshowImage;
            }
            return bottomSlideshowImage;
        }
    }

    #region AdvancedInspector
    /// <summary>
    /// Named in the Inspect attributes above to show only the fields for the chosen transition.
    /// </summary>
    private bool FadeSelected() { return transitionMethod == TransitionTypeEnum.Fade; }
    private bool ColourFadeSelected() { return transitionMethod == TransitionTypeEnum.ColourFade; }
    #endregion
}
