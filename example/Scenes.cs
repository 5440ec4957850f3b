using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>The scenes the game loads by name, built in code (engine scenes are not written).</summary>
    public static class Scenes
    {
        public const string First = "Intro";

        public static void RegisterAll()
        {
            SceneManager.Register(First, BuildIntro);
        }

        static void BuildIntro()
        {
            var logo = new GameObject("Logo");
            logo.SetActive(false);
            var timer = new GameObject("LogoTimer").AddComponent<EnableAfterTime>();
            timer.time = 1f;
            timer.gameObjects.Add(logo);
        }
    }
}
