/*
 * Queues public-address messages and plays them one at a time on a panel that slides on and off
 * screen. PATextLoop, started in Start, takes the head of the queue when the current turn allows
 * it. PAManTalk then sets the speaker through PASystem, slides the panel in if needed, starts the
 * pool's voice clip, parses inline commands and hands the text to Typewriter. Typewriter reveals
 * the text character by character and runs each stored command at its position. After a
 * half-second check finds the queue empty, the panel slides out; CancelAnnouncements cuts all of
 * this short through the shared interrupted flag.
 */
using UnityEngine;
using TMPro;
using System.Collections;
using System.Collections.Generic;
using Solnelix;

public class Announcements : MonoBehaviour {

    /// <summary>
    /// Seconds a slide in or out takes: lerpT grows by deltaTime / 1.5 each frame, so it reaches 1
    /// after about 1.5 seconds.
    /// </summary>
    private float speed = 1.5f;
    /// <summary>
    /// Set in Awake and returned by Instance, so the last Announcements to wake is the one every
    /// caller reaches.
    /// </summary>
    private static Announcements paText;
    [Tooltip("Number of characters that are shown per second")]
    public float charactersPerSecond = 50f;
    /// <summary>
    /// Fetched in Start from this GameObject; its colour's alpha is what hides the text while the
    /// panel slides.
    /// </summary>
    TextMeshProUGUI text;
    private Color textcolor;
    private float startingCharactersPerSecond = 50.0f; //So it doesn't keep the value if the speed's changed. Speed will be reset to this refernece value after each line.
    public Transform endTextTransform;
    public GameObject parentObject;
    /// <summary>
    /// Resting position captured in Start; the panel slides between this and endTextTransform's
    /// local position.
    /// </summary>
    private Vector3 originalParentPos;
    /// <summary>
    /// True from the start of LerpInPA until the end of LerpOutPA, so it stays true for the whole
    /// slide-out.
    /// </summary>
    private bool PAOnScreen = false;
    /// <summary>
    /// Output flag for CommandSpecialCommands: Commands clears it before each call and reads it
    /// afterwards.
    /// </summary>
    private bool validCommand = false;
    /// <summary>
    /// First in, first out; a message stays at index 0 while it plays and is removed afterwards. An
    /// interruption swaps in a new list.
    /// </summary>
    private List<MessageCommand> allPAMessages = new List<MessageCommand>();
    public AudioLibrary jingleInLib;
    public AudioLibrary jingleOutLib;
    /// <summary>
    /// Captured in Awake before PASystem starts overwriting jingleInLib and jingleOutLib per
    /// speaker, so a speaker without its own jingles can fall back to these.
    /// </summary>
    private AudioLibrary defaultJingleIn;
    private AudioLibrary defaultJingleOut;
    /// <summary>
    /// Pool of the message played most recently; later messages from the same pool skip the turn
    /// and age checks.
    /// </summary>
    private DialoguePool poolStarted;
    /// <summary>
    /// Raised by CancelAnnouncements; it makes the loop drop the queue, stops Typewriter and ends
    /// the wait on the voice clip.
    /// </summary>
    private bool interrupted;

	// Use this for initialization
	void Awake () {
        paText = this;
        defaultJingleIn = jingleInLib;
        defaultJingleOut = jingleOutLib;
        // Keeps the inspector value so Typewriter can restore it after a speed command has changed
        // charactersPerSecond.
        startingCharactersPerSecond = charactersPerSecond;
    }

    void Start()
    {
        text = GetComponent<TextMeshProUGUI>();
        textcolor = text.color;
        originalParentPos = parentObject.transform.localPosition;
        // This coroutine never ends on its own, so it runs for as long as the component does.
        StartCoroutine(PATextLoop());
    }

    private IEnumerator PATextLoop()
    {
        while (true)
        {
            // Stays in this loop while messages wait and either the head is allowed this turn or
            // an interruption needs handling. When the head is blocked, the outer loop keeps
            // polling every half second.
            while (allPAMessages.Count > 0 && (AllowPAMessages || interrupted))
            {
                if (interrupted)
                {
                    // Dropping every queued message at once empties the list, so this loop ends
                    // and the slide-out can follow.
                    allPAMessages = new List<MessageCommand>();
                }
                else
                {
                    MessageCommand command = allPAMessages[0];
                    // A message from another pool is dropped once it is two or more turns old. For
                    // example, one queued on turn 5 is still played on turn 6 but skipped on turn
                    // 7.
                    if (command.pool != poolStarted && TurnManager.Instance.TurnCount - command.turnStarted >= 2)
                        command = null;
                    if (command != null)
                        yield return StartCoroutine(PAManTalk(command));
                    else
                        yield return null;

                    // Removal comes only after playback, so IsAnnouncementShowing stays true for
                    // the whole message.
                    allPAMessages.RemoveAt(0);
                }
            }

            yield return new WaitForSeconds(0.5f);
            // The panel slides out only when the queue is empty after the wait. Blocked messages
            // keep it on screen.
            if (PAOnScreen && allPAMessages.Count < 1)
            {
                yield return StartCoroutine(LerpOutPA());
            }
            
            yield return null;
        }
    }

