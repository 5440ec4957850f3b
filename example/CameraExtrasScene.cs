using System;
using Game.Abilities;
using Game.Abilities.Effects;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The camera's extras as the rig holds them: CameraBoundsLimiter, the last look-at controller
    /// on the main camera, keeps the point the camera looks at inside the level's bounds (a box
    /// over the test level's room and a margin, under the rig), so panning stops there; and
    /// ShakeCamera under the rig shakes the main camera when an ability's ScreenShakeEffect asks
    /// (the lifeform's spit shakes the view as it lands).
    /// </summary>
    public static class CameraExtrasScene
    {
        /// <summary>Master's part: the level bounds and their limiter, and the shake.</summary>
        public static void Master()
        {
            GameObject camera = GameObject.Find("Main Camera");
            Transform rig = camera.transform.parent;
            GameObject bounds = Scenes.Make("LevelBounds", rig);
            var box = Wire.Add<BoxCollider>("Room", bounds.transform);
            box.transform.position = new Vector3((TestLevelScene.Width - 1) * 0.5f, 0f, (TestLevelScene.Depth - 1) * 0.5f);
            box.size = new Vector3(TestLevelScene.Width + 3f, 1f, TestLevelScene.Depth + 3f); // the room and a tile and a half around it
            camera.AddComponent<CameraBoundsLimiter>().Set("levelBounds", bounds.transform);

            var shake = Wire.Add<ShakeCamera>("ShakeCamera", rig);
            shake.transformToShake = camera.transform;
            shake.duration = 0.5f;
            shake.radius = 0.3f;
        }

        /// <summary>The level's part: the lifeform's spit shakes the camera.</summary>
        public static void Level(Transform _grid)
        {
            foreach (Entity unit in _grid.GetComponentsInChildren<Entity>())
                foreach (Ability ability in unit.GetComponent<EntityAbilities>().StartingAbilities)
                {
                    if (ability.DisplayName != "Spit" || ability.GetComponent<ScreenShakeEffect>() != null) continue;
                    var effect = ability.gameObject.AddComponent<ScreenShakeEffect>().Set("aoeConfig", new AoEConfig(TargetType.PickTarget, TargetConfig.EffectTargetTypes.Enemy,
                        AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, false, false));
                    effect.shakeType = ScreenShakeEffect.ShakeType.Crazy; // the rig's shake: the spit does not wait for it to end
                }
        }

        static bool shaking;

        /// <summary>Prints the shake starting (the camera thrown from its place) and ending (back in place).</summary>
        public static void Report()
        {
            ShakeCamera shake = UnityEngine.Object.FindObjectOfType<ShakeCamera>();
            if (shake == null) return;
            // The shake runs as the ShakeCamera's coroutine.
            bool now = ((System.Collections.ICollection)typeof(MonoBehaviour).GetField("coroutines", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(shake)).Count > 0;
            if (now == shaking) return;
            shaking = now;
            Console.WriteLine("[camera] " + (now ? "shaking (" + shake.duration + " s, radius " + shake.radius + "), at " : "shake over, at ") + shake.transformToShake.position);
        }
    }
}
