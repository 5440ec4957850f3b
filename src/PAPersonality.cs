/*
 * Holds one PA speaker's portrait image, optional jingle overrides, ID and name colour. PASystem
 * matches the ID and shows or hides the portrait.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PAPersonality : MonoBehaviour {
    [Tooltip("The image put in the container anytime the right person is activated")]
    public Image allocatedImage;
    [Tooltip("LEAVE BLANK to use the default sound")]
    public AudioLibrary jingleIn;
    [Tooltip("LEAVE BLANK to use the default sound")]
    public AudioLibrary jingleOut;
    public string speakerID = "Their name here";
    public Color nameColour = Color.white;

    void Start()
    {
        // Without an assigned image, this GameObject's own Image is used.
        if (allocatedImage == null)
        {
            allocatedImage = GetComponent<Image>();
        }
    }

    /// <summary>
    /// Toggles both the image's GameObject and the component itself; with no image this does
    /// nothing.
    /// </summary>
    public void SetImageDisplay(bool _TrueFalse)
    {
        if (allocatedImage != null)
        {
            allocatedImage.gameObject.SetActive(_TrueFalse);
            allocatedImage.enabled = _TrueFalse;
        }
    }

}