    /// <summary>
    /// Looks up the pool's dialogueAudio key in DialogueSystem's dictionary and gives null when the
    /// dictionary or the key is missing.
    /// </summary>
    private AudioLibrary RetrieveAudioFromPool(DialoguePool _pool)
    {
        Dictionary<string, AudioLibrary> diaDictionary = DialogueSystem.Instance.dialogueDictionary;
        if (diaDictionary != null && diaDictionary.ContainsKey(_pool.dialogueAudio) == true)
        {
            return diaDictionary[_pool.dialogueAudio];
        }
        return null;
    }

    private bool AllowPAMessages
    {
        get
        {
            // Allows the head message when its pool's turn type is the current turn, when the type
            // is None, or when the pool is the one already started. The last case lets a pool
            // finish even after the turn changes.
            return allPAMessages.Count > 0 && (allPAMessages[0].pool.turnType == TurnManager.Instance.CurrentTurn || allPAMessages[0].pool.turnType == TurnManager.TurnType.None || allPAMessages[0].pool == poolStarted);
        }
    }

    public IEnumerator PAManTalk(MessageCommand _message)
    {
        // This comes before LerpInPA because SetPersonalityTo swaps in the speaker's jingles,
        // which the slide-in then plays.
        PASystem.Instance.SetPersonalityTo(_message.actorName);
        text.text = string.Empty;
        if (PAOnScreen == false)
        {
            // Alpha 0 keeps the text hidden while the panel slides in; Typewriter sets it back to
            // 1.
            textcolor.a = 0f;
            text.color = textcolor;
            yield return StartCoroutine(LerpInPA());
        }

        poolStarted = _message.pool;
        AudioLibrary diaAudio = RetrieveAudioFromPool(poolStarted);
        AudioSource voiceSource = null;
        if (diaAudio != null)
            voiceSource = diaAudio.PlayClip(Vector3.zero);

        // Uses the localised term when GetTerm finds one, else the raw data string.
        string PAText = LocaliseUtil.GetTerm(_message.data) ?? _message.data;
        List<List<string>> commands = new List<List<string>>();
        // Rewrites PAText in place and fills commands with one entry per character index. Each
        // entry is null or a list of command strings to run at that index.
        Commands(ref PAText, commands);

        yield return StartCoroutine(Typewriter(PAText, commands));

        if (diaAudio != null && voiceSource != null)
        {
            // Holds the message until the voice clip ends, so the next message does not talk over
            // it. The wait ends early on interruption, and the clip is then stopped.
            while (voiceSource != null && voiceSource.isPlaying && !interrupted)
                yield return null;

            if (voiceSource != null)
                voiceSource.Stop();
        }
    }

