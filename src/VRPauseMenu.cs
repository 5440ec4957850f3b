/*
 * While VR is enabled, shows the VR pause menu whenever the game is paused and hides it otherwise;
 * outside VR, the menu is left unchanged.
 */
using UnityEngine;

public class VRPauseMenu : MonoBehaviour {

    public GameObject vrPauseMenu;

	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (VRManager.Instance.vrEnabled)
        {
            if (TimeManager.Instance.paused)
                vrPauseMenu.SetActive(true);
            else
                vrPauseMenu.SetActive(false);
        }
	}
}
