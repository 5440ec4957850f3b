/*
 * Shows the tick for a completed mode, the cross for a failed mode, and neither mark for any other
 * mode.
 */
using UnityEngine;

public class CheckboxUI : MonoBehaviour
{
    [SerializeField]
    private GameObject tick;

    [SerializeField]
    private GameObject cross;

    public void SetMode(CheckboxOption _checkboxMode)
    {
        // Both marks are cleared first, so changing mode never leaves the previous mark showing.
        tick.SetActive(false);
        cross.SetActive(false);

        switch(_checkboxMode)
        {
            case CheckboxOption.Complete:
                tick.SetActive(true);
                break;
            case CheckboxOption.Fail:
                cross.SetActive(true);
                break;
        }
    } 
}
