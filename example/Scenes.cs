using System;
using Solnelix.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// The scenes the game loads by name, built in code (engine scenes are not written): each
    /// holds only the objects and components that the game's code reads.
    /// </summary>
    public static class Scenes
    {
        public const string MainMenu = "MainMenu";
        /// <summary>The scene the game shows first.</summary>
        public const string First = SplashScreen;
        public const string SplashScreen = "SplashScreen";
        public const string Loading = "Loading";
        public const string Master = "Master";
        public const string TestLevel = "Level_Test";

        public static void RegisterAll()
        {
            SceneManager.Register(SplashScreen, SplashScreenScene.Build);
            SceneManager.Register(MainMenu, MainMenuScene.Build);
            SceneManager.Register(Loading, BuildLoading);
            SceneManager.Register(Master, MasterScene.Build);
            SceneManager.Register(TestLevel, TestLevelScene.Build);
            SceneManager.Register(MutagenScene.Name, MutagenScene.Build);
            SceneManager.Register(MissionScene.NextLevel, TestLevelScene.Build); // the campaign's second mission: a second copy of the test level
            SceneManager.Register(StoryScene.Level, StoryScene.BuildLevel); // the test level with its opening cutscene, PA message and tutorial
            DebugScene.RegisterMissions(); // the debug panel's Load mission entries
            SceneManager.Register(EnemyScene.Name, EnemyScene.Build); // a room with the other kinds of enemy
            SceneManager.Register(ScriptScene.Level, ScriptScene.Build); // the scripted level: triggers, conditions, actions, level systems, objectives
            GameResources.RegisterAll();
        }

        /// <summary>Starts a level the way the game does: the scene to load, then "Loading".</summary>
        public static void StartLevel(string _scene)
        {
            LoadLevelManager.sceneToLoad = _scene;
            LoadLevelManager.slotToLoad = string.Empty;
            SceneManager.LoadScene(Loading);
        }

        static void BuildLoading()
        {
            MasterScene.Persistent();
            var loader = Make("LoadLevel").AddComponent<LoadLevel>();
            loader.defaultLevel = "MainMenu";
            LoadingScene.Bar(loader);
            UiEffectsScene.Loading(); // the load screen, tips and hint
        }

        /// <summary>A new object with the given components, under _parent if one is given.</summary>
        public static GameObject Make(string _name, Transform _parent = null, params Type[] _components)
        {
            var go = new GameObject(_name, _components);
            if (_parent != null) go.transform.SetParent(_parent, false);
            return go;
        }
    }
}
