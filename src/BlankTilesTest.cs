using UnityEngine;

public class BlankTilesTest : MonoBehaviour
{
    /// <summary>
    /// GetKeyDown is only true on the press frame, so this guard also releases on the next frame.
    /// </summary>
    bool lastButton = false; // track buttonpresses so the tiles toggle once per each button press
    bool activate = false;

    /// <summary>
    /// Toggle the tiles when the space key is pressed
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Space))
        {
            if (lastButton == false) // toggle tiles once per each button press
            {
                lastButton = true; // set lastButton to true to indicate that the toggle has been triggered already
                Toggle();
            }
        }
        else
            lastButton = false; // button is released, unblock the keyboard
    }

    /// <summary>
    /// Either activate or deactivate all the child tiles
    /// </summary>
    void Toggle()
    {
        // Starts false, so the first press turns every child on.
        activate = !activate;
        if (activate == true)
        {
            foreach (Transform x in transform)
                x.gameObject.SetActive(true);
        }
        else
        {
            foreach (Transform x in transform)
                x.gameObject.SetActive(false);
        }
    }
}
