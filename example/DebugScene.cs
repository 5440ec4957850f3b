using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// What the debug panel's options (SROptions) reach: the debug camera on the rig's main camera
    /// (DebugCam, off until EnableDebugCamera turns it on; DebugCamEnabler points at it), the rig's
    /// UI cameras that HideUI / ShowUI switch off and on, the line-of-sight camera "LOSCam" that
    /// ShowVisionCones sets, and the system HUD canvas (SystemHUD). The Missions entries load
    /// scenes by the game's names: the example's levels are registered under those that fit.
    /// </summary>
    public static class DebugScene
    {
        public static void Rig(CameraManager _manager, Camera _main)
        {
            var debugCam = _main.gameObject.AddComponent<DebugCam>(); // last controller: when on, it has the last word
            debugCam.enabled = false;
            _manager.gameObject.AddComponent<DebugCamEnabler>().debugCam = debugCam;
            _manager.Set("uiCamera", Wire.Add<Camera>("UICamera", _manager.transform))
                .Set("uiWorldOverlayCamera", Wire.Add<Camera>("UIWorldOverlayCamera", _manager.transform));
            Wire.Add<Camera>("LOSCam", _manager.transform);
            Wire.Add<Canvas>("SystemHUD").gameObject.AddComponent<SystemHUD>();
        }

        /// <summary>The tutorial is the story level; the first and second missions are the campaign's two copies of the test level.</summary>
        public static void RegisterMissions()
        {
            SceneManager.Register("Level_0_MissionTutorial", StoryScene.BuildLevel);
            SceneManager.Register("Level_1_Mission01", TestLevelScene.Build);
            SceneManager.Register("Level_2_Mission02", TestLevelScene.Build);
        }
    }
}
