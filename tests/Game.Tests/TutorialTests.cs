using System;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The story level's tutorial: its restrictions hold while its prompts step with Next and Previous, and lift when they are dismissed.</summary>
    public class TutorialTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static void Run(Func<bool> _condition, int _frames)
        {
            for (int i = 0; i < _frames && _condition(); i++) EngineLoop.Step(Frame);
        }

        static void Click(string _button)
        {
            Assert.True(MenuCommands.Clickables().Exists(g => g.name == _button), _button + " is not offered");
            MenuCommands.Click(_button);
            EngineLoop.Step(Frame);
        }

        [Fact]
        public void TheEndTurnButtonAndSpitStayDisabledUntilThePromptsAreDismissedAndThePromptsStepWithNextAndPrevious()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(StoryScene.Level);
            Run(() => Tutorial.Instance == null || Tutorial.Instance.Current == null, 400);
            Click("Next");
            Assert.Equal("AbilityTutorial", Tutorial.Instance.Current.name);
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();

            // In Spit's reach of the guard, its key is refused and the end-turn button hidden while the prompts are up.
            Assert.False(HandleScreenOverlays.Instance.IsEndTurnButtonActive);
            WorldCommands.Select("Lifeform");
            Assert.True(Commands.Run(new[] { "move", "1", "1" }));
            EngineLoop.Run(60, Frame);
            UnitCommands.Ability("1", "Guard");
            EngineLoop.Run(60, Frame);
            Assert.Equal(3, guard.Health.Current.Value);

            Click("NEXT");
            Assert.Equal("EndTurnTutorial", Tutorial.Instance.Current.name);
            Click("PREVIOUS");
            Assert.Equal("AbilityTutorial", Tutorial.Instance.Current.name);
            Click("DISMISS");
            Run(() => Tutorial.Instance.Current == null, 5); // the queued end-turn prompt comes back
            Assert.Equal("EndTurnTutorial", Tutorial.Instance.Current.name);
            Assert.False(HandleScreenOverlays.Instance.IsEndTurnButtonActive);
            Click("DISMISS");
            EngineLoop.Step(Frame);
            Assert.Null(Tutorial.Instance.Current);
            Run(() => Cutscene.current != null, 90); // the crate's short cutscene, which the dismissal plays

            Assert.True(HandleScreenOverlays.Instance.IsEndTurnButtonActive);
            WorldCommands.Select("Lifeform");
            UnitCommands.Ability("1", "Guard");
            Run(() => guard.Health.Current.Value == 3, 120);
            Assert.Equal(2, guard.Health.Current.Value);
        }
    }
}
