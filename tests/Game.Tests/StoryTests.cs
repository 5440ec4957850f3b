using System;
using Example;
using GameCutscene.UI;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// The story level's scripted pieces: the opening cutscene (its timeline's events, the HUD and
    /// input held while it plays, the skip key), the PA's opening message from the dialogue file,
    /// and the tutorial prompt that its Next button closes.
    /// </summary>
    public class StoryTests : EngineHost
    {
        const float Frame = 1f / 30f;

        /// <summary>Starts the story level and steps until its opening cutscene plays.</summary>
        static Cutscene StartStoryLevel()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(StoryScene.Level);
            Run(() => Cutscene.current == null, 120);
            Assert.NotNull(Cutscene.current);
            return Cutscene.current;
        }

        /// <summary>Steps frames while _condition holds, at most _frames; returns the frames stepped.</summary>
        static int Run(Func<bool> _condition, int _frames, Action _eachFrame = null)
        {
            int frames = 0;
            for (; frames < _frames && _condition(); frames++)
            {
                EngineLoop.Step(Frame);
                _eachFrame?.Invoke();
            }
            return frames;
        }

        static GameObject Alarm(Cutscene _cutscene)
        {
            return _cutscene.transform.Find("AlarmLight").gameObject;
        }

        [Fact]
        public void TheOpeningCutscenePlaysItsTimelineEventsWhileTheHudAndInputAreHeldThenThePlayersTurnGoesOn()
        {
            Cutscene cutscene = StartStoryLevel();
            Assert.Equal(StoryScene.CutsceneName, cutscene.CutsceneName);
            Assert.True(CutsceneManager.Instance.CutscenePlaying);
            Assert.True(SkipCutsceneText.Instance.gameObject.activeSelf);
            Assert.False(HandleScreenOverlays.Instance.IsEndTurnButtonActive);
            Assert.False(Alarm(cutscene).activeSelf);

            // The end-turn key and a click on the lifeform do nothing while it plays.
            Input.Tap(KeyCode.Return);
            WorldCommands.Select("Lifeform");
            Assert.Null(Solnelix.FindInteractableObjects.Instance.Selectable);

            bool focusedOnGuard = false;
            int frames = Run(() => cutscene.IsPlaying, 150,
                () => focusedOnGuard |= FocusPointCam.Instance.Current != null && FocusPointCam.Instance.Current.FocusTargetTransform.name == "Guard");

            // Its clip ran to its end (the frames stepped before this point count too), and both events fired through CutsceneEvents.
            Assert.InRange(frames, StoryScene.TimelineLength / Frame - 10, StoryScene.TimelineLength / Frame + 5);
            Assert.True(cutscene.SceneComplete);
            Assert.True(focusedOnGuard);
            Assert.True(Alarm(cutscene).activeSelf);
            Assert.Null(Cutscene.current);
            Assert.False(SkipCutsceneText.Instance.gameObject.activeSelf);
            Assert.True(HandleScreenOverlays.Instance.IsEndTurnButtonActive);
            Assert.Equal(TurnManager.TurnType.Alien, TurnManager.Instance.CurrentTurn);
            Assert.Equal(1, TurnManager.Instance.TurnCount); // the key pressed during it was not kept
            Assert.Equal(0f, FadePanel.Instance.GetComponent<UnityEngine.UI.Image>().color.a); // the tutorial mission is faded in
        }

        [Fact]
        public void TheSkipKeyFastForwardsTheCutsceneToItsEndWithItsEventsStillDone()
        {
            Cutscene cutscene = StartStoryLevel();
            EngineLoop.Step(Frame);
            Assert.False(Alarm(cutscene).activeSelf);

            Input.Tap(SkipCutsceneText.Instance.SkipButton);
            EngineLoop.Step(Frame);
            Assert.True(cutscene.Skipping);
            int frames = Run(() => cutscene.IsPlaying, 150);

            // A half second fade, then the rest at the skip speed: well short of the clip's length.
            Assert.True(frames < StoryScene.TimelineLength / Frame / 2, "the skipped cutscene took " + frames + " frames");
            Assert.True(cutscene.SceneComplete);
            Assert.True(Alarm(cutscene).activeSelf);
            EngineLoop.Run(2, Frame);
            Assert.Equal(1f, Time.timeScale);
            Assert.True(HandleScreenOverlays.Instance.IsEndTurnButtonActive);
        }

        [Fact]
        public void EscapeDuringTheCutscenePausesItNotTheGameAndNeitherSkipNorTimeMoveItUntilEscapeResumesIt()
        {
            Cutscene cutscene = StartStoryLevel();
            Input.Tap(KeyCode.Escape);
            EngineLoop.Run(2, Frame);

            Assert.True(CutscenePauseOverlay.Instance.gameObject.activeSelf);
            Assert.False(SkipCutsceneText.Instance.gameObject.activeSelf);
            Assert.False(PauseMenu.Instance.IsPauseMenuActive);
            Input.Tap(SkipCutsceneText.Instance.SkipButton);
            EngineLoop.Run(90, Frame); // longer than the whole timeline
            Assert.True(cutscene.IsPlaying);
            Assert.False(cutscene.Skipping);
            Assert.False(Alarm(cutscene).activeSelf);

            Input.Tap(KeyCode.Escape);
            EngineLoop.Step(Frame);
            Assert.False(CutscenePauseOverlay.Instance.gameObject.activeSelf);
            Assert.True(SkipCutsceneText.Instance.gameObject.activeSelf);
            Run(() => cutscene.IsPlaying, 90);
            Assert.True(cutscene.SceneComplete);
            Assert.True(Alarm(cutscene).activeSelf);
            Assert.False(PauseMenu.Instance.IsPauseMenuActive);
        }

        [Fact]
        public void ThePAAnnouncesTheOpeningMessageOfTheDialogueFile()
        {
            StartStoryLevel();
            TMPro.TextMeshProUGUI text = Announcements.Instance.GetComponent<TMPro.TextMeshProUGUI>();

            // It slides in, then types the line letter by letter.
            Run(() => !text.text.StartsWith(StoryScene.OpeningLine), 240);

            Assert.StartsWith(StoryScene.OpeningLine, text.text);
            Assert.True(Announcements.Instance.IsPAOnScreen);
            Assert.True(PASystem.Instance.GetComponentInChildren<PAPersonality>(true).gameObject.activeSelf); // the PA man's portrait
        }

        [Fact]
        public void APAMessageWithASpeedOfNoughtTypesToItsEndAndAnInterruptClearsAMessageHeldForTheOtherTurn()
        {
            StartStoryLevel();
            Announcements pa = Announcements.Instance;
            TMPro.TextMeshProUGUI text = pa.GetComponent<TMPro.TextMeshProUGUI>();
            Run(() => pa.PAMessageList.Count == 0, 240);
            MessageCommand opening = pa.PAMessageList[0];

            // A speed code of 0 keeps the speed the line had.
            pa.AddPAMessage(new MessageCommand { data = "Stay <speed=0>calm.", actorName = opening.actorName, pool = opening.pool });
            Run(() => pa.IsAnnouncementShowing || pa.IsPAOnScreen, 900);
            Assert.StartsWith("Stay calm.", text.text);
            Assert.False(pa.IsPAOnScreen);

            // A message for the human side waits through the alien turn; an interrupt clears it.
            pa.AddPAMessage(new MessageCommand { data = "Later.", actorName = opening.actorName, pool = new DialoguePool { turnType = TurnManager.TurnType.Human } });
            EngineLoop.Run(30, Frame);
            Assert.True(pa.IsAnnouncementShowing);
            DialogueSystem.Instance.StartCoroutine(DialogueSystem.Instance.InterruptCurrentCommands());
            Run(() => pa.IsAnnouncementShowing, 60);
            Assert.False(pa.IsAnnouncementShowing);
        }

        [Fact]
        public void TheTutorialPromptWaitsForTheCutsceneHoldsTheEndTurnKeyAndItsNextButtonClosesIt()
        {
            Cutscene cutscene = StartStoryLevel();
            Run(() => cutscene.IsPlaying, 150, () => Assert.Null(Tutorial.Instance.Current));
            Run(() => Tutorial.Instance.Current == null, 60);

            Assert.NotNull(Tutorial.Instance.Current);
            Assert.True(Tutorial.Instance.parent.activeInHierarchy);
            Assert.Equal(StoryScene.TutorialText, Tutorial.Instance.parent.GetComponentInChildren<UnityEngine.UI.Text>().text);
            Input.Tap(KeyCode.Return);
            EngineLoop.Run(5, Frame);
            Assert.Equal(1, TurnManager.Instance.TurnCount);

            Assert.Contains(MenuCommands.Clickables(), g => g.name == "Next");
            MenuCommands.Click("Next");
            EngineLoop.Step(Frame);

            // The prompt is closed; the tutorial's next prompts follow it (TutorialTests).
            Assert.False(Tutorial.Instance.parent.GetComponentInChildren<UnityEngine.UI.Text>(true).gameObject.activeSelf);
            Assert.Equal("AbilityTutorial", Tutorial.Instance.Current.name);
        }
    }
}
