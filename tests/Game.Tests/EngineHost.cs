using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts each test on a clean engine with its own data folder, as the example starts the game.</summary>
    public abstract class EngineHost : IDisposable
    {
        protected EngineHost()
        {
            EngineLoop.Reset();
            PlayIntroCheck.playIntro = false; // the game's static, kept for a program's run
            Example.CampaignMenuScene.newGame = false;
            Debug.printToConsole = false;
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            // The game reads its save folder from the data folder once (as a program starts); each test has its own.
            Solnelix.Saving.SaveManager.folderPath = Application.persistentDataPath + "/Slots";
            Solnelix.Saving.SaveManager.slotPath = Solnelix.Saving.SaveManager.folderPath + "/";
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }
    }
}
