/*
 * Adds previous, next, play, pause and an "n/total" counter to a Slideshow on the same object,
 * built from a prefab only when there is more than one slide. Button presses call the slideshow's
 * navigation and pause methods, and the slideshow's onSlideChange, onPause and onResume events
 * feed back to refresh the counter and to show only one of play or pause.
 */
using Solnelix;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Slideshow))]
public class SlideshowButtons : MonoBehaviour {
    public RectTransform buttonsPrefab;
    public RectTransform buttonsParent;

    private Slideshow slideshow;
    private Button previous;
    private Button next;
    private GameObject playGO;
    private Button play;
    private GameObject pauseGO;
    private Button pause;
    private Text currentText;
    private GameObject buttons;

    void Awake() {
        slideshow = GetComponent<Slideshow>();

        if (slideshow != null && slideshow.SlideTotal > 1) {
            // The prefab must contain the named children looked up below, each holding a Button or
            // Text.
            buttons = Instantiate(buttonsPrefab.gameObject, buttonsParent);
            buttons.transform.Reset(buttonsParent);
            RectTransform rect = buttons.transform as RectTransform;
            rect.anchorMin = Vector2.zero;
            rect.anchorMax = Vector2.one;
            rect.offsetMin = Vector2.zero;
            // Zero offsets with full-stretch anchors make the controls exactly fill buttonsParent.
            rect.offsetMax = Vector2.zero;

            previous = buttons.transform.FindDescendant("PREVIOUS_SLIDE").GetComponentInChildren<Button>(true);
            next = buttons.transform.FindDescendant("NEXT_SLIDE").GetComponentInChildren<Button>(true);
            playGO = buttons.transform.FindDescendant("PLAY").gameObject;
            play = playGO.GetComponentInChildren<Button>(true);
            pauseGO = buttons.transform.FindDescendant("PAUSE").gameObject;
            pause = pauseGO.GetComponentInChildren<Button>(true);
            currentText = buttons.transform.FindDescendant("SLIDETEXT").GetComponentInChildren<Text>(true);

            SpawnButton(previous, () => {
                slideshow.PreviousSlide();
                UpdateCurrentText();
            });
            SpawnButton(next, () => {
                slideshow.NextSlide();
                UpdateCurrentText();
            });
            SpawnButton(play, () => {
                // Guarded so a repeated press does not fire onResume again; Resume alone does not
                // start autoplay.
                if (slideshow.Paused) {
                    slideshow.Resume();
                }
                UpdateCurrentText();
            });
            SpawnButton(pause, () => {
                if (!slideshow.Paused) {
                    slideshow.Pause();
                }
                UpdateCurrentText();
            });
            
            // Keeps the counter right when autoplay changes slide without any button press.
            slideshow.onSlideChange.AddListener(() => {
                UpdateCurrentText();
            });
            slideshow.onPause.AddListener(OnPause);
            slideshow.onResume.AddListener(OnResume);

            UpdateCurrentText();

            // Matches the play/pause buttons to the slideshow's state at start, since no event has
            // fired yet.
            if (slideshow.Paused) { OnPause(); }
            else { OnResume(); }
        }
    }

    private void UpdateCurrentText() {
        // Shown one-based: CurrentSlide 2 of 5 slides reads "3/5".
        currentText.text = (slideshow.CurrentSlide + 1) + "/" + slideshow.SlideTotal;
    }

    private void SpawnButton(Button _button, UnityEngine.Events.UnityAction _onPress) {
        _button.onClick.AddListener(_onPress);
    }

    void OnPause() {
        playGO.SetActive(true);
        pauseGO.SetActive(false);
    }

    void OnResume() {
        playGO.SetActive(false);
        pauseGO.SetActive(true);
    }
}
