using System;
using System.Collections.Generic;
using Game;
using Game.Abilities;
using Game.Abilities.Effects;
using Solnelix;
using UnityEngine;
using UnityEngine.Audio;

namespace Example
{
    /// <summary>
    /// The game's sound as the editor sets it up: audio libraries (one blank clip each, made with
    /// AudioClip.Create: no sound data ships with the project), the music manager in Master, and in
    /// the test level the level's music and ambience (LevelAudio, which also fades the mixer to its
    /// game mix), the units' voices (EntityAudio), the door's sounds (DoorAudio), the objectives'
    /// sounds (UIObjectiveSounds), a vent's hum (AudioPlayer), a generator (EnvironmentAudio), the
    /// spit ability's sound (AudioEffect) and the noise it makes for hearing (AudioWavesEffect), the
    /// units' footsteps and moving sound (FootstepManager, Mec_MovementAudio on the walk state), and
    /// a sting the checkpoint tile plays (PlayAudioAction).
    /// Report prints each sound that starts and each change of the mixer's state.
    /// </summary>
    public static class SoundScene
    {
        /// <summary>The mixer's states (snapshots) that the game transitions between; the first is where it starts.</summary>
        public static readonly string[] MixerStates = { "Snapshot", "SkipCutscene", "GameOver", "VideoCutscene" };

        /// <summary>A library of one blank clip of _seconds (an asset: a prefab), named as its clip.</summary>
        public static AudioLibrary Library(string _name, float _seconds = 1f, bool _loop = false)
        {
            var library = EngineLoop.NewPrefab(_name).AddComponent<AudioLibrary>();
            library.name = _name;
            library.clips.Add(AudioClip.Create(_name, (int)(_seconds * 44100), 1, 44100, false));
            library.loopSound = _loop ? AudioLibrary.LoopType.Yes : AudioLibrary.LoopType.No;
            return library;
        }

        /// <summary>Master's part: the background music manager, the objectives' and the upgrade buttons' sounds.</summary>
        public static void Master(Transform _managers)
        {
            Scenes.Make("BackgroundMusicManager", _managers, typeof(BackgroundMusicManager));
            ObjectiveSounds();
            // The upgrade buttons' purchase sound gets its clip.
            AudioLibrary purchase = UnityEngine.Object.FindObjectOfType<HUD>().unitCard.upgradeButtonPrefab.GetComponent<BiomassUpgradeButton>().audLib;
            if (purchase != null && purchase.clips.Count == 0)
            {
                purchase.name = "upgrade_bought";
                purchase.clips.Add(AudioClip.Create(purchase.name, 44100, 1, 44100, false));
            }
        }

        /// <summary>The level's music and ambience, the units' and the door's sounds, the objectives' sounds, and the level's sound objects.</summary>
        public static void Level(Transform _grid)
        {
            var level = Wire.Add<LevelAudio>("LevelAudio", _grid);
            level.backgroundMusicLibrary = Library("music_level", 60f, true);
            level.backgroundMusicLibrary.musicSFX = AudioLibrary.MusicSFX.Music;
            level.backgroundMusicLibrary.is3D = false;
            level.ambiences = new List<AudioLibrary> { Library("ambience_lab", 30f, true) };
            level.doMixerTransition = true;

            foreach (Entity unit in _grid.GetComponentsInChildren<Entity>())
                Voice(unit);
            foreach (DoorAudio door in _grid.GetComponentsInChildren<DoorAudio>())
            {
                door.openLib = Library("door_open");
                door.closeLib = Library("door_close");
            }

            // A vent's hum from the start of the game, and a generator in the room.
            var hum = Scenes.Make("VentHum", _grid, typeof(GridObject));
            hum.transform.position = new Vector3(TestLevelScene.Width - 1, 0f, 0f);
            hum.SetActive(false);
            hum.AddComponent<AudioPlayer>().Set("library", Library("vent_hum", 20f, true)).Set("playOnGameStart", true).Set("loop", true);
            hum.SetActive(true);
            var generator = Wire.Add<EnvironmentAudio>("Generator", _grid);
            generator.audioLib = Library("generator", 20f, true);
            generator.playOnAwake = true;

            // The checkpoint tile plays a sting when the lifeform reaches it.
            GameObject checkpoint = _grid.Find("CheckpointTrigger").gameObject;
            var sting = checkpoint.AddComponent<PlayAudioAction>();
            sting.audioLibrary = Library("checkpoint_sting");
            checkpoint.GetComponent<TileReachedTrigger>().onTriggered.AddListener(sting.DoAction);
        }

