using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The pause menu's hold on time, as the editor wires it: the menu button also pauses the game
    /// (TimeManager.Pause), the Resume button also resumes it (TimeManager.UnPause) and carries
    /// UIButtonHotkey, so the pause key pressed again resumes. The menu's background blurs in (FadeInBlur).
    /// </summary>
    public static class PauseScene
    {
        public static void Build(Button _menuButton, Button _resume)
        {
            TimeManager time = Object.FindObjectOfType<TimeManager>();
            _menuButton.onClick.AddListener(time.Pause);
            _resume.onClick.AddListener(time.UnPause);
            _resume.gameObject.AddComponent<UIButtonHotkey>();
            Example.Wire.Add<Image>("Blur", _resume.transform.parent).gameObject.AddComponent<FadeInBlur>(); // the game behind the menu blurs in

        }
    }
}
