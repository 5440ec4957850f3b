/*
 * Shows and hides a pause overlay, toggling three other scene objects to the opposite state, and
 * exposes the last-awakened menu through a static property. Awake hides the overlay at startup.
 */
using Solnelix.Saving;
using UnityEngine.UI;
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    public GameObject ui;
    public GameObject paParent;
    public GameObject unitCard;
    public GameObject menuButton;

    [SerializeField] Button saveButton;
    private static PauseMenu instance;
    /// <summary>
    /// Disable does nothing while this is above zero, so the overlay stays shown.
    /// </summary>
    public int pauseMenuIndention;

    private void Awake()
    {
        instance = this;
        Disable();
    }

    private void EnableObjects(bool _active)
    {
        paParent.SetActive(_active);
        unitCard.SetActive(_active);
        menuButton.SetActive(_active);
    }

    public void Disable()
    {
        if (pauseMenuIndention <= 0)
        {
            ui.SetActive(false);
            EnableObjects(true);
        }
    }

    public void Enable()
    {
        ui.SetActive(true);
        EnableObjects(false);
        // Read only when the menu opens, so later changes are not reflected until it reopens.
        saveButton.interactable = SaveManager.IsSavingAllowed;
        CursorManager.Instance.SetBackToDefaultCursor();
    }

    public bool IsPauseMenuActive => ui.activeSelf;
    public static PauseMenu Instance => instance;
}
