using System;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The cutscenes' parts beyond their timeline, as the editor wires them. In "Master": the black
    /// bars (BlackBarsController and a BlackBar at the top and bottom of the HUD), which slide in
    /// when a cutscene starts and out when it finishes. In the story level, the opening cutscene's
    /// timeline also follows a shot with the cutscene camera (the Begin / End camera override
    /// events and the cutscene's camera override), pulses a highlight on the lifeform (a
    /// CutsceneHighlight its Broadcast events start and stop) and switches on the alarm's sound
    /// (CutsceneAudio); and once the tutorial's prompts are dismissed, AlterCutsceneObjects puts a
    /// supply crate on a free tile and PlayCutsceneByName plays a short cutscene that looks at it.
    /// </summary>
    public static class CutsceneScene
    {
        public const string CrateCutscene = "Supplies";
        public const float OverrideStart = 0.4f, OverrideEnd = 1.4f, HighlightStart = 0.6f, HighlightEnd = 1.6f;

        #region Master
        public static void Master(Transform _hud, Transform _managers)
        {
            var bars = Wire.Add<BlackBarsController>("BlackBars", _hud);
            foreach (BlackBar.Positioning position in new[] { BlackBar.Positioning.Top, BlackBar.Positioning.Bottom })
            {
                var bar = Wire.Add<RectTransform>("BlackBar" + position, bars.transform).gameObject.AddComponent<BlackBar>();
                bar.gameObject.AddComponent<Image>().color = Color.black;
                bar.positioning = position;
                bar.lerpTime = 0.5f;
            }
            var manager = _managers.GetComponentInChildren<CutsceneManager>();
            manager.onCutsceneStart.AddListener(bars.ShowBars);
            manager.onCutsceneFinish.AddListener(bars.HideBars);
        }
        #endregion

        #region Level
        /// <summary>The opening cutscene's camera shot, highlight and sound (with their timeline events), and the crate's cutscene.</summary>
        public static void Level(Cutscene _intro, AnimationClip _clip, Entity _lifeform, TutorialAction _lastPrompt, Transform _root)
        {
            Transform shot = Scenes.Make("ShotPoint", _intro.transform).transform;
            shot.position = new Vector3(1.5f, 6f, -3f);
            shot.rotation = Quaternion.Euler(50f, 0f, 0f);
            _intro.Set("cameraOverride", shot);
            _clip.AddEvent(new AnimationEvent { time = OverrideStart, functionName = "BeginCameraOverride" });
            _clip.AddEvent(new AnimationEvent { time = OverrideEnd, functionName = "EndCameraOverride" });

            Wire.Add<CutsceneHighlight>("LifeformHighlight", _intro.transform).Set("highlightObjects", new List<GameObject> { _lifeform.gameObject });
            _clip.AddEvent(new AnimationEvent { time = HighlightStart, functionName = "Broadcast", stringParameter = "StartHighlight" });
            _clip.AddEvent(new AnimationEvent { time = HighlightEnd, functionName = "Broadcast", stringParameter = "StopHighlight" });

            // A child the alarm's event switches on with the light: its sound plays as it wakes.
            GameObject sound = Scenes.Make("AlarmSound", _intro.transform);
            sound.SetActive(false);
            sound.AddComponent<CutsceneAudio>().audLib = SoundScene.Library("alarm", 2f);
            _clip.AddEvent(new AnimationEvent { time = StoryScene.AlarmEventTime, functionName = "EnableGameObject", stringParameter = "AlarmSound" });

            GameObject crate = Scenes.Make("SupplyCrate", GameObject.Find("Grid").transform, typeof(GridObject));
            crate.transform.position = new Vector3(0f, 0f, 2f);
            var alter = Wire.Add<AlterCutsceneObjects>("PlaceCrate", _root);
            foreach (string cell in new[] { "1,2", "2,0", "0,1" })
                alter.allowedPositions.Add(GameObject.Find("Tile " + cell).GetComponent<GridObject>());
            Cutscene supplies = CrateShot(_root, crate.transform);
            var byName = Wire.Add<PlayCutsceneByName>("PlayCutsceneByName", _root);
            _lastPrompt.onAllPromptsCloseOnce.AddListener(() => alter.RepositionObject(crate));
            _lastPrompt.onAllPromptsCloseOnce.AddListener(() => byName.PlayCutscene(supplies.CutsceneName));
        }

        /// <summary>A one second cutscene whose timeline pans to the crate.</summary>
        static Cutscene CrateShot(Transform _parent, Transform _crate)
        {
            GameObject go = Scenes.Make("Cutscene_" + CrateCutscene, _parent);
            var cutscene = go.AddComponent<Cutscene>();
            cutscene.Set("cutsceneName", CrateCutscene).Set("actors", new List<Entity>()).Set("sceneObjects", new List<GameObject>()).Set("renderers", new List<Renderer>());
            Wire.Add<FocusPoint>("CrateFocus", go.transform).Set("focusTargetTransform", _crate).Set("panTime", 0.3f);
            var clip = new AnimationClip { name = CrateCutscene, length = 1f };
            clip.AddEvent(new AnimationEvent { time = 0.1f, functionName = "SetFocusPoint", stringParameter = "CrateFocus" });
            StoryScene.Timeline(go.transform, clip);
            return cutscene;
        }
        #endregion

        #region Report
        static string lastBars, lastHighlight, lastCrate;
        static bool lastFollowing;

        /// <summary>Prints the black bars sliding in and out, the cutscene camera taking and giving back the camera, the highlight, and the crate's tile.</summary>
        public static void Report()
        {
            BlackBar top = BlackBarsController.Instance != null ? BlackBarsController.Instance.GetComponentInChildren<BlackBar>() : null;
            string bars = top == null ? null : top.transform.localScale.y <= 0f ? "out" : top.transform.localScale.y >= Screen.height * BlackBarsController.Instance.percentageOfScreen * 0.01f - 0.5f ? "in" : lastBars;
            if (bars != lastBars && bars != null && lastBars != null) Console.WriteLine("[cutscene] black bars " + (bars == "in" ? "in (top and bottom, " + BlackBarsController.Instance.percentageOfScreen + "% of the screen each)" : "out"));
            lastBars = bars;

            bool following = CutsceneCam.Instance != null && CutsceneCam.Instance.enabled;
            if (following != lastFollowing) Console.WriteLine(following ? "[camera] the cutscene camera follows its shot" : "[camera] the cutscene camera gives the camera back");
            lastFollowing = following;

            GameObject lifeform = GameObject.Find("Lifeform");
            HighlightingSystem.Highlighter h = lifeform != null ? lifeform.GetComponent<HighlightingSystem.Highlighter>() : null;
            string highlight = h == null ? null : h.flashing ? "pulses (" + h.flashingEndColor + ")" : "stops pulsing"; // the selection glow (HighlighterController's) is not the cutscene's
            if (highlight != lastHighlight && highlight != null && (lastHighlight != null || h.flashing)) Console.WriteLine("[cutscene] the lifeform's highlight " + highlight);
            lastHighlight = highlight;

            GridObject crate = GameObject.Find("SupplyCrate") is GameObject c ? c.GetComponent<GridObject>() : null;
            string tile = crate != null ? crate.x + "," + crate.z : null;
            if (tile != lastCrate && tile != null) Console.WriteLine("[level] the supply crate is on tile " + tile);
            lastCrate = tile;
        }
        #endregion
    }
}
