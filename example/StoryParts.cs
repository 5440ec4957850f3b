using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// What the host prints of the dialogue, tutorial and HUD pieces each frame: the pause menu's
    /// hidden HUD parts, and (from the files beside it) speech bubbles, tutorial prompts, tooltips
    /// and the unit canvas.
    /// </summary>
    public static class StoryParts
    {
        static bool lastPaused;

        public static void Report()
        {
            DialogueScene.Report();
            TutorialScene.Report();
            HudScene.Report();
            CutsceneScene.Report();
            PauseMenu pause = UnityEngine.Object.FindObjectOfType<PauseMenu>();
            if (pause != null && pause.IsPauseMenuActive != lastPaused)
            {
                lastPaused = pause.IsPauseMenuActive;
                Console.WriteLine("[pause] menu " + (lastPaused ? "open" : "closed") + ": " + Shown(pause.paParent) + ", " + Shown(pause.unitCard) + ", " + Shown(pause.menuButton));
            }
        }

        static string Shown(GameObject _go)
        {
            return _go.name + (_go.activeSelf ? " shown" : " hidden");
        }
    }
}
