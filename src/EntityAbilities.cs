/*
 * Manages an entity's ability instances. Each instance is created from an ability prefab, placed
 * under the user, and tracked both in a prefab-to-instances dictionary and in a flat list, and
 * both are saved. Entity.Awake calls Init to set the user; after loading, OnPostLoadFirst adds
 * starting and mutagen abilities and OnPostLoad re-initialises saved instances. Lookups work by
 * prefab reference or by a substring of PrefabName, removal destroys instances and drops empty
 * entries, and a list of disabled prefabs is checked per instance and refreshes the HUD ability
 * bar when changed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Game.Abilities;
using Game.Mutagen;
using Solnelix;
using Solnelix.Saving;
using UnityEngine;

[Serializable, RequireComponent(typeof(Entity))]
public class EntityAbilities : GameBehaviour
{
    [ObjectPicker(new string[] { "Assets/LevelDesign/NewAbilities" }, 0.7f, new string[] { "abilityType" }), SerializeField]
	private List<Ability> startingAbilities = new List<Ability>();

    [ObjectPicker(new string[] { "Assets/LevelDesign/NewAbilities" }, 0.7f, new string[] { "abilityType" }), GameSave, SerializeField]
    private List<Ability> disabledAbilityPrefabs;

	[GameSave]
    private Dictionary<Ability, List<Ability>> prefab2Instance = new Dictionary<Ability, List<Ability>>();

	[GameSave]
    private List<Ability> instances = new List<Ability>();

	private Entity user;

	public void Init(Entity _user)
	{
		user = _user;
	}

	public override void OnPostLoadFirst()
	{
		base.OnPostLoadFirst();

		// Starting abilities are added before mutagen ones, so when both supply the same
		// single-instance prefab, the starting copy is kept and the later one is rejected.
		startingAbilities.ForEach(x => AddAbility(x));

        string identifier = HashConversion.Object2Hash(gameObject);

		MutagenManager mutagenManager = Singleton.GetSingletonOfType<MutagenManager>();
		if (mutagenManager != null)
		{
			List<Ability> mutagenAbilities = mutagenManager.GetAbilities(user);
			foreach (Ability ab in mutagenAbilities)
			{
				AddAbility(ab);
			}
		}
		else
		{
			Debug.LogError("NO MUTAGEN MANAGER - NO MUTAGENS ADDED TO: " + name);
		}
	}

	public override void OnPostLoad()
	{
		base.OnPostLoad();

		// Saved instances need Init again to point back at the user; null entries are skipped.
		if (instances == null)
		{
			instances = new List<Ability>();
		}

		instances.ForEach(x =>
		{
			if (x != null)
			{
				x.Init(user);
			}
		});
    }

	public void AddAbility(Ability _prefabAbility)
	{
		CreateAbility(_prefabAbility);
	}

	public Ability CreateAbility(Ability _prefabAbility)
	{
		// Returns null for a null or non-prefab argument, or when the prefab disallows multiples
		// and an instance already exists. The dictionary entry is created before CreateInstance
		// because CreateInstance indexes it directly.
		if (_prefabAbility == null)
		{
			return null;
		}

		//Make sure that it is a valid prefab
		if (!_prefabAbility.gameObject.IsPrefab())
		{
			return null;
		}

		//Do some check
		if (!_prefabAbility.AllowMultiple && prefab2Instance.ContainsKey(_prefabAbility) && prefab2Instance[_prefabAbility].Count > 0)
		{
			return null;
		}

		//Create instance entries
		if (!prefab2Instance.ContainsKey(_prefabAbility))
		{
			prefab2Instance.Add(_prefabAbility, new List<Ability>());
		}



		//Create it
		return CreateInstance(_prefabAbility);
	}

	private Ability CreateInstance(Ability _prefabAbility)
	{
		Ability ability = null;

		//Create ability
		GameObject abObject = InstantiateWrapper.Instantiate(_prefabAbility.gameObject, Vector3.zero, Quaternion.identity, string.Empty);
		ability = abObject.GetComponent<Ability>();
		// Each instance lives under a child of the user named AbilityInstances, which is found or
		// created on demand.
		ability.transform.Reset(user.transform.FindChildOrCreate("AbilityInstances"));

		
		//Add it in the dictionaries
		prefab2Instance[_prefabAbility].Add(ability);
		instances.Add(ability);

		//Initialise it
		ability.Init(user);

		//Fire events
		if (!InitialisationManager.Initialising)
		{
			// Gain events are skipped while initialisation runs, so startup additions raise no
			// events.
			user.Events.onAbilityGained.Invoke(_prefabAbility, ability, user);
			GlobalEventsManager.Instance.onAbilityGained.Invoke(_prefabAbility, ability, user);
		}

		//Return it for fun
		return ability;
	}

	public void UseAbility(Ability _ability)
	{
		StartCoroutine(AbilityCoroutine(_ability));
	}

	private IEnumerator AbilityCoroutine(Ability _ability)
	{
		// Uses the first instance of the prefab, with the user as its only target, and does
		// nothing if there is none or it is not usable. It then handles the reactions queue pass
		// by pass, pausing one second of real time after each pass, and ends only when the queue
		// is empty.
		List<Target> targets = new List<Target>();

		//User doing the reactions
		if (HasAbility(_ability))
		{
			Ability instanceAbility = GetAbility(_ability).First();

			if (instanceAbility.IsUsable)
			{
				targets.Add(new Target(user.gameObject, TargetType.User));

				instanceAbility.OnActivate(targets);

				while (Reactions.Instance.Queue.Count > 0)
				{
					yield return StartCoroutine(Reactions.Instance.HandleReactions());

					yield return new WaitForSecondsRealtime(1f);
				}
			}
		}
	}

	public List<Ability> Instances
	{
		get
		{
			// Prunes destroyed instances before returning the live list.
			instances.RemoveAll(x => x == null);
			return instances;
		}
	}

	public Ability Instance2Prefab(Ability _abilityInstance)
	{
		foreach (var kv in prefab2Instance)
		{
			if (kv.Value.Contains(_abilityInstance))
			{
				return kv.Key;
			}
		}

		return null;
	}

	public bool HasAbility(Ability _abilityPrefab)
	{
		return prefab2Instance.ContainsKey(_abilityPrefab) && prefab2Instance[_abilityPrefab].Count > 0;
	}

	public bool HasAbility(string _abilityPrefabName)
	{
		// Matches by substring, so a name that is part of a longer prefab name also counts.
		return instances.Exists(x => x.PrefabName.Contains(_abilityPrefabName));   
	}

	public List<Ability> GetAbility(Ability _abilityPrefab)
	{
		// Returns the live dictionary list when it is non-empty, so changes by the caller alter
		// the tracked state; otherwise returns a fresh empty list.
		if(prefab2Instance.ContainsKey(_abilityPrefab) && prefab2Instance[_abilityPrefab].Count > 0)
		{
			return prefab2Instance[_abilityPrefab];
		}

		return new List<Ability>();
	}

    public List<Ability> GetAbility(string _abilityPrefabName)
    {
        return instances.FindAll(x => x.PrefabName.Contains(_abilityPrefabName));
    }

    public bool IsAbilityDisabled(Ability _abilityInstance)
    {
        // The disabled list holds prefabs, so an instance is looked up through its Prefab.
        return disabledAbilityPrefabs.Contains(_abilityInstance.Prefab);
    }

    public void EnableAbility(Ability _prefab)
    {
        disabledAbilityPrefabs.Remove(_prefab);

        HUD.Instance.abilityBar.UpdateEntityBar(user);
    }

    public void DisableAbility(Ability _prefab)
    {
        if(!disabledAbilityPrefabs.Contains(_prefab))
        {
            disabledAbilityPrefabs.Add(_prefab);
        }

        HUD.Instance.abilityBar.UpdateEntityBar(user);
    }

    public void DisableAllAbilities()
    {
        // Only starting abilities are disabled; abilities added later, such as mutagen ones, stay
        // enabled.
        for (int i = 0; i < startingAbilities.Count; i++)
        {
            DisableAbility(startingAbilities[i]);
        }
    }

	public void RemoveAbility(Ability _prefab)
	{
		RemoveAbilityPrefab(_prefab, Game.Abilities.Effects.RemovalAmount.All);
	}

	public void RemoveAbilityPrefab(Ability _abilityPrefab, Game.Abilities.Effects.RemovalAmount _remove)
	{
		List<Ability> instances = GetAbility(_abilityPrefab);

		if(instances != null)
		{
			instances.RemoveAll(x => x == null);

			// The loop ends because RemoveAbilityInstance removes from this same live list;
			// RemovalAmount.One stops it after the first removal.
			while (instances.Count > 0)
			{
				RemoveAbilityInstance(instances.First());

				if (_remove == Game.Abilities.Effects.RemovalAmount.One)
				{
					break;
				}
			}
		}
	}

	public void RemoveAbilityInstance(Ability _abilityInstance)
	{
		Ability prefab = Instance2Prefab(_abilityInstance);

		List<Ability> abilityInstances = GetAbility(prefab);

		if (abilityInstances != null && abilityInstances.Contains(_abilityInstance))
		{
			abilityInstances.RemoveAll(x => x == null);

			abilityInstances.Remove(_abilityInstance);
			instances.Remove(_abilityInstance);

			_abilityInstance.ClearAllEffectInstances();

			Destroy(_abilityInstance.gameObject);
		}

		// Dropping the emptied entry makes HasAbility report false and lets a single-instance
		// prefab be created again.
		if (abilityInstances == null || abilityInstances.Count == 0)
		{
			prefab2Instance.Remove(prefab);
		}
	}

	public bool HasAbilityInUse
	{
		get
		{
			return Instances.Exists(x => x.InUse);			
		}
	}

	public bool HasAbilityEffectInUse
	{
		get
		{
			return Instances.Exists(x => x.IsEffectInUse);
		}
	}

	public Ability AbilityInUse
	{
		get
		{
			return Instances.Find(x => x.InUse);
		}
	}

	public List<Ability> StartingAbilities
	{
		get
		{
			return startingAbilities;
		}
	}

	public List<Ability> PotentialAbilities
	{
		get
		{
			List<Ability> toReturn = new List<Ability>();
            MutagenManager mutagenManager = Singleton.GetSingletonOfType<MutagenManager>();

            toReturn.AddRange(startingAbilities);

			if (mutagenManager != null)
			{
				// Falls back to GetComponent when Init has not run yet. Both sources are appended
				// as they are, so a prefab can appear twice.
				toReturn.AddRange(mutagenManager.GetAbilities(user != null ? user : GetComponent<Entity>()));
			}

			return toReturn;
		}
	}
}
