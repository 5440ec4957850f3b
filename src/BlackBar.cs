/*
 * Drives one letterbox bar of a cutscene by scaling its RectTransform vertically between zero
 * height and a share of the screen. Start reads that share from the BlackBarsController singleton,
 * so the controller's Awake must already have run, then SetUpBarVars anchors the bar to its screen
 * edge and collapses it. Show and Hide are coroutines, normally started by the controller, that
 * lerp the scale from wherever the last run left it and record the direction on the controller.
 */
using UnityEngine;
using System.Collections;

public class BlackBar : MonoBehaviour {
    //Enums
    public enum Positioning { Top, Bottom}

    //Local Vars
    public float lerpTime = 2.0f;
    private float screenSpaceTaken;
    private Vector3 offScreenPos;
    private Vector3 onScreenPos;
    private int height;
    private int width;
    private RectTransform rectTransform;
    private Vector3 onScreenScale;
    private Vector3 offScreenScale;
    private Vector3 currentScale;
    public Positioning positioning;
	// Use this for initialization
	void Start () {
        rectTransform = GetComponent<RectTransform>();
        // Percent to pixels: a 1080-pixel screen at 15 gives 162.
        screenSpaceTaken = Screen.height * (BlackBarsController.Instance.percentageOfScreen * 0.01f);
        SetUpBarVars(positioning);
	}
	
	// Local Functions
    public void SetUpBarVars(Positioning screenPosition)
    {
        float xPos = 0;
        float yPos = 0;
        float zPos = 0;
        float xScale = 1;
        float yScale = 0;
        switch (positioning)
        {
            case Positioning.Bottom:
                {
                    rectTransform.anchorMin = new Vector2(0, 0);
                    rectTransform.anchorMax = new Vector2(1, 0);
                    // A pivot on the anchored edge keeps that edge fixed while the y scale grows,
                    // so the bar extends inward from the screen border.
                    rectTransform.pivot = new Vector2(0.5f, 0);

                    offScreenPos = new Vector3(xPos, Screen.height, zPos);

                    yPos = Screen.height - screenSpaceTaken;

                    onScreenPos = new Vector3(xPos, yPos, zPos);

                    // This works out to screenSpaceTaken, used directly as the y scale, for
                    // example 162.
                    yScale = offScreenPos.y - onScreenPos.y;
                    onScreenScale = new Vector3(xScale, yScale, zPos);
                    offScreenScale = new Vector3(xScale, 0f, zPos);
                }
                break;
            case Positioning.Top:
                {
                    rectTransform.anchorMin = new Vector2(0, 1);
                    rectTransform.anchorMax = new Vector2(1, 1);
                    rectTransform.pivot = new Vector2(0.5f, 1);

                    offScreenPos = new Vector3(xPos, 0, zPos);

                    yPos = screenSpaceTaken;

                    onScreenPos = new Vector3(xPos, yPos, zPos);

                    yScale = onScreenPos.y;
                    onScreenScale = new Vector3(xScale, yScale, zPos);
                    offScreenScale = new Vector3(xScale, 0f, zPos);
                }
                break;
        }
        rectTransform.anchoredPosition = Vector2.zero;

        // Starting at y scale 0 keeps the bar invisible until Show runs; currentScale mirrors it
        // so the first lerp starts from there.
        transform.localScale = offScreenScale;
        currentScale = offScreenScale;
    }

    public IEnumerator Show()
    {
        BlackBarsController.Instance.lerpDirection = BlackBarsController.LerpingDirection.In;
        // The step is fixed from the first frame's delta time: at lerpTime 2 and 0.02 second
        // frames each step is 0.01, about 100 frames.
        float delta = Time.deltaTime * (1 / lerpTime);
        float t = 0;
        // Starting from currentScale lets a Show that interrupts a half-finished Hide continue
        // from the partly drawn height.
        Vector3 startScale = currentScale;
        while (t < 1)
        {
            t += delta;
            transform.localScale = Vector3.Lerp(startScale, onScreenScale, t);
            currentScale = transform.localScale;
            yield return null;
        }

    }
    public IEnumerator Hide()
    {
        BlackBarsController.Instance.lerpDirection = BlackBarsController.LerpingDirection.Out;
        float delta = Time.deltaTime * (1 / lerpTime);
        float t = 0;
        Vector3 startScale = currentScale;
        while (t < 1)
        {
            t += delta;
            transform.localScale = Vector3.Lerp(startScale, offScreenScale, t);
            currentScale = transform.localScale;
            yield return null;
        }
    }
}
