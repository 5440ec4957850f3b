using System;
using UnityEngine;

namespace Example
{
    /// <summary>Turns typed words into the stand-in's input and frames.</summary>
    public static class Commands
    {
        public static bool Run(string[] _words)
        {
            switch (_words[0].ToLowerInvariant())
            {
                case "help":
                    Console.WriteLine("wait [frames]  step frames (default 30)");
                    Console.WriteLine("key NAME       tap a key (a UnityEngine.KeyCode name)");
                    Console.WriteLine("quit           quit");
                    return true;
                case "wait":
                    EngineLoop.Run(_words.Length > 1 ? int.Parse(_words[1]) : 30, 1f / 30f);
                    return true;
                case "key":
                    if (_words.Length < 2 || !Enum.TryParse(_words[1], true, out KeyCode key)) return false;
                    Input.Tap(key);
                    return true;
                case "quit":
                    Application.Quit();
                    return true;
            }
            return false;
        }
    }
}
