/*
 * Exposes the locked-mission panel's back button to other scripts through a read-only property.
 */
using UnityEngine;
using UnityEngine.UI;

public class DisplayMissionLocked : MonoBehaviour
{

    // Values
    [SerializeField] private Button backButton;

    // Properties
    public Button BackButton
    {
        get
        {
            return backButton;
        }
    }
}
