/*
 * Collects the PAPersonality components under this object and, given a speaker ID, shows that
 * speaker's portrait and hides every other one. It also points Announcements at the speaker's
 * jingles, or at the defaults when the speaker has none.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PASystem : MonoBehaviour {

    private static PASystem PA;
    private SpeakerName speakername;
    

    private List<PAPersonality> paPersonalities = new List<PAPersonality>();


    private void Awake()
    {
        PA = this;
        speakername = GetComponentInChildren<SpeakerName>();
        // Passing true includes inactive children, so speakers hidden in the scene at load are
        // still registered.
        PAPersonality[] personalities =  GetComponentsInChildren<PAPersonality>(true);
        

        foreach(PAPersonality personality in personalities)
        {
            paPersonalities.Add(personality);
        }
    }


    /// <summary>
    /// With no matching ID every portrait is hidden and the jingles stay as they were. With
    /// duplicate IDs every match is shown and the last one's jingles win.
    /// </summary>
    public void SetPersonalityTo(string _ID)
    {
        foreach(PAPersonality shown in paPersonalities)
        {
            if (shown.speakerID == _ID)
            {
                shown.SetImageDisplay(true);

                if (shown.jingleIn != null)
                    Announcements.Instance.jingleInLib = shown.jingleIn;
                else
                    Announcements.Instance.jingleInLib = Announcements.Instance.DefaultJingleInLibrary;

                if (shown.jingleOut != null)
                    Announcements.Instance.jingleOutLib = shown.jingleOut;
                else
                    Announcements.Instance.jingleOutLib = Announcements.Instance.DefaultJingleOutLibrary;
            }
            else
            {
                shown.SetImageDisplay(false);
            }
        }
    }

    public static PASystem Instance
    {
        get
        {
            return PA;
        }
    }
}
