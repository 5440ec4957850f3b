/*
 * Drives objective highlighting on a tile, an object or a menu item, plus an optional floating
 * arrow. Start works out the arrow's rest position and passes the gradient and pulse speed to the
 * highlighter controllers. Each frame, while HighlightAllowed permits it, Update copies the saved
 * isHighlighting flag to those controllers, recolours the arrow from the gradient and bobs it up
 * and down. TurnOnHighLighting and TurnOffHighLighting only flip that flag, and Update applies it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ObjectiveHighlight : GameBehaviour
{
    public bool isTile;
    public bool isObject;
    public bool displayUIObject;
    public bool useHighlightColorOnArrow = true;
    public bool useGradientAlpha;

    //These need saving in case the objective is active when the player saves
    [GameSave]
    public bool isHighlighting;

    public Gradient objectiveGradient;

    /// <summary>
    /// The arrow's local position with y replaced by uiObjectHeight; the bob offset is added to it.
    /// </summary>
    private Vector3 startPosUIObject;

    public GameObject uiObject;

    public GameObject objectToHighlight;
    public GameObject highlightTile;

    /// <summary>
    /// Taken from objectToHighlight rather than assigned in the inspector, and fetched again on
    /// demand while it is still null.
    /// </summary>
    private HighlighterController objectHighlighterController;

    public HighlighterController tileHighlighterController;

    public float objectPulseSpeed = 3f;
    public float uiObjectHeight = 2f;
    public float amplitude = 1f;
    public float uiLerpSpeed = 3f;
    public float colorLerpSpeed = 1f;
    public Color objectiveArrowSetColor;
    public bool isMenu;
    public bool fadeImage;
    public Image imageToFade;

    protected override void Start()
    {
        base.Start();

        if (uiObject != null)
        {
            // For example, a local position of (1, 0.5, 0) with uiObjectHeight 2 gives a rest
            // position of (1, 2, 0).
            Vector3 pos = uiObject.transform.localPosition;
            pos.y = uiObjectHeight;
            startPosUIObject = pos;
        }

        if (tileHighlighterController != null)
        {
            tileHighlighterController.objectiveGradient = objectiveGradient;
            tileHighlighterController.pulseSpeed = objectPulseSpeed;
        }

        //Assigns Highlighter in start.
        GetObjectHighlighterController();

    }

    protected void Update()
    {
        if (HighlightAllowed())
        {
            if (isObject)
            {
                if (objectHighlighterController != null)
                    objectHighlighterController.IsObjectiveGradientHighlight = isHighlighting;
            }

            if (isTile)
            {
                if (tileHighlighterController != null)
                {
                    tileHighlighterController.IsObjectiveGradientHighlight = isHighlighting;
                    // highlightTile must be assigned whenever the tile controller is, because it
                    // is toggled here without a null check.
                    highlightTile.SetActive(isHighlighting);
                }
            }

            if (uiObject != null)
            {
                if (displayUIObject)
                {
                    uiObject.SetActive(isHighlighting);

                    //Color needs to be changed here as an update method can override in Alpha...
                    if (useHighlightColorOnArrow)
                    {
                        // Maps the sine into the range 0 to 1 to sample the gradient; with
                        // objectPulseSpeed 3 and colorLerpSpeed 1, it completes a cycle about
                        // every 2.1 seconds and reads 0.5 at time zero.
                        float alpha = (Mathf.Sin(Time.time * (objectPulseSpeed * colorLerpSpeed)) + 1.0f) / 2.0f;
                        Color finalColor = objectiveGradient.Evaluate(alpha);

                        // Forces full opacity, so the arrow takes the gradient's colour but not
                        // its alpha.
                        if (!useGradientAlpha)
                            finalColor.a = 1f;

                        // uiObject needs an Image on itself or on a child, because the lookup
                        // result is used without a check.
                        uiObject.GetComponentInChildren<Image>().color = finalColor;

                        if (fadeImage && imageToFade != null)
                        {
                            // Evaluated again so the faded image keeps the gradient's alpha even
                            // when the arrow's alpha was forced to 1.
                            finalColor = objectiveGradient.Evaluate(alpha);
                            imageToFade.color = finalColor;
                        }
                    }
                    else
                    {
                        uiObject.GetComponentInChildren<Image>().color = objectiveArrowSetColor;
                    }

                    LerpUIObject();
                }
                else
                {
                    uiObject.SetActive(false);
                }
            }
        }
        else
        {
            if (uiObject != null)
                uiObject.SetActive(false);
        }
    }

    /// <summary>
    /// Checks in order: a tile with a controller follows that controller, a menu is allowed, and an
    /// object fetches its controller on demand; anything else is refused, which hides the arrow.
    /// </summary>
    private bool HighlightAllowed()
    {
        if (isTile && tileHighlighterController != null)
        {
            return tileHighlighterController.AllowHighlight;
        }
        else if (isMenu)
        {
            return true;
        }
        else if (isObject)
        {
            if (objectHighlighterController == null)
                GetObjectHighlighterController();

            if (objectHighlighterController != null)
                return objectHighlighterController.AllowHighlight;
        }

        return false;
    }

    private void LerpUIObject()
    {
        // The arrow bobs by amplitude times a sine; with amplitude 1, its y ranges from
        // uiObjectHeight - 1 to uiObjectHeight + 1.
        float alpha = (Time.time * uiLerpSpeed);
        float yPos = (amplitude * Mathf.Sin(alpha));

        uiObject.transform.localPosition = startPosUIObject + Vector3.up * yPos;
    }

    //This is here for if its assigned in script
    private void GetObjectHighlighterController()
    {
        if (objectToHighlight != null)
        {
            objectHighlighterController = objectToHighlight.GetComponent<HighlighterController>();

            if (objectHighlighterController != null)
            {
                // Copies the gradient and pulse speed onto the found controller, as Start does for
                // the tile controller.
                objectHighlighterController.objectiveGradient = objectiveGradient;
                objectHighlighterController.pulseSpeed = objectPulseSpeed;
            }
        }
    }

    public void TurnOnHighLighting()
    {
        isHighlighting = true;
    }

    public void TurnOffHighLighting()
    {
        isHighlighting = false;
    }
}
