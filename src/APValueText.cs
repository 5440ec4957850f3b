using UnityEngine;
using TMPro;

/// <summary>
/// UI element used to display Action Points value
/// </summary>
public class APValueText : MonoBehaviour {
    /// <summary>
    /// Text element to display action points
    /// </summary>
    private TextMeshProUGUI text = null;

    private void Awake()
    {
        // Requires a TextMeshProUGUI on the same object; if there isn't one, SetAPStringText does
        // nothing.
        text = GetComponent<TextMeshProUGUI>();
    }
    public void SetAPStringText(string _apString)
    {
        if(text != null)
        {
            text.text = _apString;
        }
    }
}
