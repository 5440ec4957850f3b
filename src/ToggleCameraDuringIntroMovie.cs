/*
 * Keeps the scene camera off while the cutscene plays and on otherwise, checking every frame.
 * Start switches the camera off before the first Update when the cutscene is already playing.
 */
using UnityEngine;

public class ToggleCameraDuringIntroMovie : MonoBehaviour
{
    public Camera sceneCamera;
    public Cutscene cutscene;
    bool enableCamera = true;

    void Start()
    {

        if (cutscene.IsPlaying == true)
        {
            SwitchOffCamera(false);
        }
    }

    void Update()
    {
        if (cutscene.IsPlaying == false)
        {
            SwitchOffCamera(true);
        }

        else
        {
            SwitchOffCamera(false);
        }
                
    }

    void SwitchOffCamera(bool _enable)
    {
        if (sceneCamera != null)
        {
            sceneCamera.enabled = _enable;
        }
    }
}
