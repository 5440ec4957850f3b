using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The campaign's progress pieces, as the editor sets them up: the play timer kept across
    /// scenes (PlayTimer adding to its PlayTime prefab, which saves carry and slots show), the win
    /// screen's Next Mission button (LoadNextLevelButton), and in the test level a ParTurnsTrigger
    /// that completes an achievement when the mission is won within its par turns.
    /// </summary>
    public static class MissionProgressScene
    {
        public const string ParAchievement = "WITHIN_PAR";
        static PlayTime playTime;

        /// <summary>The PlayTimer singleton with its PlayTime prefab (a [GameSavePrefab], in the PrefabCache); once.</summary>
        public static void PlayTimer()
        {
            if (playTime == null)
            {
                playTime = EngineLoop.NewPrefab("PlayTime").AddComponent<PlayTime>();
                SaveLoadScene.Prefab(playTime.gameObject);
            }
            if (Singleton.GetSingletonOfType<global::PlayTimer>() != null) return;
            GameObject go = Scenes.Make("PlayTimer");
            go.SetActive(false);
            var timer = go.AddComponent<global::PlayTimer>().Set("playTime", playTime);
            go.AddComponent<Singleton>().Set("singletonType", timer);
            go.SetActive(true);
        }

        /// <summary>The win screen's Next Mission: loads the mission the won one unlocks (off when it unlocks none).</summary>
        public static void NextMission(Transform _winUI)
        {
            Button next = Wire.MenuButton("NextMission", _winUI, "Next Mission");
            next.onClick.AddListener(next.gameObject.AddComponent<LoadNextLevelButton>().LoadNextLevel);
        }

        /// <summary>The level's par-turns trigger: won within par, the achievement is completed.</summary>
        public static void ParTurns(Transform _parent)
        {
            GameObject go = Scenes.Make("ParTurnsAchievement", _parent);
            var complete = go.AddComponent<AchievementCompleteAction>().Set("achievementKey", ParAchievement);
            go.AddComponent<ParTurnsTrigger>().onTriggered.AddListener(complete.DoAction);
        }
    }
}
