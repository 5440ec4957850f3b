/*
 * Exposes the hint label's text as a string property that reads and writes the TextMeshPro
 * component directly.
 */
using UnityEngine;
using TMPro;

public class HintUI : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI hintTextTMP;

    public string HintText
    {
        get { return hintTextTMP.text; }
        set { hintTextTMP.text = value; }
    }
}
