/*
 * Polls the game's time on each call and prints only changes. A pause flip on the TimeManager
 * prints once. A timeScale change is tracked across calls in static fields until the scale holds
 * still for one call; then it prints the start and end scale, how long it moved, and the pitch of
 * each PitchTimeController's AudioSource.
 */
using System;
using System.Globalization;
using UnityEngine;

namespace Example
{
    /// <summary>Prints the game's time: pause and resume (TimeManager), and the game speed (Time.timeScale) once it settles after a change, with the pitch of the sounds that follow it (PitchTimeController).</summary>
    public static class TimeCommands
    {
        static bool paused;
        static float scale = 1f, from = 1f;
        /// <summary>
        /// changeStarted is -1 while no timeScale change is in progress.
        /// </summary>
        static float changeStarted = -1f, lastChange;

        public static void Report()
        {
            TimeManager time = UnityEngine.Object.FindObjectOfType<TimeManager>();
            if (time != null && time.paused != paused)
            {
                paused = time.paused;
                Console.WriteLine("[time] " + (paused ? "paused" : "resumed"));
            }
            if (Time.timeScale != scale && changeStarted < 0f)
            {
                from = scale;
                changeStarted = Time.unscaledTime;
            }
            // For example, a scale that starts moving at 2 s and last moves at 2.4 s prints "over
            // 0.4 s" on the first steady call.
            if (Time.timeScale != scale) lastChange = Time.unscaledTime;
            else if (changeStarted >= 0f)
            {
                Console.WriteLine("[time] timeScale " + Format(from) + " -> " + Format(scale) + " over " + Format(lastChange - changeStarted) + " s");
                foreach (PitchTimeController pitch in UnityEngine.Object.FindObjectsOfType<PitchTimeController>())
                    if (pitch.GetComponent<AudioSource>() is AudioSource source) Console.WriteLine("[audio] " + source.name + " pitch " + Format(source.pitch));
                changeStarted = -1f;
            }
            // This is updated last, so the next call compares against this call's scale.
            scale = Time.timeScale;
        }

        static string Format(float _value)
        {
            return _value.ToString("0.##", CultureInfo.InvariantCulture);
        }
    }
}
