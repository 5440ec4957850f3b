using System;
using System.Collections.Generic;
using Game.Abilities;
using Game.Abilities.Effects;
using Game.Abilities.Triggers;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// Units' speech, as the editor wires it. In "Master": a second dialogue file with the guard's
    /// lines (a talk with actor lines and a hide for the story's cutscene, the barks its patrol,
    /// EntitySpeech and a SpeechEffect ask for, and the lines of a UnitMessageList). In the story
    /// level: a DialogueAction in the opening cutscene that plays the talk with the guard as its
    /// actor, a DialogueBeginTrigger that switches the cutscene's spotlight on, a
    /// DialogueCompleteTrigger that has the guard say the next line of its UnitMessageList, and on
    /// the guard EntitySpeech, a reaction ability whose SpeechEffect shouts when it is hit, and a
    /// SimlishManager that its lines' emotions pick the voice from.
    /// </summary>
    public static class DialogueScene
    {
        public const string TalkTitle = "GuardTalk";
        /// <summary>The lines' terms (the dialogue file names terms; stubs/I2/terms.tsv words them).</summary>
        public const string TalkTerm = "dialogue/guard/talk", MutterTerm = "dialogue/guard/mutter", HitTerm = "dialogue/guard/hit", PatrolTerm = "dialogue/guard/patrol";

        /// <summary>
        /// Pools whose lines are spoken by Actor0 (the unit that says them); unique="false" ones
        /// repeat. The talk plays in the player's turn (the cutscene's), which its begin trigger waits for.
        /// </summary>
        public static readonly string DialogueXml =
            "<dialogue>" +
            "<pool category=\"" + TalkTitle + "\" turnAllowed=\"Alien\"><variation title=\"talk\">" +
            "<line actor=\"Actor0\" emotion=\"worried\">" + TalkTerm + "</line><wait>3</wait><hide actor=\"Actor0\"/>" +
            "</variation></pool>" +
            Bark("GuardMutters", MutterTerm, true) + Bark("GuardHit", HitTerm, false) + Bark("PatrolPointReached", PatrolTerm, false) +
            Bark("AlienSpotted", "dialogue/guard/spotted", true) + Bark("NearbyAlien", "dialogue/guard/nearby", true) +
            Bark("FoundCorpse", "dialogue/guard/corpse", true) + Bark("Dying", "dialogue/guard/dying", true) +
            "</dialogue>";

        /// <summary>A pool of one line that stays up two seconds.</summary>
        static string Bark(string _category, string _term, bool _unique)
        {
            return "<pool category=\"" + _category + "\"><variation title=\"" + _category + "\" unique=\"" + (_unique ? "true" : "false") + "\">"
                + "<line actor=\"Actor0\" delay=\"2\">" + _term + "</line></variation></pool>";
        }

        /// <summary>The units' dialogue file, beside the story's in the DialogueSystem.</summary>
        public static void Master(Transform _managers)
        {
            _managers.GetComponentInChildren<DialogueSystem>().textAssets.Add(new TextAsset(DialogueXml) { name = "Dialogue_Units" });
        }

        /// <summary>The story level's speech: the cutscene's talk and its triggers, and what the guard carries; returns the guard's shout.</summary>
        public static Ability Level(Cutscene _cutscene, Entity _guard)
        {
            var talk = Wire.Add<DialogueAction>("GuardTalk", _cutscene.transform);
            talk.Set("entities", new List<Entity> { _guard }).Set("dialogueTitle", TalkTitle);
            GameObject spotlight = Scenes.Make("GuardSpotlight", _cutscene.transform, typeof(Light));
            spotlight.SetActive(false);
            var begins = Wire.Add<DialogueBeginTrigger>("OnTalkBegins", talk.transform);
            begins.dialogueAction = talk;
            begins.onTriggered.AddListener(() => spotlight.SetActive(true));
            var mutters = _guard.gameObject.AddComponent<UnitMessageList>();
            mutters.Set("entity", _guard);
            mutters.messages.Add("GuardMutters");
            var ends = Wire.Add<DialogueCompleteTrigger>("OnTalkComplete", talk.transform);
            ends.dialogueAction = talk;
            ends.onTriggered.AddListener(mutters.SayNextMessage);

            _guard.gameObject.AddComponent<Game.EntitySpeech>();
            var abilities = _guard.GetComponent<EntityAbilities>();
            var starting = (List<Ability>)typeof(EntityAbilities).GetField("startingAbilities", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(abilities);
            Ability shout = Shout();
            starting.Add(shout);
            var simlish = EngineLoop.NewPrefab("SimlishManager_Guard").AddComponent<SimlishManager>();
            simlish.emotions.Add(new SimlishConfig { emotion = "worried", library = EngineLoop.NewPrefab("Simlish_Worried").AddComponent<AudioLibrary>() });
            _guard.GetComponent<EntityAudio>().Set("simlishManager", simlish);
            return shout;
        }

        /// <summary>The guard's shout when hit: a triggered ability (OnBeingHitTrigger) whose SpeechEffect says a GuardHit line.</summary>
        static Ability Shout()
        {
            GameObject prefab = EngineLoop.NewPrefab("abl_triggered_shout");
            var ability = prefab.AddComponent<Ability>();
            ability.Set("abilityType", AbilityType.Triggered).Set("displayName", "Shout")
                .Set("displayOnAbilityBar", false).Set("shouldDisplayInPassives", false).Set("cameraPan", false);
            prefab.AddComponent<OnBeingHitTrigger>().Set("targetTypes", new TargetConfig(TargetConfig.EffectTargetTypes.User));
            var speech = prefab.AddComponent<SpeechEffect>();
            speech.speechTitle = "GuardHit";
            speech.Set("aoeConfig", new AoEConfig(TargetType.User, TargetConfig.EffectTargetTypes.User, AoEConfig.AoEArea.Circle, 0f, new Solnelix.IntVector2(1, 1), 0f, true, true));
            return ability;
        }

        #region Report
        static readonly Dictionary<SpeechBubbles, bool> lastShown = new Dictionary<SpeechBubbles, bool>();

        /// <summary>Prints a unit's speech bubble as it shows (with its text) and hides.</summary>
        public static void Report()
        {
            foreach (SpeechBubbles bubble in UnityEngine.Object.FindObjectsOfType<SpeechBubbles>())
            {
                if (bubble.child == null) continue;
                bool shown = bubble.child.activeSelf;
                lastShown.TryGetValue(bubble, out bool was);
                if (shown == was) continue;
                lastShown[bubble] = shown;
                Entity speaker = bubble.GetComponentInParent<Entity>();
                string who = speaker != null ? speaker.name : bubble.name;
                Console.WriteLine("[bubble] " + who + (shown ? " says: \"" + bubble.tmpText.text + "\"" : "'s bubble hidden"));
            }
            foreach (SpeechBubbles gone in new List<SpeechBubbles>(lastShown.Keys).FindAll(b => b == null)) lastShown.Remove(gone);
        }
        #endregion
    }
}
