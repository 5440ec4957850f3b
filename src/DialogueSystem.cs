/*
 * Loads dialogue categories from XML text assets and mission audio libraries, then plays chosen
 * dialogue pools one at a time from a queue. Requests come through StartDialogue or the PA event
 * callback, which draw a random allowed variation from the named category. The pool is appended,
 * or, when its priority value is lower than the queue head's, added after the queue has been
 * interrupted and cleared. A coroutine started in Start runs the head whenever its turn type fits
 * the current turn, holds it in current while it plays and then removes it.
 * InterruptCurrentCommands relies on that removal to finish.
 */
using Solnelix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class DialogueSystem : MonoBehaviour
{
	/// <summary>
	/// Each asset is parsed by Load in Start; order matters because a repeated category keeps the
	/// first one's settings.
	/// </summary>
	public List<TextAsset> textAssets;

	public bool debugMessages;

	[GameSaveAttribute]
	private DialoguePool current;

	private static DialogueSystem instance;

	/// <summary>
	/// Keyed by the pool element's category attribute. PA events look up the TriggerEvents name, so
	/// keys must match those names exactly, case included.
	/// </summary>
	private Dictionary<string, DialogueCategory> dialogueCategories = new Dictionary<string, DialogueCategory>();

	[GameSaveAttribute]
	private bool noPAThisRound = true;

	[GameSaveAttribute]
	private List<DialoguePool> allCommandLists = new List<DialoguePool>();

	/// <summary>
	/// Keyed by each AudioLibrary asset's name for the loaded mission.
	/// </summary>
	public Dictionary<string, AudioLibrary> dialogueDictionary = new Dictionary<string, AudioLibrary>();

	public List<DialogueAction> activeLevelDialogues = new List<DialogueAction>();

	public DialogueSystem()
	{
	}

	private void Awake()
	{
		// The first instance wins; a later one keeps running, but Instance still returns the
		// first.
		if (!DialogueSystem.instance)
		{
			DialogueSystem.instance = this;
		}
	}

	private void Start()
	{
		for (int i = 0; i < this.textAssets.Count; i++)
		{
			this.Load(this.textAssets[i]);
		}
		this.LoadAudio();
		GlobalEventsManager.Instance.onPAEventTrigger += new GlobalEventsManager.OnPAEventTrigger(this.PAEventTriggered);
		GlobalEventsManager.Instance.onPAMessageSuccess += new GlobalEventsManager.OnPAMessageSuccess(this.PASuccessful);
		base.StartCoroutine(this.CommandListLoop());
		this.activeLevelDialogues = new List<DialogueAction>();
	}

    private void LoadAudio()
    {
        // -1 stands for no loaded mission, and then no audio is loaded.
        int missionIndex = -1;
        if (CampaignProgress.Instance.LoadedMission != null)
        {
            missionIndex = CampaignProgress.Instance.LoadedMission.missionIndex;
        }
        if (missionIndex >= 0)
        {
            // Libraries come from a per-mission Resources folder; for example, index 2 reads
            // "Audio/Mission Index 2/Dialogue".
            AudioLibrary[] array = Resources.LoadAll<AudioLibrary>("Audio/Mission Index " + missionIndex + "/Dialogue");
            if (array.Length > 0)
            {
                for (int i = 0; i < array.Length; i++)
                {
                    AudioLibrary audioLibrary = array[i];
                    audioLibrary.ResetLib();
                    // Dictionary.Add throws on a repeated key, so two libraries with the same
                    // asset name stop this loop.
                    this.dialogueDictionary.Add(audioLibrary.name, audioLibrary);
                }
            }
        }
    }

	/// <summary>
	/// Parses one text asset: each top-level node's pool children become categories, and each
	/// pool's variation children become pools in that category.
	/// </summary>
	private void Load(TextAsset _asset)
	{
		XmlDocument xmlDocument = new XmlDocument();
		try
		{
			xmlDocument.LoadXml(_asset.text);
		}
		catch (XmlException exception)
		{
			Debug.Log(string.Concat(new object[] { "XML error: ", _asset.text, " Line: ", exception.LineNumber, " Position: ", exception.LinePosition }));
		}
		// After a logged XML error the walk still goes ahead over whatever nodes the document
		// holds.
		IEnumerator enumerator = xmlDocument.ChildNodes.GetEnumerator();
		try
		{
			while (enumerator.MoveNext())
			{
				XmlNode current = (XmlNode)enumerator.Current;
				IEnumerator<XmlNode> enumerator1 = current.ChildNodesWithName("pool").GetEnumerator();
                try
                {
                    while (enumerator1.MoveNext())
                    {
                        XmlNode poolNode = enumerator1.Current;
                        // A pool without a category is logged and filed under the empty-string
                        // key.
                        string category = string.Empty;
                        XmlAttribute xmlAttribute = poolNode.Attributes["category"];
                        if (xmlAttribute != null)
                        {
                            category = xmlAttribute.Value;
                        }
                        else
                        {
                            Debug.LogError("Dialogue pool found without category!", _asset);
                        }
                        if (this.debugMessages)
                        {
                            Debug.Log("Dialogue Category: " + category);
                        }
                        XmlAttribute turnAllowedAttribute = poolNode.Attributes["turnAllowed"];
                        string turnAllowed = string.Empty;
                        // Without turnAllowed the category gets None. With it, Alien is tested
                        // first, so "Human or Alien" yields Alien, and text naming neither also
                        // gives None.
                        TurnManager.TurnType turnType = TurnManager.TurnType.None;
                        if (turnAllowedAttribute != null)
                        {
                            turnAllowed = turnAllowedAttribute.Value;
                            if (turnAllowed.Contains("Alien") || turnAllowed.Contains("alien"))
                            {
                                turnType = TurnManager.TurnType.Alien;
                            }
                            else if (turnAllowed.Contains("Human") || turnAllowed.Contains("human"))
                            {
                                turnType = TurnManager.TurnType.Human;
                            }
                            else
                            {
                                turnType = TurnManager.TurnType.None;
                            }
                        }
                        // A second pool with the same category reuses the first category, so its
                        // variations join it under the first pool's turn type.
                        DialogueCategory dialogueCategory = this.CreateCategory(category, turnType);
                        IEnumerator<XmlNode> enumerator2 = poolNode.ChildNodesWithName("variation").GetEnumerator();
                        try
                        {
                            while (enumerator2.MoveNext())
                            {
                                XmlNode variationNode = enumerator2.Current;
                                string title = string.Empty;
                                XmlAttribute titleAttribute = variationNode.Attributes["title"];
                                if (titleAttribute != null)
                                {
                                    title = titleAttribute.Value;
                                }
                                if (this.debugMessages)
                                {
                                    Debug.Log("Added Dialogue: " + title);
                                }
                                string audio = string.Empty;
                                XmlAttribute audioAttribute = variationNode.Attributes["audio"];
                                if (audioAttribute != null)
                                {
                                    audio = audioAttribute.Value;
                                }
                                // Every variation takes the category's turn type, not one of its
                                // own.
                                dialogueCategory.AddVariation(title, variationNode, dialogueCategory.turnType, audio);
                            }
                        }
                        finally
                        {
                            IDisposable disposable = enumerator2;
                            if (disposable != null)
                            {
                                disposable.Dispose();
                            }
                        }
                    }
                }
                finally
                {
                    IDisposable disposable1 = enumerator1;
                    if (disposable1 != null)
                    {
                        disposable1.Dispose();
                    }
                }
			}
		}
		finally
		{
			IDisposable disposable2 = enumerator as IDisposable;
			if (disposable2 != null)
			{
				disposable2.Dispose();
			}
		}
	}
	/// <summary>
	/// Creates a category on first use. A repeated name is logged, and the existing category is
	/// returned unchanged, its turn type included.
	/// </summary>
	public DialogueCategory CreateCategory(string _category, TurnManager.TurnType _turnType)
	{
		if (!this.dialogueCategories.ContainsKey(_category))
		{
			DialogueCategory dialogueCategory = new DialogueCategory()
			{
				turnType = _turnType
			};
			this.dialogueCategories.Add(_category, dialogueCategory);
		}
		else
		{
			Debug.LogError(string.Concat("Category ", _category, " has already been created! Cannot create twice! Check relevent XML doc"));
		}
		return this.dialogueCategories[_category];
	}

	/// <summary>
	/// The trigger's enum name is the category key; for example, AlienSpotted plays a variation
	/// from category "AlienSpotted", with no actor override.
	/// </summary>
	private void PAEventTriggered(DialogueSystem.TriggerEvents _triggerEvent, int _chanceToTrigger)
	{
		if (this.ChancePassed(_chanceToTrigger))
		{
			this.StartDialogue(_triggerEvent.ToString(), null);
		}
	}

	/// <summary>
	/// Draws with an empty tag filter, so only variations without restrict tags can be chosen.
	/// Returns the drawn pool, or null for an unknown category.
	/// </summary>
	public DialoguePool StartDialogue(string _dialogueEvent, List<Entity> _actors = null)
	{
		DialoguePool dialoguePool = this.ConsumeMessagePool(_dialogueEvent, string.Empty);
		this.StartDialogue(dialoguePool, _actors);
		return dialoguePool;
	}

	private void StartDialogue(DialoguePool _pool, List<Entity> _actors = null)
	{
		if (_pool != null)
		{
			_pool.SetOverrideActors(_actors);
			// Lower values preempt. With a head value of 99, a new pool of 10 first interrupts and
			// clears the queue, while a new pool of 99 or more is appended behind it.
			if (this.allCommandLists.Count <= 0 || _pool.PriorityValue >= this.allCommandLists.First<DialoguePool>().PriorityValue)
			{
				this.AddCommandList(_pool);
			}
			else
			{
				// The pool is appended only after the interruption coroutine ends, which can take
				// several frames while the current pool finishes.
				base.StartCoroutine(this.ClearThenStart(_pool));
			}
		}
	}

	private IEnumerator ClearThenStart(DialoguePool _pool)
	{
		yield return base.StartCoroutine(this.InterruptCurrentCommands());
		this.AddCommandList(_pool);
	}

	private bool ChancePassed(int _triggerChance)
	{
		// Integer Random.Range excludes its maximum, so the roll is 0 to 100 and passes when it is
		// at most the chance. A chance of 50 passes on 51 of 101 rolls, 100 always passes, and 0
		// still passes on a roll of 0.
		int percentage = UnityEngine.Random.Range(0, 101);
		if (percentage <= _triggerChance)
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Returns null for an unknown category; otherwise it returns whatever the category draws, and
	/// a unique draw is removed from that category.
	/// </summary>
	public DialoguePool ConsumeMessagePool(string _dialogueCategory, string _tagFilter = "")
	{
		DialoguePool dialoguePool = null;
		if (this.dialogueCategories.ContainsKey(_dialogueCategory))
		{
			dialoguePool = this.dialogueCategories[_dialogueCategory].ConsumeVariation(_tagFilter);
		}
		return dialoguePool;
	}

	private void PASuccessful()
	{
		this.noPAThisRound = false;
	}

	public static DialogueSystem Instance
	{
		get
		{
			return DialogueSystem.instance;
		}
	}

	public bool NoPAThisRound
	{
		get
		{
			return this.noPAThisRound;
		}
		set
		{
			this.noPAThisRound = value;
		}
	}

	/// <summary>
	/// Appends with no priority check; StartDialogue makes that check before calling here.
	/// </summary>
	public void AddCommandList(DialoguePool _commandList)
	{
		this.allCommandLists.Add(_commandList);
	}

	private IEnumerator CommandListLoop()
	{
        while (true)
        {
            // The queue is strict FIFO: a head whose turn does not match waits here frame by frame
            // and blocks every pool behind it.
            while (this.allCommandLists.Count > 0)
            {
                DialoguePool currentPool = this.allCommandLists[0];
                // A turn type whose value is 0 plays on any turn.
                if (currentPool.turnType == TurnManager.Instance.CurrentTurn || (int)currentPool.turnType == 0)
                {
                    // The dialogue action's tests start before the commands run.
                    if (currentPool.DA)
                    {
                        currentPool.DA.StartDialogueTests(currentPool);
                    }
                    this.current = currentPool;
                    // The head is removed only after its coroutine ends, which is what
                    // InterruptCurrentCommands waits for on current.
                    yield return base.StartCoroutine(this.DoCommands(this.current));
                    this.allCommandLists.RemoveAt(0);
                    this.current = null;
                }
                else
                {
                    yield return null;
                }
            }
            yield return null;
        }
    }

	/// <summary>
	/// Raises onPAMessageSuccess before each pool plays; PASuccessful, subscribed in Start, clears
	/// noPAThisRound through it.
	/// </summary>
	private IEnumerator DoCommands(DialoguePool _commandList)
	{
		if (GlobalEventsManager.Instance.onPAMessageSuccess != null)
		{
			GlobalEventsManager.Instance.onPAMessageSuccess();
		}
		yield return base.StartCoroutine(_commandList.DoCommands());
	}

	/// <summary>
	/// Flags and empties the whole queue, then cancels announcements. A non-interruptable current
	/// pool is flagged but still plays all its commands, so this can wait as long as that pool
	/// runs.
	/// </summary>
	public IEnumerator InterruptCurrentCommands()
	{
        if (this.allCommandLists.Count > 0)
        {
            // Each head is flagged. A head that is not playing is removed here; otherwise the
            // loop waits a frame at a time until CommandListLoop removes it.
            while (this.allCommandLists.Count > 0)
            {
                DialoguePool topOfQueueDP = this.allCommandLists.First<DialoguePool>();
                if (topOfQueueDP != null)
                {
                    topOfQueueDP.Interrupt();
                }
                if (topOfQueueDP != this.current)
                {
                    this.allCommandLists.RemoveAt(0);
                    // Its action's tests still run, so the removed dialogue counts as finished.
                    if (topOfQueueDP != null && topOfQueueDP.DA)
                    {
                        topOfQueueDP.DA.StartDialogueTests(topOfQueueDP);
                    }
                    continue;
                }
                yield return null;
            }
        }
        // Announcements are cancelled even when the queue was already empty.
        yield return base.StartCoroutine(Announcements.Instance.CancelAnnouncements());
	}

    /// <summary>
    /// A pool counts as active while queued, including while it plays, or while any PA message it
    /// produced is still in Announcements' list.
    /// </summary>
    public bool IsMessagePoolActive(DialoguePool _pool)
    {
        if (this.allCommandLists.Contains(_pool))
        {
            return true;
        }
        if (Announcements.Instance.PAMessageList.Count > 0)
        {
            foreach (MessageCommand pAMessageList in Announcements.Instance.PAMessageList)
            {
                if (pAMessageList.pool != _pool)
                {
                    continue;
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// This overload ignores the queue and only reports whether some pool is playing now.
    /// </summary>
    public bool IsMessagePoolActive()
    {
        if (this.current != null)
        {
            return true;
        }
        return false;
    }

    public bool IsMessagePlaying(DialoguePool _pool)
    {
        if (this.current != _pool)
        {
            return false;
        }
        // Unlike CommandListLoop, a turn type of 0 is not treated here as matching every turn.
        if (_pool.turnType != TurnManager.Instance.CurrentTurn)
        {
            return false;
        }
        return true;
    }
	/// <summary>
	/// Member names double as category keys through ToString, so renaming one needs the XML
	/// category renamed to match.
	/// </summary>
	public enum TriggerEvents
	{
		HumanDeath,
		CivEscape,
		SectionClear,
		LevelObjectiveEvent,
		AlienSpotted,
		Switch1Hit,
		Switch2Hit,
		FinalSwitchHit,
		LevelComplete,
		OpeningMessage,
		OpeningMessage2,
		MiscMessage,
		SetPiece1,
		SetPiece2
	}
}
