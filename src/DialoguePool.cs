/*
 * Builds one playable dialogue variation from an XML node, turning its child elements into an
 * ordered list of dialogue commands plus play options: unique, priority and restrict tags. The
 * dialogue system later plays that list through DoCommands, which stamps each command with this
 * pool and the current turn count. An Interrupt call makes the rest of an interruptable list be
 * skipped. Allowed decides from the restrict tags whether the pool fits a tag filter.
 */
using Solnelix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

public class DialoguePool
{
	/// <summary>
	/// Set by Interrupt and never cleared here, so an interrupted pool stays interrupted.
	/// </summary>
	[GameSaveAttribute]
	private bool isInterrupted = false;

	[GameSaveAttribute]
	private List<DialogueCommand> commands = new List<DialogueCommand>();

	private DialogueAction da;

	[GameSaveAttribute]
	private bool isInterruptable = true;

	/// <summary>
	/// Defaults to true, so a variation without a unique attribute is removed from its category
	/// after its first draw.
	/// </summary>
	[GameSaveAttribute]
	private bool isUnique = true;

	/// <summary>
	/// Lower values preempt: DialogueSystem interrupts and clears the queue when a new pool's value
	/// is below the queue head's.
	/// </summary>
	[GameSaveAttribute]
	private int priorityValue = 99;

	[GameSaveAttribute]
	public TurnManager.TurnType turnType = TurnManager.TurnType.Human;

	[GameSaveAttribute]
	public string dialogueAudio = string.Empty;

	/// <summary>
	/// Tag expression joined by " and " and " or "; empty means no restriction (see Allowed).
	/// </summary>
	[GameSaveAttribute]
	private string restrictTags = string.Empty;

	/// <summary>
	/// Reads the pool options from the variation's attributes, then maps child elements to
	/// commands. The known children are line, wait, hide and animation. Any other child, including
	/// a text or comment node, logs an unknown-command error and adds nothing.
	/// </summary>
	public void ParseCommands(XmlNode _variationNode)
	{
		XmlAttribute item = _variationNode.Attributes["unique"];
		if (item != null)
		{
			// TryParse writes its out value even on failure, so an unparsable value such as "yes"
			// sets isUnique to false rather than keeping the default.
			bool.TryParse(item.Value, out this.isUnique);
		}
		XmlAttribute xmlAttribute = _variationNode.Attributes["restrict"];
        if (xmlAttribute != null)
        {
            this.SetRestrictTags(xmlAttribute.Value);
        }
		XmlAttribute xmlAttribute1 = _variationNode.Attributes["priorityValue"];
		if (xmlAttribute1 != null)
		{
			// Likewise an unparsable priorityValue leaves 0, which lets this pool preempt any
			// queued head with a higher value.
			int.TryParse(xmlAttribute1.Value, out this.priorityValue);
		}
		XmlNodeList childNodes = _variationNode.ChildNodes;
		for (int i = 0; i < childNodes.Count; i++)
		{
			XmlNode child = childNodes.Item(i);
			// Text and comment children have no attribute collection, so these reads are guarded;
			// a child without an actor attribute is assigned to Actor0.
			XmlAttribute actorAttribute = child.Attributes != null ? child.Attributes["actor"] : null;
			XmlAttribute animationAttribute = child.Attributes != null ? child.Attributes["animation"] : null;
			string actorName = "Actor0";
			if (actorAttribute != null)
			{
				actorName = actorAttribute.Value;
			}
			string name = child.Name;
			if (name != null)
			{
                if (!(name == "line"))
                {
                    if (name == "wait")
                    {
                        this.commands.Add(new DelayCommand()
                        {
                            data = child.InnerText
                        });
                        continue;
                    }
                    else
                    {
                        if (name == "hide")
                        {
                            this.commands.Add(new HideBubbleCommand()
                            {
                                actorNames = actorName
                            });
                            continue;
                        }
                        else
                        {
                            if (name == "animation")
                            {
                                AnimationCommand animationCommand = new AnimationCommand()
                                {
                                    data = child.InnerText,
                                    actorName = actorName
                                };
                                if (animationAttribute != null)
                                {
                                    animationCommand.ParseMessageAnimation(animationAttribute.Value);
                                }
                                this.commands.Add(animationCommand);
                                continue;
                            }
                        }
                    }
                }
                else
                {
                    MessageCommand messageCommand = new MessageCommand()
                    {
                        data = child.InnerText,
                        actorName = actorName
                    };
                    XmlAttribute xmlAttribute2 = child.Attributes["timeOnScreen"];
                    if (xmlAttribute2 != null)
                    {
                        messageCommand.timeOnScreen = xmlAttribute2.Value;
                    }
                    this.commands.Add(messageCommand);
                    // An optional delay attribute becomes a separate DelayCommand queued right
                    // after the message, so the pause follows the line.
                    XmlAttribute xmlAttribute3 = child.Attributes["delay"];
                    if (xmlAttribute3 != null)
                    {
                        DelayCommand delayCommand = new DelayCommand()
                        {
                            data = xmlAttribute3.Value
                        };
                        this.commands.Add(delayCommand);
                    }
                    XmlAttribute xmlAttribute4 = child.Attributes["emotion"];
                    if (xmlAttribute4 != null)
                    {
                        messageCommand.emotion = xmlAttribute4.Value;
                    }
                    if (animationAttribute != null)
                    {
                        messageCommand.ParseMessageAnimation(animationAttribute.Value);
                    }
                    continue;
                }
			}
			Debug.LogError("Unknown Command: " + child.Name);
		}
	}

