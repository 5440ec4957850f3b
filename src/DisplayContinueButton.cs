/*
 * On enable, shows the continue button only when SaveManager reports at least one save slot name,
 * and hides it when the list is empty. If GetSlotNames returns false, the method returns early and
 * the button keeps whatever state it had.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix.Saving;

public class DisplayContinueButton : MonoBehaviour
{
    // ================================================================================

    private static List<string> saveSlots = new List<string>();

    // ================================================================================

    public GameObject continueButton;


    // ================================================================================
    // ----- SHOW IF SAVES EXIST -----
    // ================================================================================

    private void OnEnable()
    {
        if (!SaveManager.GetSlotNames(out saveSlots))
            return;

        if (saveSlots.Count > 0)
            continueButton.SetActive(true);
        else
            continueButton.SetActive(false);
    }
}
