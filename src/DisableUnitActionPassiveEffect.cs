/*
 * DUAPEConfig says which units (any enemy, any friendly, by label or a listed set) and which
 * action prefabs (all, listed, or all but listed) are blocked. Its private predicates control
 * which inspector lists are shown. DisableUnitActionPassiveEffect wraps one config. The static
 * IsActionDisabled scans every effect registered in PassiveEffectManager and returns true if any
 * enabled effect of this type matches both the unit and the prefab.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using AdvancedInspector;

#pragma warning disable 0618, 0649

[System.Serializable]
[AdvancedInspector(false)]
public class DUAPEConfig
{
	[GameSave][Inspect][Descriptor("Unit Type")] [SerializeField] public UnitTypeEnum unitType;
	[GameSave][Inspect][Descriptor("Scope")] [SerializeField] public PassiveEffect.ActionScopeEnum actionScope;

	[GameSave][Inspect("SpecificSelected")][Descriptor("Target Unit(s)")] [SerializeField] public List<Entity> targets = new List<Entity>();
	[GameSave][Inspect("LabelSelected")][Descriptor("Target Label(s)")] [SerializeField] public List<string> labels = new List<string>();
	[GameSave][Inspect("SpecificActionsSelected")][Descriptor("Action(s)")] [SerializeField] public List<GameObject> actions = new List<GameObject>();
	[GameSave][Inspect("ExceptionsSelected")][Descriptor("Exception(s)")] [SerializeField] public List<GameObject> exceptions = new List<GameObject>();

	/// <summary>
	/// Unit type and scope must be equal, and only the lists they select are compared, in order.
	/// For example, Label configs with labels [a, b] and [b, a] do not match, while differing
	/// targets lists are ignored under Label.
	/// </summary>
	public bool Matches(DUAPEConfig _duape)
	{
		if (_duape.unitType != unitType ||
			_duape.actionScope != actionScope) 
		{
			return false;
		}

		switch (unitType) 
		{
		case UnitTypeEnum.Specific:
			if (!_duape.targets.SequenceEqual(targets))
				return false;
			break;
		case UnitTypeEnum.Label:
			if (!_duape.labels.SequenceEqual(labels))
				return false;
			break;
		}

		switch (actionScope) 
		{
		case PassiveEffect.ActionScopeEnum.SpecificActions:
			if (!_duape.actions.SequenceEqual(actions))
				return false;
			break;
		case PassiveEffect.ActionScopeEnum.AllActionsExcept:
			if (!_duape.exceptions.SequenceEqual(exceptions))
				return false;
			break;
		}

		return true;
	}

	/// <summary>
	/// These four predicates are named in the Inspect attributes, so each list is shown only when
	/// its option is selected.
	/// </summary>
	private bool SpecificSelected()
	{
		return unitType == UnitTypeEnum.Specific;
	}

	private bool LabelSelected()
	{
		return unitType == UnitTypeEnum.Label;
	}

	private bool SpecificActionsSelected()
	{
		return actionScope == PassiveEffect.ActionScopeEnum.SpecificActions;
	}

	private bool ExceptionsSelected()
	{
		return actionScope == PassiveEffect.ActionScopeEnum.AllActionsExcept;
	}
}

[AdvancedInspector(false)]
public class DisableUnitActionPassiveEffect : PassiveEffect
{
	[GameSave]
	[Inspect][DisplayAsParent]
	public DUAPEConfig config = new DUAPEConfig();

	/// <summary>
	/// True if _prefab should be disabled for Entity _usingEnt
	/// </summary>
	public static bool IsActionDisabled(Entity _usingEnt, GameObject _prefab) 
	{
		bool disabled = false;
		// A match can only set disabled to true and never back, so a single matching effect is
		// enough even though the loop keeps scanning.
		foreach (PassiveEffect pe in PassiveEffectManager.Instance.passiveEffects)
		{
			DisableUnitActionPassiveEffect duape = pe as DisableUnitActionPassiveEffect;
			if (duape == null)
				continue;

			if (!duape.enabled)
				continue;

			// Match unitType selection
			switch (duape.config.unitType) 
			{
			// Under AnyEnemy an Alien user skips this effect, and under AnyFriendly every
			// non-Alien user does, so only Alien units match AnyFriendly.
			case UnitTypeEnum.AnyEnemy:
				if (_usingEnt.Faction == Faction.Alien)
					continue;
				break;
			case UnitTypeEnum.AnyFriendly:
				if (_usingEnt.Faction != Faction.Alien)
					continue;
				break;
			case UnitTypeEnum.Label:
				if (!_usingEnt.HasAnyLabel(duape.config.labels))
					continue;
				break;
			case UnitTypeEnum.Specific:
				if (!duape.config.targets.Contains(_usingEnt))
					continue;
				break;
			}
				            // Match actionScope selection
			switch (duape.config.actionScope) 
			{
			case ActionScopeEnum.AllActions:
				disabled = true;
				break;
			// With an empty exceptions list this disables every action.
			case ActionScopeEnum.AllActionsExcept:
				if (!duape.config.exceptions.Contains(_prefab))
					disabled = true;
				break;
			case ActionScopeEnum.SpecificActions:
				if (duape.config.actions.Contains(_prefab))
					disabled = true;
				break;
			}
		}
		return disabled;
	}

}
