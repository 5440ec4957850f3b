/*
 * A stopwatch on Time.realtimeSinceStartup, so it ignores the time scale, with pause and resume.
 * It also keeps a static registry of named timers. The static methods create or replace a timer by
 * name and forward pause, resume and reads to it; an unknown name is ignored or yields 0, null or
 * -1. Pausing freezes the elapsed value by recording pausedTime, and Resume moves lastTime forward
 * so the paused interval is left out.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Solnelix
{
    public class Timer
    {
        /// <summary>
        /// Shared by every caller for the life of the program; entries are replaced but never
        /// removed.
        /// </summary>
        static Dictionary<string, Timer> staticTimers = new Dictionary<string, Timer>();

        public static void StartTimer(string _timerName, bool _startPaused = false)
        {
            Timer timer = new Timer();
            timer.Start(_startPaused);

            // Starting an existing name swaps in a fresh timer, discarding the old elapsed time.
            if (staticTimers.ContainsKey(_timerName))
            {
                staticTimers[_timerName] = timer;
            }
            else
            {
                staticTimers.Add(_timerName, timer);
            }
        }

        public static void PauseTimer(string _timerName)
        {
            if (staticTimers.ContainsKey(_timerName))
            {
                staticTimers[_timerName].Pause();
            }
        }

        public static void ResumeTimer(string _timerName)
        {
            if (staticTimers.ContainsKey(_timerName))
            {
                staticTimers[_timerName].Resume();
            }
        }

        public static float ReadTimer(string _timerName)
        {
            if (staticTimers.ContainsKey(_timerName))
            {
                return staticTimers[_timerName].TimeElapsed;
            }
            // An unknown name reads as 0, the same as a timer that has only just started.
            return 0;
        }

        public static Timer GetTimer(string _timerName)
        {
            if (staticTimers.ContainsKey(_timerName))
            {
                return staticTimers[_timerName];
            }
            return null;
        }

        public static float OutputTimer(string _timerName, bool _milliseconds = false, bool _roundToZero = true)
        {
            Timer timer = GetTimer (_timerName);
            if (timer != null)
            {
                timer.Output(_timerName, _milliseconds, _roundToZero);
                return timer.TimeElapsed;
            }
            // -1 marks an unknown name.
            return -1;
        }

        /// <summary>
        /// Start reference, shifted on each resume, so that the current time minus lastTime equals
        /// the running time.
        /// </summary>
        float lastTime;
        bool isPaused;
        int resumeCount;

        /// <summary>
        /// Stays -1 until the first pause.
        /// </summary>
        float pausedTime = -1;

        public void Start(bool _startPaused = false)
        {
            lastTime = Time.realtimeSinceStartup;
            resumeCount = 0;
            isPaused = false;

            if (_startPaused)
            {
                Pause();
                // Overrides the time that Pause recorded so a timer that starts paused reads
                // exactly 0 elapsed.
                pausedTime = lastTime;
            }
        }

        /// <summary>
        /// Reflects the start as shifted by resumes, not the original start time.
        /// </summary>
        public float TimeStarted
        {
            get
            {
                return lastTime;
            }
        }

        public float TimeElapsed
        {
            get
            {
                if (isPaused)
                {
                    return pausedTime - lastTime;
                }
                return Time.realtimeSinceStartup - lastTime;
            }
        }

        public void Pause()
        {
            if (isPaused)
            {
                return;
            }
            isPaused = true;
            pausedTime = Time.realtimeSinceStartup;
        }

        public void Resume()
        {
            // Counts every Resume call, including calls made while the timer was not paused.
            resumeCount++;

            if (isPaused)
            {
                // TimeElapsed is read while isPaused is still true, so it is the frozen value.
                // Example: start at 10, pause at 15 and resume at 20 gives lastTime 15, and
                // elapsed continues from 5.
                lastTime = Time.realtimeSinceStartup - TimeElapsed;
            }

            isPaused = false;
        }

        public int ResumeCount
        {
            get
            {
                return resumeCount;
            }
        }

        public void Output(string _name, bool _milliseconds, bool _roundToZero = true)
        {
            float t = TimeElapsed;
            if (_roundToZero)
            {
                // Values under 0.0001 s snap to 0, which the check below then keeps from being
                // logged.
                if (t < 0.0001f)
                {
                    t = 0;
                }
            }

            // Skips logging when the text is exactly "0" or is in exponent form.
            if (!t.ToString().Contains("E") && t.ToString() != "0")
            {
                // Prints seconds or milliseconds, for example "1.5s" or "1500ms", and appends the
                // resume count only after at least one resume.
                Debug.Log("Timer \"" + _name + "\" - " + (!_milliseconds ? "" + t + "s" : "" + (t * 1000) + "ms") + (resumeCount <= 0 ? string.Empty : " Resumes: " + ResumeCount));
            }
        }
    }
}
