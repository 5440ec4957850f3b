using Solnelix;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The test level's checkpoint, as the level designer places it: a tile trigger in the far
    /// corner (tile 0,2) that the lifeform sets off when it steps there, with the CheckpointAction
    /// that then autosaves the level (once saving is allowed again); and, on the lose screen, the
    /// button that loads the mission's newest checkpoint (LoadLastSaveButton with a Checkpoint
    /// LoadLastSaveAction); and in the main menu the campaign's checkpoints (an autosave the first
    /// time the menu opens after a mission is won).
    /// </summary>
    public static class CheckpointScene
    {
        /// <summary>The checkpoint's tile: the corner across the room from the exit, off the other jobs' paths.</summary>
        public static readonly IntVector2 Tile = new IntVector2(0, TestLevelScene.Depth - 1);
        /// <summary>The checkpoint's name term (its text is the autosave's name after the autosave term).</summary>
        public const string Name = "checkpoints/test/corner";
        /// <summary>The name term of the campaign's checkpoint after a mission is won.</summary>
        public const string CampaignName = "checkpoints/campaign/mission_won";

        /// <summary>The level's part: the trigger on the checkpoint tile and its CheckpointAction.</summary>
        public static void Level(Transform _grid)
        {
            GameObject go = Scenes.Make("CheckpointTrigger", _grid, typeof(GridObject));
            go.transform.position = new Vector3(Tile.x, 0f, Tile.y);
            var reached = go.AddComponent<TileReachedTrigger>().Set("label", MissionScene.PlayerLabel);
            var checkpoint = go.AddComponent<CheckpointAction>().Set("checkpointName", Name);
            reached.onTriggered.AddListener(checkpoint.DoAction);
        }

        /// <summary>
        /// The main menu's part: a CampaignCheckpoint for each campaign mission, which autosaves the
        /// campaign the first time the menu opens after that mission was won.
        /// </summary>
        public static void MainMenu(Transform _parent)
        {
            GameObject go = Scenes.Make("CampaignCheckpoints", _parent);
            foreach (Mission mission in MainMenuScene.Campaign().missions)
                go.AddComponent<CampaignCheckpoint>().Set("missionIndex", mission.missionIndex).Set("checkpointName", CampaignName);
        }

        /// <summary>The Master scene's part: the lose screen's "Last Checkpoint" button.</summary>
        public static void Master()
        {
            GameObject ui = Object.FindObjectOfType<LoseScreen>().ui;
            Button button = Wire.MenuButton("LastCheckpoint", ui.transform, "Last Checkpoint");
            // The button's own object holds the action it runs (LoadLastSaveButton finds it there).
            button.gameObject.AddComponent<LoadLastSaveAction>().Set("saveType", LoadLastSaveAction.SaveType.Checkpoint);
            button.onClick.AddListener(button.gameObject.AddComponent<LoadLastSaveButton>().LoadLastSave);
        }
    }
}
