/*
 * Fires when the game turns one entity into another, if the old entity matches
 * previousEntityLabels and the new one matches newEntityLabels. Each list can require all of its
 * labels or any one of them. The handler is subscribed in OnPostLoad, and only while the trigger
 * has not yet fired.
 */
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;


[AddComponentMenu("Triggers/Transformed Trigger")]
public class TransformedTrigger : Trigger
{
	[Inspect][Tooltip("What labels should the old entity have for this to trigger")]
	public List<string> previousEntityLabels = new List<string>();
	[Inspect]
	public bool requiresAllPreviousLabels = true;
	[Inspect][Tooltip("What labels should the new entity have for this to trigger")]
	public List<string> newEntityLabels = new List<string>();
	[Inspect]
	public bool requiresAllNewLabels = true;


	public override void OnPostLoad()
    {
        base.OnPostLoad();
        // A trigger already marked Triggered does not subscribe again.
        if (!Triggered)
        {
            GlobalEventsManager.Instance.onEntityTransformed += CheckTransformation;
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

	/// <summary>
	/// The old entity is checked first; if it fails, the new entity is not tested.
	/// </summary>
	private void CheckTransformation(Entity _oldEnt, Entity _newEnt)
	{
		if(CheckLabels(_oldEnt, previousEntityLabels, requiresAllPreviousLabels)
			&& CheckLabels(_newEnt, newEntityLabels, requiresAllNewLabels))
		{
			SetOffTrigger();
		}
	}

	/// <summary>
	/// Returns false for a null entity and true for an empty label list. In all-labels mode a null
	/// label also returns false. Example: labels ["a","b"] on an entity with only "a" gives false
	/// in all-labels mode and true in any-label mode.
	/// </summary>
	private bool CheckLabels(Entity _ent, List<string> _labelList, bool requiresAllLabels)
    {
		if(_ent != null)
		{
			if (_labelList.Count > 0)
			{
				if (requiresAllLabels)
				{
					foreach (string label in _labelList)
					{
						// Test for error
						if (label == null)
						{
							return false;
						}
						// Check if ent has required label
						if (!_ent.HasLabel(label))
						{
							return false;
						}
					}
				}
				else
				{
					// Check if ent has any required labels
					if (_ent.HasAnyLabel(_labelList))
					{
						return true;
					}
					return false;
				}
			}
			return true;
		}
		return false;
    }
}
