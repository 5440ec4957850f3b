using System;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Units' speech: a dialogue in the story's cutscene shows the guard's bubble, hides it, and fires its begin and complete triggers.</summary>
    public class DialogueTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static void Run(Func<bool> _condition, int _frames)
        {
            for (int i = 0; i < _frames && _condition(); i++) EngineLoop.Step(Frame);
        }

        [Fact]
        public void TheCutscenesTalkShowsTheGuardsBubbleHidesItAndItsTriggersFire()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(StoryScene.Level);
            Run(() => GameObject.Find("Guard") == null || GameObject.Find("Guard").GetComponentInChildren<SpeechBubbles>() == null, 120);
            SpeechBubbles bubble = GameObject.Find("Guard").GetComponentInChildren<SpeechBubbles>();
            DialogueAction talk = GameObject.Find("GuardTalk").GetComponent<DialogueAction>();
            GameObject spotlight = talk.transform.parent.Find("GuardSpotlight").gameObject;
            Assert.False(spotlight.activeSelf);

            Run(() => !bubble.child.activeSelf, 150);
            Assert.Equal(LocaliseUtil.GetTerm(DialogueScene.TalkTerm), bubble.tmpText.text);
            Assert.Equal("Did you hear that? Something is loose on this deck.", bubble.tmpText.text);
            EngineLoop.Step(Frame);
            Assert.True(spotlight.activeSelf); // the begin trigger

            // The talk's hide command takes the bubble down after its wait; its complete trigger
            // then has the guard say the next line of its message list.
            Run(() => bubble.child.activeSelf, 150);
            Assert.False(bubble.child.activeSelf);
            Run(() => !bubble.child.activeSelf, 30);
            Assert.True(talk.DialogueFinished);
            Assert.Equal(LocaliseUtil.GetTerm(DialogueScene.MutterTerm), bubble.tmpText.text);
            Run(() => bubble.child.activeSelf, 120);
            Assert.False(bubble.child.activeSelf);
        }
    }
}
