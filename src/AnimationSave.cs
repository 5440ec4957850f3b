/*
 * After a load, poses the child legacy Animation at time 0 of each state named in StateTimes. It
 * also adds an event at the end of every clip that calls SaveAnimationPlayed, which records the
 * states still enabled when a clip finishes.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

public class AnimationSave : GameBehaviour
{
	#region Private variables
	Animation ani;
	[HideInInspector, SerializeField]
	private Dictionary<string, float> stateTimes = new Dictionary<string, float>();
	#endregion
	#region Unity Specific Functions
	/// <summary>
	/// Initialization Function
	/// </summary>
	protected override void Awake()
	{
		base.Awake ();
		ani = GetComponentInChildren<Animation>();
	}
	#endregion
	#region Save Loading functions
	public override void OnPostLoad()
	{
		base.OnPostLoad ();
		foreach (string stateName in stateTimes.Keys)
		{
			if (ani[stateName] != null)
			{
				ani[stateName].time = 0;

				// Only the saved names are used here, not their times. Each state is enabled at
				// full weight for one Sample so its first frame is applied, then disabled so it
				// does not keep playing.
				AnimationState state = ani[stateName];
				state.enabled = true;
				state.weight = 1;
				state.normalizedTime = 0;
				ani.Sample();
				state.enabled = false;

			}
		}
		AnimationEvent evt = new AnimationEvent ();
		foreach (AnimationState state in ani)
		{
			AnimationClip clip = ani.GetClip (state.name);
			if (clip) 
			{
				evt.time = clip.length;
				evt.functionName = "SaveAnimationPlayed";
				clip.AddEvent (evt);
			}
		}
	}
	#endregion
	#region Save Calibrating Function
	private void SaveAnimationPlayed()
	{
		foreach (AnimationState state in ani)
		{
			// Only the first time recorded for a state is kept; later plays never overwrite it.
			if (state.enabled && !this.stateTimes.ContainsKey (state.name)) 
				this.stateTimes.Add (state.name, state.time);
		}
	}
	#endregion
	#region Getters and Setters
	[GameSave]
	protected Dictionary<string, float> StateTimes
	{
		get{ return stateTimes; }
		set{ stateTimes = value; }
	}
	#endregion
}
