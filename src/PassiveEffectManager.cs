/*
 * Keeps the saved list of registered passive effects in a single scene object. Instance creates a
 * new GameObject carrying the component when none exists. A later copy found in Awake disables
 * itself and destroys its own GameObject, so the first stays in use.
 */
using System.Collections.Generic;
using UnityEngine;

/// <seealso cref="DisableUnitActionPassiveEffect"/>
/// <seealso cref="DisableUIPassiveEffect"/>
public class PassiveEffectManager : GameBehaviour
{
	static PassiveEffectManager instance;

	[GameSave]
	public List<PassiveEffect> passiveEffects = new List<PassiveEffect>();

	protected override void Awake()
	{
		base.Awake();
		if (!instance)
			instance = this;
		else
		{
			enabled = false;
			Destroy(gameObject);
			gameObject.SetActive (false);
		}
	}

	public static PassiveEffectManager Instance
	{
	    get 
		{
		    if (instance == null) 
		    {
		    instance = new GameObject("PassiveEffectManager").AddComponent<PassiveEffectManager>();
		    }		
		    return instance;
	    }	
	}
}
