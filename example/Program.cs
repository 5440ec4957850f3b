// The start: a console host that plays the engine's part. It registers the scenes the game loads,
// loads the first one, runs the frame loop and turns typed lines into the stand-in's input.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    public static class Program
    {
        const float FrameTime = 1f / 30f;

        public static int Main(string[] _args)
        {
            // The player's data (options, saves, campaign progress) lives in one folder, which
            // "--data DIR" chooses; it outlives the run, as a player's does.
            int data = Array.IndexOf(_args, "--data");
            Application.persistentDataPath = data >= 0 && data + 1 < _args.Length ? _args[data + 1] : Path.Combine(Path.GetTempPath(), "game-example");
            Scenes.RegisterAll();
            SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[scene] loaded " + scene.name + " (" + mode + ")");
            EngineLoop.FrameEnded += Report.Frame;
            EngineLoop.FrameEnded += MenuCommands.PrintChangedTexts;
            EngineLoop.FrameEnded += MissionScene.Report;
            EngineLoop.FrameEnded += OptionsCommands.Report;
            EngineLoop.FrameEnded += StoryScene.Report;
            EngineLoop.FrameEnded += StoryParts.Report; // bubbles, tutorial, tooltips, HUD pieces, pause menu
            EngineLoop.FrameEnded += CameraCommands.Report;
            EngineLoop.FrameEnded += AchievementCommands.Report;
            EngineLoop.FrameEnded += LoadingScene.Report;
            EngineLoop.FrameEnded += TimeCommands.Report;
            EngineLoop.FrameEnded += DebugCommands.Report;
            EngineLoop.FrameEnded += GfxScene.Report;
            EngineLoop.FrameEnded += SenseReport.Frame;
            EngineLoop.FrameEnded += SolnelixPartsScene.Report;
            EngineLoop.FrameEnded += ScriptScene.Report;
            EngineLoop.FrameEnded += ScriptScene.MoreReport;
            EngineLoop.FrameEnded += CombatCommands.Report;
            EngineLoop.FrameEnded += SoundScene.Report;
            EngineLoop.FrameEnded += IntroScene.Report;
            EngineLoop.FrameEnded += VRScene.Report;
            EngineLoop.FrameEnded += CameraExtrasScene.Report;
            EngineLoop.FrameEnded += PropsScene.Report;
            EngineLoop.FrameEnded += LevelHelpersScene.Report;
            EngineLoop.FrameEnded += UiEffectsScene.Report;
            EngineLoop.FrameEnded += VisualsScene.Report;
            UnityEngine.VR.VRSettings.enabled = Array.IndexOf(_args, "--vr") >= 0; // the engine's setting with a headset present
            // The game starts at its first scene; "--level [NAME]" starts a level directly instead.
            int level = Array.IndexOf(_args, "--level");
            if (level >= 0) Scenes.StartLevel(level + 1 < _args.Length && !_args[level + 1].StartsWith("--") ? _args[level + 1] : Scenes.TestLevel);
            else SceneManager.LoadScene(Scenes.First);
            EngineLoop.Step(FrameTime);

            Console.WriteLine("Type a command (help lists them).");
            string line;
            while (!Application.hasQuit && (line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0) continue;
                if (!Commands.Run(words)) Console.WriteLine("Unknown command: " + line.Trim() + " (help lists them)");
                EngineLoop.Step(FrameTime);
            }
            Console.WriteLine("[quit]");
            return 0;
        }
    }
}
