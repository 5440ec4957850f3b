/*
 * Makes the button clickable only when LoadLastSaveAction reports at least one save, adding that
 * component if it is missing, and forwards clicks to its DoAction.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadLastSaveButton : MonoBehaviour
{
    private LoadLastSaveAction llsa;
    private Button butt;

    private void Awake()
    {
        llsa = GetComponent<LoadLastSaveAction>();
        if (!llsa)
        {
            llsa = gameObject.AddComponent<LoadLastSaveAction>();
        }

        butt = GetComponent<Button>();
    }

    private void OnEnable()
    {
        // The check runs on every enable, so the button state reflects saves made while the button
        // was hidden.
        UpdateButtonState();
    }

    public void UpdateButtonState()
    {
        if (butt && llsa)
        {
            butt.interactable = llsa.Saves.Count > 0;
        }
    }

    public void LoadLastSave()
    {
        if (llsa)
        {
            llsa.DoAction();
        }
    }
}