	/// <summary>
	/// Passes the same actor list, which StartDialogue may leave null, to each command in order.
	/// </summary>
	public void SetOverrideActors(List<Entity> _actors)
	{
		using (List<DialogueCommand>.Enumerator enumerator = this.commands.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.SetOverrideActors(_actors);
			}
		}
	}

	public void SetInteruptable(bool _interuptable)
	{
		this.isInterruptable = _interuptable;
	}

	/// <summary>
	/// Runs each command as its own coroutine on the DialogueSystem and waits for it to finish
	/// before starting the next.
	/// </summary>
	public IEnumerator DoCommands()
	{
		List<DialogueCommand>.Enumerator enumerator = this.commands.GetEnumerator();
            while (enumerator.MoveNext())
            {
                DialogueCommand current = enumerator.Current;
                current.pool = this;
                current.turnStarted = TurnManager.Instance.TurnCount;
                // This reduces to: run unless the pool is both interruptable and interrupted.
                // Interrupting a three-line interruptable pool during line one lets that line
                // finish, while lines two and three are stamped but skipped.
                if (!this.isInterruptable || (!this.isInterrupted && this.isInterruptable))
                {
                    yield return DialogueSystem.Instance.StartCoroutine(current.DoCommand());
                }
            }

        // After playing or skipping, the current bubble is hidden for every actor any command
        // spoke through.
        enumerator = this.commands.GetEnumerator();
        while (enumerator.MoveNext())
	    {
	        DialogueCommand current2 = enumerator.Current;
	        foreach (Entity spokenEntityActor in current2.spokenEntityActors)
	        {
	            if (spokenEntityActor != null && spokenEntityActor.UI != null)
	            {
	                if (spokenEntityActor.UI.Speech != null)
	                {
	                    spokenEntityActor.UI.Speech.HideCurrentBubble();
	                }
	            }
	        }
	    }
    }

	public bool IsInterrupted
	{
		get
		{
			return this.isInterrupted;
		}
	}

	public void Interrupt()
	{
		this.isInterrupted = true;
	}

	public void DebugCommands()
	{
	}

	/// <summary>
	/// Collapses double spaces so "a  and b" still splits on the single-spaced " and " separator.
	/// </summary>
	public void SetRestrictTags(string _restrictTags)
	{
		this.restrictTags = _restrictTags.Replace("  ", " ");
	}

	/// <summary>
	/// Active means queued in DialogueSystem or still held as a PA message by Announcements.
	/// </summary>
	public bool IsActive
	{
		get
		{
			return DialogueSystem.Instance.IsMessagePoolActive(this);
		}
	}

	/// <summary>
	/// Playing means it is the system's current pool and its turn type equals the current turn.
	/// </summary>
	public bool IsPlaying
	{
		get
		{
			return DialogueSystem.Instance.IsMessagePlaying(this);
		}
	}

	public bool IsUnique
	{
		get
		{
			return this.isUnique;
		}
	}

	[GameSaveAttribute]
	public DialogueAction DA
	{
		get
		{
			return this.da;
		}
		set
		{
			this.da = value;
		}
	}

	/// <summary>
	/// Treats restrictTags as AND groups of OR alternatives, each matched as a substring of the
	/// lowercased filter. For example, tags "night or rain and indoor" with filter "Rain Indoor"
	/// give true: "night or rain" matches on "rain" and "indoor" matches. Filter "" fails every
	/// group.
	/// </summary>
	public bool Allowed(string _restrictTagFilter)
	{
		if (this.restrictTags.Length == 0)
		{
			return true;
		}
		_restrictTagFilter = _restrictTagFilter.ToLower();
        string[] andSeparator = new string[] { " and " };
        string[] orSeparator = new string[] { " or " };
        // Only the groups are lowercased, so the and-split is case-sensitive and " AND " stays
        // inside one group.
        List<string> andGroups = new List<string>(this.restrictTags.Split(andSeparator, StringSplitOptions.RemoveEmptyEntries));
        foreach (string str in andGroups)
        {
            bool groupMatched = false;
            string[] alternatives = str.ToLower().Split(orSeparator, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < alternatives.Length; i++)
            {
                // Substring match, so the alternative "door" also matches the filter "indoor".
                if (_restrictTagFilter.Contains(alternatives[i]))
                {
                    groupMatched = true;
                    break;
                }
            }
            if (!groupMatched)
            {
                return false;
            }
        }
        return true;
	}

	public int PriorityValue
	{
		get
		{
			return this.priorityValue;
		}
	}
}
