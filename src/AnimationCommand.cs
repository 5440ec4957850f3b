/*
 * Sets an animator parameter on a dialogue actor. ParseMessageAnimation first turns a text such as
 * "Run true" into a parameter name and one of three modes (trigger, bool or number), storing them
 * in the fields below. DoCommand later resolves actorName through the inherited FindEntityActors
 * and hands the first entity to DoAnimationCommand, which applies the stored mode to that entity's
 * AniController.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

public class AnimationCommand : DialogueCommand
{
    /// <summary>
    /// The three ways this command can touch an animator parameter; ParseMessageAnimation chooses
    /// one from the second word of its input.
    /// </summary>
    enum AnimationCommandType
    {
        Trigger,
        SetNumberValue,
        SetBool
    }
    
    [GameSave]
    public string actorName = string.Empty;
    [GameSave]
    public string animation = string.Empty;

    [GameSave]
    private AnimationCommandType aniCommand = AnimationCommandType.Trigger;
    [GameSave]
    private float numericalValue = -999f;
    [GameSave]
    private bool boolValue = false;

    public override IEnumerator DoCommand()
    {
        // Only the first resolved entity is animated, even when actorName lists several actors.
        Entity user = FindEntityActors(actorName).First();
        if (user != null)
        {
            DoAnimationCommand(user);
        }
        yield break;
    }

    private void DoAnimationCommand(Entity _user)
    {
        if (animation != null)
        {
            if (_user.AniController != null)
            {
                // Trigger is the default mode, kept when the input had fewer than two words or
                // when its second word was neither a bool nor a number.
                if (aniCommand == AnimationCommandType.Trigger)
                {
                    _user.AniController.SetTrigger(animation, 3.0f);
                }
                else
                {
                    if (aniCommand == AnimationCommandType.SetBool)
                    {
                        _user.AniController.SetBool(animation, boolValue);
                    }
                    else if (aniCommand == AnimationCommandType.SetNumberValue)
                    {
                        // Number mode writes the same parameter as both an int and a float, the
                        // int rounded by Mathf.RoundToInt; for example, 2.6 sets the int 3 and the
                        // float 2.6.
                        _user.AniController.SetInt(animation, Mathf.RoundToInt(numericalValue));
                        _user.AniController.SetFloat(animation, numericalValue);
                    }
                }
            }
        }
    }

    public void ParseMessageAnimation(string _animationData)
    {
        // RemoveEmptyEntries lets repeated spaces through, so "Run   true" still yields the two
        // words "Run" and "true".
        List<string> animationData = new List<string>(_animationData.Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries));

        // These fields are reset so that a reused command keeps no mode or value from an earlier
        // message; boolValue is not reset, but it is only read in SetBool mode, which always
        // assigns it.
        this.animation = string.Empty;
        this.numericalValue = -999f;
        this.aniCommand = AnimationCommandType.Trigger;

        if (animationData.Count >= 2)
        {
            string ani = animationData[0];
            string value = animationData[1];

            this.animation = ani;

            float floatValue = -999f;
            bool boolVal = false;
            // Bool is tried before float, so "true" selects SetBool while "1" fails bool.TryParse
            // and becomes SetNumberValue with 1; words after the second are ignored.
            if (bool.TryParse(value, out boolVal))
            {
                this.aniCommand = AnimationCommandType.SetBool;
                
                // bool.TryParse ignores case, so "False", "false" and "FALSE" all set false.
                if(!boolVal)
                {
                    this.boolValue = false;
                }
                else
                {
                    this.boolValue = true;
                }
            }
            else if (float.TryParse(value, out floatValue))
            {
                this.aniCommand = AnimationCommandType.SetNumberValue;
                this.numericalValue = floatValue;
            }
        }
        else
        {
            // With fewer than two words, the raw input, untrimmed, becomes the trigger name, so
            // "Wave" fires the Wave trigger.
            this.animation = _animationData;
        }
    }
}
