using UnityEngine;
using Solnelix;
using System.Collections;
using System.Collections.Generic;

//
// Highlight Interactables.
//
// Highlights all interactable in the scene.
//
public class HighlightInteractables : MonoBehaviour {
	public KeyCode revealInteractablesKey = KeyCode.LeftShift;

    //Used to make sure the coroutine isn't overrun.
    private IEnumerator highlightCo;

    private static HighlightInteractables hi;
    public static HighlightInteractables Instance { get { return hi; } }

    /// <summary>
    /// Only the first instance survives; later ones destroy their whole GameObject.
    /// </summary>
    private void Awake()
    {
        if (!hi)
        {
            hi = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    // Update is called once per frame
    void Update () {
        ButtonInput();
	} //End of update.

	/// <summary>
	/// A null coroutine reference marks that no highlight pass is running, so holding the key never
	/// stacks passes.
	/// </summary>
	void ButtonInput (){

        //Check if it should perform the highlight.
       if (ShouldPerformHighlight && highlightCo == null) {

            //Start the coroutine.
            highlightCo = HighlightCo();
            StartCoroutine(highlightCo);
        }

	} //End of ButtonInput.

    /// <summary>
    /// The list is read once at start, so highlighters added mid-pass are not previewed until the
    /// next pass.
    /// </summary>
    IEnumerator HighlightCo()
    {
        //Get all the highlights.
        List<HighlighterController> highlights = HighlighterControllerManager.Instance.HighlightControllers;

        for(int i = 0; i < highlights.Count; i++)
        {
            //Start the preview phase.
            highlights[i].OnPreview();
        }

        //Update the highlights each frame while the button is held.
        while (ShouldPerformHighlight)
        {
            for (int i = 0; i < highlights.Count; i++)
            {
                highlights[i].UpdateColor();
            }
            
            yield return null;
        }

        for (int i = 0; i < highlights.Count; i++)
        {
            //End the preview phase.
            highlights[i].OnEndPreview();
        }

        //Set the coroutine reference to null to signify the coroutine is empty.
        highlightCo = null;
    }

    bool ShouldPerformHighlight
    {
        get {

            // Requires the key held, no pause, no cutscene playing and the Alien turn.
            return Input.GetKey (revealInteractablesKey) && !TimeManager.Instance.paused && !CutsceneManager.Instance.CutscenePlaying && TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Alien;

        }
    }

}//End of HighlightInteractables class.
