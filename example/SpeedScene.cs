using UnityEngine;

namespace Example
{
    /// <summary>
    /// The HUD's game speed control: GameSpeedScaler with buttons that slow the game down over
    /// half a second, speed it up at once, and bring it back to normal over a second (TimeManager's
    /// SlowMo and ResetTimeOverTime).
    /// </summary>
    public static class SpeedScene
    {
        public static void Hud(Transform _canvas)
        {
            var scaler = Wire.Add<GameSpeedScaler>("GameSpeed", _canvas);
            var slow = new GameSpeedVars { timeToAlter = 0.5f, desiredGameSpeed = 0.25f };
            Wire.Button("SlowMotion", scaler.transform).onClick.AddListener(() => scaler.SetSpeed(slow));
            Wire.Button("FastForward", scaler.transform).onClick.AddListener(() => scaler.SetSpeedInstant(2f));
            Wire.Button("NormalSpeed", scaler.transform).onClick.AddListener(() => scaler.ResetToNormal(1f));
        }
    }
}