        /// <summary>A unit's voice: selected, move and attack confirmations, hurt, impact and death; the lifeform's spit has its sound.</summary>
        static void Voice(Entity _unit)
        {
            string n = _unit.name.ToLowerInvariant();
            _unit.GetComponent<EntityAudio>().Set("unitSelectedLibrary", Library(n + "_selected")).Set("unitMoveConfirmLibrary", Library(n + "_move"))
                .Set("unitAttackConfirmLibrary", Library(n + "_attack")).Set("unitHurtLibrary", Library(n + "_hurt"))
                .Set("unitImpactLibrary", Library(n + "_impact", 0.5f)).Set("unitDeathLibrary", Library(n + "_death", 2f))
                .Set("footstepManager", Footsteps());
            foreach (Ability ability in _unit.GetComponent<EntityAbilities>().StartingAbilities)
            {
                if (ability.GetComponent<DamageEffect>() == null || ability.GetComponent<AudioEffect>() != null) continue;
                var atTarget = new AoEConfig(TargetType.PickTarget, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive | TargetConfig.EffectTargetTypes.IsDead, AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, false, false);
                ability.gameObject.AddComponent<AudioEffect>().Set("library", Library(ability.name + "_sound")).Set("aoeConfig", atTarget);
                // The splash is a noise the other side can hear (AudioWavesEffect: a sound of range kind Range2 where it lands).
                ability.gameObject.AddComponent<AudioWavesEffect>().Set("aoeConfig", atTarget).Set("showPreview", false);
            }
        }

        /// <summary>A unit's walk: a looping clip of two steps, each calling the animator's Mec_DoFootstep (EntityAudio's footstep manager plays it).</summary>
        public static AnimationClip WalkClip()
        {
            var clip = new AnimationClip { name = "Walk", length = 0.6f, wrapMode = WrapMode.Loop };
            clip.AddEvent(new AnimationEvent { time = 0.15f, functionName = "Mec_DoFootstep", stringParameter = "" });
            clip.AddEvent(new AnimationEvent { time = 0.45f, functionName = "Mec_DoFootstep", stringParameter = "" });
            return clip;
        }

        /// <summary>The walk state's moving sound: a loop that fades in while the unit walks (Mec_MovementAudio).</summary>
        public static StateMachineBehaviour MovementAudio()
        {
            var audio = ScriptableObject.CreateInstance<Mec_MovementAudio>();
            audio.movementAudLib = Library("movement_loop", 10f, true);
            audio.volIncreasePerSec = 1f;
            return audio;
        }

        /// <summary>A footstep manager: one step sound on the rooms' floor.</summary>
        static FootstepManager Footsteps()
        {
            var manager = EngineLoop.NewPrefab("FootstepManager").AddComponent<FootstepManager>();
            manager.Footsteps = new List<FootstepConfig> { new FootstepConfig { material = default(TileMaterials.Materials), restriction = new List<string>(), audioLibrary = Library("footstep", 0.3f) } };
            return manager;
        }

        /// <summary>The objective rows' sounds: revealed, updated, completed and failed.</summary>
        static void ObjectiveSounds()
        {
            foreach (ObjectiveText text in UnityEngine.Object.FindObjectsOfType<ObjectiveText>())
            {
                var prefab = (GameObject)typeof(ObjectiveText).GetField("objectiveUIObject", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(text);
                foreach (ObjectiveUI row in prefab.GetComponentsInChildren<ObjectiveUI>(true))
                {
                    if (row.GetComponent<UIObjectiveSounds>() != null) continue;
                    row.gameObject.AddComponent<UIObjectiveSounds>().Set("revealSound", Library("objective_reveal")).Set("updateSound", Library("objective_update"))
                        .Set("completeSound", Library("objective_complete")).Set("failSound", Library("objective_fail"));
                }
            }
        }

        static HashSet<AudioSource> playing = new HashSet<AudioSource>();
        static AudioMixerSnapshot lastState;
        static bool listenerPaused;

        /// <summary>Prints each sound that starts (the clip and where it plays), the listener's pause and each change of the game's mixer state.</summary>
        public static void Report()
        {
            var now = new HashSet<AudioSource>();
            foreach (AudioSource source in UnityEngine.Object.FindObjectsOfType<AudioSource>())
            {
                if (!source.isPlaying) continue;
                now.Add(source);
                if (!playing.Contains(source))
                {
                    Transform parent = source.transform.parent;
                    Console.WriteLine("[sound] " + source.clip.name + (source.loop ? " (looping)" : "") + " from " + (parent != null ? parent.name : source.name));
                }
            }
            playing = now;
            if (AudioListener.pause != listenerPaused) Console.WriteLine("[sound] listener " + ((listenerPaused = AudioListener.pause) ? "paused: every sound holds" : "unpaused: sounds go on"));
            AudioMixer mixer = SFXAudioManager.Instance != null ? SFXAudioManager.Instance.audioMixer : null;
            if (mixer == null) return;
            var state = (AudioMixerSnapshot)typeof(AudioMixer).GetField("current", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(mixer);
            if (state == lastState) return;
            lastState = state;
            Console.WriteLine("[mixer] " + mixer.name + " state " + (state != null ? state.name : "none"));
        }
    }
}
