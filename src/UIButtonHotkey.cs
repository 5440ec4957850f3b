/*
 * Clicks this object's Button each frame the pause binding is released. The Button is fetched in
 * Start, so it must be on the same object.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonHotkey : MonoBehaviour
{
    Button button;

    private void Start()
    {
        button = GetComponent<Button>();
    }

    private void Update()
    {
        TestInput();
    }

    private void TestInput()
    {
        if (PlayerBindings.Instance != null && PlayerBindings.Instance.PlayerActions != null)
        {
            if (PlayerBindings.Instance.PlayerActions.pause.WasReleased)
            {
                button.onClick.Invoke();
            }
        }
    }
}
