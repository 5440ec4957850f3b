/*
 * Labels a button with its assigned mission's name at Start and loads that mission with the
 * default transition when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugMissionButton : MonoBehaviour
{
    // Values
    public Mission mission;
    [SerializeField] private Text text;
    [SerializeField] private Button button;

    // Methods
    private void Start()
    {
        // Start reads mission without a null check, so mission must be assigned whenever text is
        // set.
        if (text != null)
            text.text = mission.missionName;
        button.onClick.AddListener(OnClick);
    }
    private void OnClick()
    {
        if (mission != null)
            mission.Load("DefaultTransition");
    }
}
