using UnityEngine;

/**
 * Boxes a renderer texture used for scrolling.
 */
 public class ScrollTex : MonoBehaviour 
{
    public float ScrollX = 0.5f;        /**< Amount to move the texture in the 'X' direction */
    public float ScrollY = 0.5f;        /**< Amount to move the texture in the 'Y' direction */

    [SerializeField]
	[GameSave]
    private bool scroll = true;         /**< Weather the texture should scroll or not */
#region Properties
    /**
     * \brief Exposes the private variable scroll.
     * @return Bool - Should the texture currently be scrolling or not.
     */
	public bool Scroll { get {return scroll;} set {scroll = value;} }
#endregion
    private float timeSpentScrolling;
    private Renderer texRenderer;

    /**
      * Called at first instantiation of the object.  Renderer Component becomes stored here.
      * @return Void - No Return Value
     */
    void Awake()
    {
        // If there is no Renderer this stays null, and LateUpdate then does nothing.
        texRenderer = GetComponent<Renderer>();
    }

    /**
     * Called every update after any logic updates have completed.  Adds x,y offsets to a renderers texture if allowed to scroll.
     * @return Void - No Return Value.
     */
	void LateUpdate() 
    {
        if (scroll && texRenderer != null)
        {
            // Time only accumulates while scrolling, so pausing and resuming continues from the
            // same offset.
            timeSpentScrolling += Time.deltaTime;
            // The offset is speed times total scrolling time; with ScrollX 0.5, after 4 seconds
            // the X offset is 2.
            texRenderer.material.mainTextureOffset = new Vector2(ScrollX, ScrollY) * timeSpentScrolling;
        }
	}
}
