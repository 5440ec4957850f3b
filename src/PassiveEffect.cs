/*
 * Base for serializable passive effects with a saved enabled flag. Init adds the instance to
 * PassiveEffectManager's list and leaves it disabled until Enable is called.
 */
using UnityEngine;

#pragma warning disable 0618, 0649

[System.Serializable]
public class PassiveEffect 
{
	public enum ActionScopeEnum
	{
		SpecificActions,
		AllActions,
		AllActionsExcept
	}

	public enum UIScopeEnum
	{
		SpecificUI,
		AllUI,
		AllUIExcept
	}
	[GameSave]
	protected bool enabled;

	public virtual void Init()
	{
		PassiveEffectManager.Instance.passiveEffects.Add (this);

		Disable();
	}
	public void Enable()
	{
		enabled = true;
	}
	
	public void Disable()
	{
		enabled = false;
	}

	public bool Enabled
	{
		get{return enabled;}
	}
}
