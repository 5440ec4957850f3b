/*
 * Sets the text and colour of the Text component on this GameObject, which Awake caches.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class SpeakerName : MonoBehaviour {

    Text textbox;
    private void Awake()
    {
        textbox = GetComponent<Text>();
    }

    public void ChangeSpeakerTo(string _name, Color textColour)
    {
        textbox.color = textColour;
        textbox.text = _name;
    }
}
