/*
 * Looks up an AudioLibrary by emotion string through a serialized list of emotion-to-library
 * pairs.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class SimlishConfig
{
    public AudioLibrary library;
    public string emotion = string.Empty;
}

public class SimlishManager : MonoBehaviour
{
    public List<SimlishConfig> emotions = new List<SimlishConfig>();

    public SimlishConfig GetConfigFromEmotion(string _emotion)
    {
        // The match is exact and case-sensitive; for duplicate emotions the first entry wins, and
        // null comes back when none matches.
        return emotions.Find(x => x.emotion == _emotion);
    }

    public AudioLibrary GetLibraryFromEmotion(string _emotion)
    {
        var config = GetConfigFromEmotion(_emotion);

        if(config != null)
        {
            return config.library;
        }

        return null;
    }
}
