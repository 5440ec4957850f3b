/*
 * Holds the mutagen upgrade slots, works out the mutagen that completed missions have earned, and
 * subtracts the cost of slots flagged active. It also gathers the abilities that active upgrades
 * grant to a unit, and snapshots or restores each slot's active flag. Spending is never stored: it
 * is recomputed from the active flags on every read. RevertSlotConfiguration only undoes edits
 * made after the last SaveSlotConfiguration.
 */
using System.Collections.Generic;
using Game.Abilities;
using UnityEngine;

namespace Game.Mutagen
{
    [System.Serializable]
    public class MutagenEffect
    {
        /// <summary>
        /// GetAbilities matches this unit by Identifier, not by reference.
        /// </summary>
        [ObjectPicker((new string[] { "Assets/LevelDesign/Prefabs/Units" }), 0.4f, new string[] { "faction" })] public Entity unit;
        [ObjectPicker((new string[] { "Assets/LevelDesign/NewAbilities" }), 0.7f, new string[] { "abilityType" })] public List<Ability> abilities;
    }

    public class MutagenManager : MonoBehaviour
    {
        public List<MutagenUpgradeSlot> slots;
        /// <summary>
        /// -1 means no override. Any value of 0 or more replaces the mission-based total outright,
        /// zero included.
        /// </summary>
        private int overwriteMutagen = -1;

        public int AvailableMutagen
        {
            get
            {
                // Only the raw active flag counts, not IsActive. Nothing clamps the result.
                // Example: a total of 10 with active slots costing 3 and 4 leaves 3, and costs of
                // 8 and 4 would give -2.
                int mutagenSpent = 0;
                foreach (MutagenUpgradeSlot slot in slots)
                {
                    if (slot != null && slot.active)
                    {
                        mutagenSpent += slot.cost;
                    }
                }
                return TotalMutagen - mutagenSpent;
            }
        }

        public int TotalMutagen
        {
            get
            {
                if (overwriteMutagen >= 0)
                {
                    return overwriteMutagen;
                }

                int total = 0;
                if (CampaignProgress.Instance != null)
                {
                    foreach (Mission mission in CampaignProgress.Instance.missions)
                    {
                        if (mission == null)
                        {
                            continue;
                        }

                        if (!mission.Completed)
                        {
                            // Missions aren't completed by default and this also happens to weed out dead civilians
                            continue;
                        }

                        // An override replaces the sum built so far, and later completed missions
                        // still add on top, so mission order matters. Example: A gives 5, B
                        // overrides to 12, C gives 3, for a total of 15.
                        if (mission.applyMutagenOverride)
                        {
                            total = mission.MutagenTotalOverride;
                        }
                        else
                        {
                            total += mission.RecentStats.TotalMutagen;
                        }
                    }
                }
                return total;
            }
        }

        public int OverwriteMutagen
        {
            get { return overwriteMutagen; }
            set { overwriteMutagen = value; }
        }

        /// <summary>
        /// _unit must be non-null. Abilities from several matching effects or slots are appended in
        /// slot order, and duplicates are kept. Prerequisites are not checked here, only the active
        /// flag.
        /// </summary>
        public List<Ability> GetAbilities(Entity _unit)
        {
            List<Ability> _abilities = new List<Ability>();
            foreach (MutagenUpgradeSlot slot in slots)
            {
                if (slot == null)
                {
                    continue;
                }

                if (!slot.active)
                {
                    continue;
                }

                if (slot.upgrade == null || slot.upgrade.effects == null)
                {
                    continue;
                }

                foreach (MutagenEffect effect in slot.upgrade.effects)
                {
                    if (effect.unit != null && _unit.Identifier == effect.unit.Identifier)
                    {
                        _abilities.AddRange(effect.abilities);
                    }
                }
            }
            return _abilities;
        }

        /// <summary>
        /// Copies active into activeTemp for every non-null slot, making this the state a later
        /// revert returns to.
        /// </summary>
        public void SaveSlotConfiguration()
        {
            foreach (MutagenUpgradeSlot slot in slots)
            {
                if (slot != null)
                {
                    slot.activeTemp = slot.active;
                }
            }
        }

        public void RevertSlotConfiguration()
        {
            foreach (MutagenUpgradeSlot slot in slots)
            {
                if (slot != null)
                {
                    slot.active = slot.activeTemp;
                }
            }
        }

        /// <summary>
        /// Clears both active and activeTemp, so a revert after a reset keeps the slots inactive.
        /// </summary>
        public void ResetData()
        {
            foreach (MutagenUpgradeSlot slot in slots)
            {
                if (slot == null)
                {
                    continue;
                }

                slot.ResetData();
            }
        }
    }
}
