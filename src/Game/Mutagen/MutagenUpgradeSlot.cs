/*
 * One node of the mutagen upgrade tree, holding its cost, its upgrade, its prerequisite slots and
 * a saved active flag. A slot only takes effect when it is flagged active and every prerequisite
 * is itself effective, checked recursively. Dependents are found by scanning the manager's slots
 * for ones that list this slot.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix.Saving;

namespace Game.Mutagen
{
	[GameSavePrefab]
	public class MutagenUpgradeSlot : MonoBehaviour
	{
        [ObjectPicker((new string[]{ "Assets/LevelDesign/Upgrades/Mutagen" }), 1f)] public MutagenUpgrade upgrade;
		public int cost;
        [ObjectPicker((new string[] { "Assets/LevelDesign/Upgrades/MutagenSlots" }), 1f)] public List<MutagenUpgradeSlot> prerequisites;

        [GameSave]
		public bool active;
		/// <summary>
		/// Snapshot of active, written and restored by the manager's save and revert.
		/// </summary>
		public bool activeTemp;

		public List<MutagenUpgradeSlot> Dependents
		{
			get
			{
				List<MutagenUpgradeSlot> list = new List<MutagenUpgradeSlot>();

				MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();
				if (manager != null && manager.slots != null)
				{
					foreach(MutagenUpgradeSlot slot in manager.slots)
					{
						if (slot == null)
						{
							continue;
						}

						// Every slot in the manager needs a non-null prerequisites list, or this
						// throws.
						if (slot.prerequisites.Exists(x => x == this))
						{
							list.Add(slot);
						}
					}
				}

				return list;
			}
		}

		public bool IsActive(int _recursionLimit = 15)
		{
            if (active)
            {
				return ArePrerequistitesMet(_recursionLimit);
			}
            else
            {
				return false;
			}
		}

		public bool ArePrerequistitesMet(int _recursionLimit = 15)
		{
			// An empty list returns true before the limit is checked, so a leaf slot counts as met
			// even at depth -1. From a limit of 15, a chain or cycle deeper than that resolves to
			// false.
			if (prerequisites.Count == 0)
			{
				return true;
			}

			if (_recursionLimit < 0)
			{
				return false;
			}

			foreach (MutagenUpgradeSlot prereq in prerequisites)
			{
				// Null entries count as met.
				if (prereq == null)
				{
					continue;
				}

				if (!prereq.IsActive(_recursionLimit - 1))
				{
					return false;
				}
			}

			return true;
		}

		public bool CanAfford
		{
			get
			{
				MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();
				if (manager == null)
				{
					return false;
				}
				return (manager.AvailableMutagen >= cost);
			}
		}

		/// <summary>
		/// Cost is not checked here; callers check CanAfford first. Failing prerequisites also
		/// clears the flag.
		/// </summary>
		public bool TryActivate()
		{
            if (ArePrerequistitesMet())
            {
				active = true;
				return true;
			}
            else
            {
				active = false;
				return active;
			}
		}

		/// <summary>
		/// After the clear, active is false in every case, so this always returns false. With
		/// _disableDependents, the clear cascades through dependents down to the recursion limit.
		/// </summary>
		public bool TryDeactivate(bool _disableDependents = false, int _recursionLimit = 15)
		{
            if (active)
            {
				active = false;
			}

			if (_disableDependents && _recursionLimit >= 0)
			{
				foreach (MutagenUpgradeSlot slot in Dependents)
				{
                    slot.TryDeactivate(true, _recursionLimit - 1);
				}
			}

			return active;
		}

		public void ResetData()
		{
			active = false;
			activeTemp = false;
		}
	}
}