    /// <summary>
    /// Scans for %name% and &lt;name=...&gt; or &lt;/name&gt; tags. A tag is handled only when
    /// CommandSpecialCommands recognises its name; anything else, such as &lt;b&gt;, stays in the
    /// text for TextMeshPro.
    /// </summary>
    void Commands(ref string _message, List<List<string>> _commands)
    {
        for (int k = 0; k < _message.Length; k++)
        {
            // Pads the list with nulls so that index k exists before anything is stored at it.
            while (_commands.Count <= k)
                _commands.Add(null);
            char leftCommand = ' ';
            string rightCommand = string.Empty;
            string equalCommand = string.Empty;

            switch (_message[k])
            {
                case '%':
                    leftCommand = '%';
                    rightCommand = "%";
                    break;
                case '<':
                    leftCommand = '<';
                    rightCommand = ">";
                    // A '<' right before '/' marks a closing tag. Any other '<' needs an '='
                    // before the next '>', so <b> is skipped while <speed=20> is examined.
                    if (k + 1 < _message.Length)
                    {
                        char c = _message[k + 1];
                        switch (c)
                        {
                            case '/':
                                equalCommand = "/";
                                break;
                        }
                    }
                    //if no special character was found, require an equals sign
                    if (equalCommand == string.Empty)
                        equalCommand = "=";
                    break;
            }

            if (leftCommand != ' ')
            {
                // Both searches start after the opening character, so a % tag closes at the next %
                // and not at itself.
                int rightCommandPos = _message.IndexOf(rightCommand, k + 1);
                if (rightCommandPos >= 0)
                {
                    bool correctEquals = false;
                    if (equalCommand != string.Empty)
                    {
                        int equalPos = _message.IndexOf(equalCommand, k + 1);
                        if (equalPos >= 0)
                        {
                            // An '=' that appears only after the closing '>' belongs to something
                            // else, so the tag is rejected.
                            if (equalPos < rightCommandPos)
                                correctEquals = true;
                        }
                    }
                    else
                        correctEquals = true;
                    if (correctEquals)
                    {
                        // For "Hi%pause=1%" with k at 2, the closing % sits at 10, so
                        // specialCommand is "pause=1" and it is stored at _commands[2].
                        string specialCommand = _message.Substring(k + 1, rightCommandPos - k - 1);
                        validCommand = false;
                        CommandSpecialCommands(specialCommand);
                        if (validCommand == true)
                        {
                            // The message is rewritten through Outer with the tag's bounds, and k
                            // is stepped back so the loop checks index k again. A second tag at
                            // the same spot then lands in the same list.
                            _message = _message.Outer(k, rightCommandPos);
                            if (_commands[k] == null)
                            {
                                _commands[k] = new List<string>();
                            }
                            _commands[k].Add(specialCommand);
                            k--;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Reveals _message over time and runs the stored commands at each index before that character
    /// appears.
    /// </summary>
    private IEnumerator Typewriter(string _message, List<List<string>> _commands)
    {
        charactersPerSecond = startingCharactersPerSecond;
        float time = Time.time;
        int lastFrame = -1;

        // Runs to Length inclusive so commands stored after the last character still run.
        for (int i = 0; i < _message.Length + 1; i++)
        {
            if (interrupted)
                break;

            float commandTime = Time.time;
            for (int j = 0; i < _commands.Count && _commands[i] != null && j < _commands[i].Count; j++)
            {
                yield return StartCoroutine(TypewriterSpecialCommands(_commands[i][j]));
            }
            // Time spent inside commands, such as a pause, is added to the schedule so the next
            // characters do not rush out to catch up.
            commandTime = Time.time - commandTime;
            time += commandTime;

            if (i < _message.Length)
            {
                lastFrame = Time.frameCount;
                // The unrevealed rest of the text stays in the string but is made transparent, so
                // TextMeshPro lays out the whole message from the first frame.
                text.text = _message.Insert(i + 1, "<color=#ffffff00>") + "</color>";
                textcolor.a = 1f;
                text.color = textcolor;

                // Waits until the scheduled time has passed, then schedules the next character 1 /
                // charactersPerSecond later. At 50 characters per second that is 0.02 s each.
                while (time >= Time.time)
                    yield return null;
                time += 1f / charactersPerSecond;
            }
        }
    }

    private IEnumerator LerpInPA()
    {
        // Set before sliding so that the loop and CancelAnnouncements see the panel as shown for
        // the whole slide-in.
        PAOnScreen = true;
        if (jingleInLib != null)
        {
            jingleInLib.PlayClip(Vector3.zero);
        }

        float lerpT = 0f;
        while (lerpT < 1f)
        {
            lerpT += Time.deltaTime / speed;
            // Vector3.Lerp clamps t to 1, so an overshoot on the last frame still lands exactly on
            // the end position.
            parentObject.transform.localPosition = Vector3.Lerp(originalParentPos, endTextTransform.localPosition, lerpT);

            yield return null;
        }

    }

    private IEnumerator LerpOutPA()
    {
        if (jingleOutLib != null)
        {
            jingleOutLib.PlayClip(Vector3.zero);
        }
        
        float lerpT = 0f;
        while (lerpT < 1f)
        {
            lerpT += Time.deltaTime / speed;
            parentObject.transform.localPosition = Vector3.Lerp(endTextTransform.localPosition, originalParentPos, lerpT);
            
            yield return null;
        }
        // The text is hidden only once the panel is fully off screen.
        textcolor.a = 0f;
        text.color = textcolor;

        PAOnScreen = false;
    }

    /// <summary>
    /// Gives the part before the first '=' with spaces removed, or the whole string when there is
    /// no '='. For example, "pause = 1.5" gives "pause".
    /// </summary>
    private string GetCommand(string _specialCommandString)
    {
        string specialCommand = string.Empty;
        if (_specialCommandString.Contains("=") == true)
        {
            string[] messages = _specialCommandString.Split('=');
            if (messages.Length >= 1)
            {
                specialCommand = messages[0];
                specialCommand = specialCommand.Replace(" ", string.Empty); //Remove all spaces
            }
        }
        else
        {
            specialCommand = _specialCommandString;
            specialCommand = specialCommand.Replace(" ", string.Empty); //Remove all spaces            
        }
        return specialCommand;
    }

    /// <summary>
    /// Gives the part after the first '=' with spaces removed, or an empty string when there is no
    /// '='. For example, "pause = 1.5" gives "1.5".
    /// </summary>
    private string GetData(string _specialCommandString)
    {
        string specialData = string.Empty;
        if (_specialCommandString.Contains("=") == true)
        {
            string[] messages = _specialCommandString.Split('=');
            if (messages.Length >= 2)
            {
                specialData = messages[1];
                specialData = specialData.Replace(" ", string.Empty); //Remove all spaces
            }          
        }
        return specialData;
    }


    /// <summary>
    /// Used only while parsing: it sets validCommand for the four recognised names and takes no
    /// action itself.
    /// </summary>
    void CommandSpecialCommands(string _specialCommand)
    {
        string specialCommand = GetCommand(_specialCommand);
        string specialData = GetData(_specialCommand);

        switch (specialCommand)
        {
            case "pause":
                validCommand = true;
                break;
            case "speed":
                validCommand = true;
                break;
            case "voffset":
                validCommand = true;
                break;
            case "/voffset":
                validCommand = true;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Runs one stored command while typing. Only pause and speed have cases here; voffset and
    /// /voffset pass without effect.
    /// </summary>
    private IEnumerator TypewriterSpecialCommands(string _specialCommand)
    {
        string specialCommand = GetCommand(_specialCommand);
        string specialData = GetData(_specialCommand);

        switch (specialCommand)
        {
            case "pause":
                float waitTime = 1f;
                // On a failed parse TryParse sets waitTime to 0, so a malformed pause logs an
                // error and waits no time.
                if(float.TryParse(specialData, out waitTime) == false)
                    Debug.LogError("Could not parse wait time for PA message: " + specialData);
                // Pauses are skipped while the current cutscene is being skipped.
                if (Cutscene.current == null || Cutscene.current.Skipping == false)
                    yield return new WaitForSeconds(waitTime);
                break;
            case "speed":
                float speedAmount = charactersPerSecond;
                // A failed parse or a speed of 0 or less keeps the current speed.
                if (float.TryParse(specialData, out speedAmount) == false || speedAmount <= 0f)
                    Debug.LogError("Could not parse wait speed for PA message: " + specialData);
                else
                    charactersPerSecond = speedAmount;
                break;
        }
    }

    /// <summary>
    /// Appends to the end of the queue; PATextLoop plays messages in the order they were added.
    /// </summary>
    public void AddPAMessage(MessageCommand _commandList)
    {
        allPAMessages.Add(_commandList);
    }

    /// <summary>
    /// Raises interrupted and yields until the panel is off screen and the queue is empty, then
    /// lowers the flag. If nothing is showing, it lowers the flag at once.
    /// </summary>
    public IEnumerator CancelAnnouncements()
    {
        if (IsPAOnScreen || IsAnnouncementShowing)
        {
            interrupted = true;
            while (IsPAOnScreen || IsAnnouncementShowing)
            {
                yield return null;
            }
        }
        interrupted = false;
    }

    public static Announcements Instance
    {
        get
        {
            return paText;
        }
    }

    /// <summary>
    /// Returns the live list. A reference taken before an interruption keeps the old list after it
    /// is replaced.
    /// </summary>
    public List<MessageCommand> PAMessageList
    {
        get
        {
            return allPAMessages;
        }
    }

    public AudioLibrary DefaultJingleInLibrary
    {
        get
        {
            return defaultJingleIn;
        }
    }

    public AudioLibrary DefaultJingleOutLibrary
    {
        get
        {
            return defaultJingleOut;
        }
    }

    public bool IsAnnouncementShowing
    {
        get
        {
            // True while any message is queued or playing, because the playing message is removed
            // only after it ends.
            return allPAMessages.Count > 0;
        }
    }

    public bool IsPAOnScreen
    {
        get
        {
            return PAOnScreen;
        }
    }

}
