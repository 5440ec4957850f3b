/*
 * Represents one spoken line. When run, it either hands itself to Announcements as a PA message or
 * shows a speech bubble on the actor entity, with an optional emotion sound and animator
 * parameter. ParseMessageAnimation splits the animation data beforehand into a parameter name plus
 * a trigger, bool or number mode, which DoAnimationCommand applies.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;
using UnityEngine.UI;

public class MessageCommand : DialogueCommand
{
	enum AnimationCommandType
	{
		Trigger,
		SetNumberValue,
		SetBool
	}

	[GameSaveAttribute]
	private bool boolValue = false;

	[GameSaveAttribute]
	private MessageCommand.AnimationCommandType aniCommand = MessageCommand.AnimationCommandType.Trigger;

	[GameSaveAttribute]
	public string timeOnScreen = string.Empty;

	[GameSaveAttribute]
	public string emotion = string.Empty;

	[GameSaveAttribute]
	public string actorName = string.Empty;

	[GameSaveAttribute]
	public string animation = string.Empty;

	[GameSaveAttribute]
	private float numericalValue = -999f;

	[GameSaveAttribute]
	public TurnManager.TurnType turnAllowed = TurnManager.TurnType.Human;

	/// <summary>
	/// Returns without waiting, so the pool's next command starts at once; pauses come from
	/// separate delay commands.
	/// </summary>
	public override IEnumerator DoCommand()
	{
		EntityVersion();
		yield break;
	}

	private void EntityVersion()
	{
		// The entity lookup uses the name before the rename below.
		Entity entity = this.FindEntityActors(this.actorName).First<Entity>();
		if (this.actorName == "PAMan" || this.actorName == "Pecker")
		{
			this.actorName = "Pecker The PA Man";
		}
		// Any name without "Actor" goes to the PA announcements, the renamed PA names included.
		// Names such as the default Actor0 need a found entity, and otherwise nothing is shown.
		if (!this.actorName.Contains("Actor"))
		{
			Announcements.Instance.AddPAMessage(this);
		}
		else if (entity != null)
		{
			this.SetUpSpeechBubble(entity);
		}
	}

	private void SetUpSpeechBubble(Entity _user)
	{
		if (_user != null && _user.UI.Speech != null)
		{
			float time;
			// An empty or unparsable timeOnScreen falls back to 20.
			if (!float.TryParse(this.timeOnScreen, out time))
			{
				time = 20f;
			}
			_user.UI.Speech.ShowSpeechBubble(this.data, Color.white, time);
			// Recorded once per entity so DialoguePool can hide this bubble when the pool ends.
			if (!this.spokenEntityActors.Contains(_user))
			{
				this.spokenEntityActors.Add(_user);
			}
			if (this.emotion != null && _user.GetEntityAudio != null)
			{
				_user.GetEntityAudio.PlaySimlish(this.emotion, null);
			}
			this.DoAnimationCommand(_user);
		}
	}
	private void DoAnimationCommand(Entity _user)
	{
		if (this.animation != string.Empty && _user.AniController != null)
		{
			switch(this.aniCommand)
			{
				case MessageCommand.AnimationCommandType.Trigger:
				{
					_user.AniController.SetTrigger(this.animation, 3f);
					break;
				}
				case MessageCommand.AnimationCommandType.SetBool:
				{
					_user.AniController.SetBool(this.animation, this.boolValue);
					break;
				}
				case MessageCommand.AnimationCommandType.SetNumberValue:
				{
					// Number mode writes the same parameter both ways; for example, 2.6 sets int 3
					// and float 2.6.
					_user.AniController.SetInt(this.animation, Mathf.RoundToInt(this.numericalValue));
					_user.AniController.SetFloat(this.animation, this.numericalValue);
					break;
				}
			}
		}
	}
	/// <summary>
	/// Examples: "Wave true" gives SetBool on Wave with true; "Speed 1.5" gives SetNumberValue 1.5;
	/// "Wave" gives a Trigger on Wave. "Wave fast" stays a Trigger on Wave, and any tokens after
	/// the second are ignored.
	/// </summary>
	public void ParseMessageAnimation(string _animationData)
	{
		char[] separator = new char[]
		{
			' '
		};
		List<string> strArray = new List<string>(_animationData.Split(separator, StringSplitOptions.RemoveEmptyEntries));
		// Name, number and mode are reset so a reparse keeps none of them from an earlier call.
		this.animation = string.Empty;
		this.numericalValue = -999f;
		this.aniCommand = MessageCommand.AnimationCommandType.Trigger;
		if (strArray.Count >= 2)
		{
			string animationName = strArray[0];
			string valueText = strArray[1];
			this.animation = animationName;
			float numberValue = -999f;
			bool parsedBool = false;
			if (bool.TryParse(valueText, out parsedBool))
			{
				this.aniCommand = MessageCommand.AnimationCommandType.SetBool;
				// bool.TryParse accepts any casing, and its parsed value decides the flag.
				if (!parsedBool)
				{
					this.boolValue = false;
					return;
				}
				else
				{
					this.boolValue = true;
					return;
				}
			}
			else
            {
                if (float.TryParse(valueText, out numberValue))
                {
                    this.aniCommand = MessageCommand.AnimationCommandType.SetNumberValue;
                    this.numericalValue = numberValue;
                    return;
                }
                else
                {
                    return;
                }
            }
		}
        else
        {
            // With a single token the whole input, spaces included, becomes the animation name.
            this.animation = _animationData;
            return;
        }
	}
}
