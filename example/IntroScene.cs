using System;
using System.Collections.Generic;
using Solnelix;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The intro, the slideshow and the credits, as the editor wires them. The main menu's New Game
    /// asks for the intro (NewGameButton's playIntro); the first level's PlayIntroCheck plays it
    /// once: a movie (VideoPlayer on a blank movie of MovieLength seconds, with its CutsceneAudio;
    /// its screen's buttons pause, resume and skip it, and it pauses with the game's TimeManager),
    /// then the hunter's arrival (HunterIntro, driven by its clip's events: the typed caption, the
    /// lift's sound, doors and lights); a later start of the level skips it (onNotPlayed). The
    /// main menu's Gallery shows a slideshow (Slideshow with SlideshowButtons) that autoplays, and
    /// its Credits scroll (AutoScroller on the scrollbar, TextScroller on the text; E and Q change
    /// the speed) and end back at the menu. In the story level the scene camera is off while the
    /// intro cutscene plays (ToggleCameraDuringIntroMovie).
    /// </summary>
    public static class IntroScene
    {
        public const float MovieLength = 1f, CreditsTime = 4f;
        public const string HunterCaption = "Hunter unit deployed.";

        #region Main menu
        /// <summary>The main menu's part: New Game plays the intro; the Gallery and Credits buttons and their screens.</summary>
        public static void MainMenu(Transform _start, Transform _canvas)
        {
            _start.GetComponentInChildren<NewGameButton>(true).Set("playIntro", true);
            Gallery(_start, _canvas);
            Credits(_start, _canvas);
        }

        static GameObject MenuScreen(string _name, Transform _start, Transform _canvas)
        {
            GameObject screen = Scenes.Make(_name, _canvas, typeof(RectTransform));
            screen.SetActive(false);
            Wire.MenuButton(_name, _start, _name).onClick.AddListener(() => { _start.gameObject.SetActive(false); screen.SetActive(true); });
            Wire.MenuButton(_name + "Back", screen.transform, "Back").onClick.AddListener(() => { screen.SetActive(false); _start.gameObject.SetActive(true); });
            return screen;
        }

        /// <summary>A slideshow of three blank slides that autoplays (two seconds each, fading), with previous/next/play/pause buttons and the slide count.</summary>
        static void Gallery(Transform _start, Transform _canvas)
        {
            GameObject screen = MenuScreen("Gallery", _start, _canvas);
            var slides = new List<Slide>();
            for (int i = 0; i < 3; i++)
                slides.Add(new Slide { slideSprite = Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f)) });
            GameObject go = Scenes.Make("Slideshow", screen.transform, typeof(RectTransform));
            go.AddComponent<Slideshow>().Set("slides", slides).Set("autoplay", true).Set("displayTime", 2f).Set("transitionTime", 0.5f)
                .Set("onSlideChange", new UnityEvent()).Set("onPause", new UnityEvent()).Set("onResume", new UnityEvent());
            GameObject buttons = EngineLoop.NewPrefab("SlideshowButtons");
            buttons.AddComponent<RectTransform>();
            foreach (string name in new[] { "PREVIOUS_SLIDE", "NEXT_SLIDE", "PLAY", "PAUSE" })
                Wire.Button(name, buttons.transform);
            Wire.Add<Text>("SLIDETEXT", buttons.transform);
            var controls = go.AddComponent<SlideshowButtons>();
            controls.buttonsPrefab = buttons.GetComponent<RectTransform>();
            controls.buttonsParent = Wire.Add<RectTransform>("Controls", screen.transform);
        }

        /// <summary>The credits: the text scrolls up its scrollbar's view over CreditsTime seconds, then the menu loads again (UiEffectsScene wires the way out).</summary>
        static void Credits(Transform _start, Transform _canvas)
        {
            GameObject screen = MenuScreen("Credits", _start, _canvas);
            var bar = Wire.Add<Scrollbar>("CreditsScrollbar", screen.transform);
            bar.value = 1f;
            GameObject text = Scenes.Make("CreditsText", screen.transform, typeof(RectTransform));
            text.AddComponent<TextMeshProUGUI>().text = "Credits\nDesign, code, art and sound: the studio\nThanks for playing";
            var crawl = text.AddComponent<TextScroller>();
            crawl.scrollOnStart = true;
            crawl.maxScrollTime = CreditsTime;
            var scroller = screen.AddComponent<AutoScroller>();
            scroller.verticalScrollBar = bar;
            scroller.scrollDirection = AutoScroller.ScrollDirection.TopToBottom;
            scroller.scrollTime = CreditsTime;
            scroller.doScrolling = true;
            scroller.onScrollComplete = new UnityEvent();
            scroller.onScrollComplete.AddListener(() => Console.WriteLine("[credits] ended"));
        }
        #endregion

        #region Level
        /// <summary>The first level's intro: PlayIntroCheck plays the movie and the hunter's arrival, or switches them off.</summary>
        public static void Level(Transform _grid)
        {
            GameObject intro = Scenes.Make("Intro", _grid);
            intro.SetActive(false);
            var check = intro.AddComponent<PlayIntroCheck>();
            GameObject movie = Movie(intro.transform);
            Hunter(intro.transform, _grid);
            check.onPlayed = new UnityEvent();
            check.onPlayed.AddListener(() =>
            {
                Console.WriteLine("[intro] plays");
                movie.SetActive(true);
                movie.GetComponent<VideoPlayer>().PlayMovie();
                intro.GetComponent<Animation>().Play();
            });
            check.onNotPlayed = new UnityEvent();
            check.onNotPlayed.AddListener(() => { Console.WriteLine("[intro] not played (it plays once, after New Game)"); intro.SetActive(false); });
            intro.SetActive(true);
        }

        /// <summary>The movie screen: an Image whose material shows a blank movie, its VideoPlayer and its sound.</summary>
        static GameObject Movie(Transform _intro)
        {
            GameObject go = Scenes.Make("IntroMovie", _intro);
            go.SetActive(false);
            var material = new Material(Shader.Find("UI/Default")) { mainTexture = EngineLoop.NewMovie("IntroMovie", MovieLength) };
            go.AddComponent<Image>().material = material;
            var audio = go.AddComponent<CutsceneAudio>();
            audio.audLib = SoundScene.Library("intro_movie", MovieLength);
            audio.playOnAwake = audio.disableOnCompletion = false;
            var player = go.AddComponent<VideoPlayer>().Set("movieMaterialsList", new List<Material> { material }).Set("audioList", new List<AudioLibrary>());
            Wire.Button("SkipMovie", go.transform).onClick.AddListener(player.SkipMovie);
            Wire.Button("PauseMovie", go.transform).onClick.AddListener(player.PauseMovie);
            Wire.Button("ResumeMovie", go.transform).onClick.AddListener(player.ResumeMovie);
            return go;
        }

        /// <summary>
        /// The hunter's arrival: HunterIntro with the typed caption and the lift (its doors, its
        /// steam and lights, its sound), run by the intro's clip after the movie.
        /// </summary>
        static void Hunter(Transform _intro, Transform _grid)
        {
            var hunter = _intro.gameObject.AddComponent<HunterIntro>();
            var caption = Wire.Add<Text>("HunterCaption", _intro);
            caption.text = HunterCaption;
            hunter.typewriter = _intro.gameObject.AddComponent<TypewriterText>();
            hunter.typewriter.text = caption;
            hunter.typewriter.timeBetweenLetters = 0.02f;
            GameObject lift = Scenes.Make("Lift", _grid);
            lift.transform.position = new Vector3(TestLevelScene.Width, 0f, 1f);
            hunter.liftPosition = lift.transform;
            hunter.liftSound = SoundScene.Library("lift_arrive");
            hunter.liftControl = lift.AddComponent<LiftDoorControl>();
            hunter.liftControl.lowerDoors.Add(Scenes.Make("LiftDoor", lift.transform).transform);
            var effects = lift.AddComponent<LiftDoorEffects>();
            effects.systems = new List<ParticleSystem> { Wire.Add<ParticleSystem>("Steam", lift.transform) };
            effects.spinLights = new List<Light> { Wire.Add<Light>("SpinLight", lift.transform) };
            effects.spinTransforms = new List<Transform>();
            hunter.liftDoorEffects = new List<LiftDoorEffects> { effects };

            var clip = new AnimationClip { name = "HunterIntro", length = MovieLength + 2f };
            float t = MovieLength;
            foreach (string step in new[] { "ShowLights", "LiftSound", "StartSteam", "OpenLiftDoors", "ShowHunterText", "StopSteam", "HideLights" })
                clip.AddEvent(new AnimationEvent { time = t += 0.25f, functionName = step });
            var animation = _intro.gameObject.AddComponent<Animation>();
            animation.playAutomatically = false;
            animation.clip = clip;
        }

        /// <summary>The story level's part: the scene camera is off while the intro cutscene plays.</summary>
        public static void Story(Cutscene _cutscene)
        {
            var toggle = Scenes.Make("IntroMovieCamera", _cutscene.transform.parent).AddComponent<ToggleCameraDuringIntroMovie>();
            toggle.cutscene = _cutscene;
            PropsScene.Story(_cutscene); // the roof the cutscene takes off
            toggle.sceneCamera = Wire.Add<Camera>("SceneCamera", _cutscene.transform.parent); // the level's own camera (the main one stays on for the game's clicks)
        }
        #endregion

        #region Report
        static string last = "";

        /// <summary>Prints the movie's and the lift's state, the slideshow's slide, the credits' scroll and the scene camera, as they change.</summary>
        public static void Report()
        {
            var parts = new List<string>();
            foreach (VideoPlayer player in UnityEngine.Object.FindObjectsOfType<VideoPlayer>())
            {
                var movie = (MovieTexture)player.GetComponent<Image>().material.mainTexture;
                bool paused = (bool)typeof(VideoPlayer).GetField("moviePaused", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(player);
                parts.Add("[intro] movie " + (movie.isPlaying ? "playing" : paused ? "paused" : "stopped") + ", game cameras " + (CameraManager.Instance != null && CameraManager.Instance.GetComponentInChildren<Camera>().enabled ? "on" : "off"));
            }
            foreach (LiftDoorControl lift in UnityEngine.Object.FindObjectsOfType<LiftDoorControl>())
            {
                float height = Mathf.Round(lift.lowerDoors[0].position.y * 2f) / 2f;
                parts.Add("[intro] lift door at height " + (height == 0f ? 0f : height).ToString("0.0"));
            }
            foreach (AutoScroller credits in UnityEngine.Object.FindObjectsOfType<AutoScroller>())
                parts.Add("[credits] scroll " + credits.verticalScrollBar.value.ToString("0.0") + ", text at height " + (int)credits.GetComponentInChildren<TextScroller>().transform.position.y / 200 * 200);
            foreach (Slideshow slideshow in UnityEngine.Object.FindObjectsOfType<Slideshow>())
                parts.Add("[gallery] slide " + (slideshow.CurrentSlide + 1) + " of " + slideshow.SlideTotal + (slideshow.Paused ? ", paused" : ""));
            foreach (ToggleCameraDuringIntroMovie toggle in UnityEngine.Object.FindObjectsOfType<ToggleCameraDuringIntroMovie>())
                parts.Add("[camera] scene camera " + (toggle.sceneCamera.enabled ? "on" : "off"));
            string now = string.Join("\n", parts);
            if (now == last) return;
            foreach (string part in parts)
                if (!last.Contains(part)) Console.WriteLine(part);
            last = now;
        }
        #endregion
    }
}
