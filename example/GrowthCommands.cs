using System;
using System.Reflection;
using Game.Mutagen;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Example
{
    /// <summary>
    /// The growth side of the host: lists the selected unit's upgrade tree (the unit card's
    /// BiomassUpgradeButtons) and clicks one of its buttons, and lists the mutagen slots.
    /// </summary>
    public static class GrowthCommands
    {
        /// <summary>The unit card's grid of upgrade buttons.</summary>
        static UpgradeButtonTree Tree()
        {
            UnitCardTemplate card = UnitCardTemplate.Instance;
            return card != null ? (UpgradeButtonTree)typeof(UnitCardTemplate).GetField("upgradeButtons", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(card) : null;
        }

        /// <summary>Prints the biomass pool and the upgrade tree on the unit card: cell, upgrade, cost and state.</summary>
        public static void List()
        {
            if (BiomassManager.Instance != null) Console.WriteLine("Biomass: " + BiomassManager.Instance.Biomass.Value);
            UpgradeButtonTree tree = Tree();
            int shown = 0;
            if (tree != null && UnitCardTemplate.Instance.upgradesUI.gameObject.activeInHierarchy)
            {
                for (int y = 0; y < tree.SizeY; y++)
                {
                    for (int x = 0; x < tree.SizeX; x++)
                    {
                        BiomassUpgradeButton button = tree.Get(x, y);
                        if (button == null || button.upgrade == null || !button.gameObject.activeInHierarchy) continue;
                        Console.WriteLine("  " + x + " " + y + "  " + button.upgrade.UpgradeName + " (" + button.upgrade.biomassCost + " biomass) "
                            + button.upgradeState + (button.Button != null && button.Button.interactable ? "" : " [can't buy now]"));
                        shown++;
                    }
                }
            }
            if (shown == 0) Console.WriteLine("(no upgrade tree: select a unit of yours that has one)");
        }

        /// <summary>Clicks the upgrade tree button at cell _x,_y (as a mouse click would): it buys the upgrade if it may.</summary>
        public static bool Click(string _x, string _y)
        {
            if (!int.TryParse(_x, out int x) || !int.TryParse(_y, out int y)) return false;
            UpgradeButtonTree tree = Tree();
            BiomassUpgradeButton button = tree != null ? tree.Get(x, y) : null;
            if (button == null || button.upgrade == null || !button.gameObject.activeInHierarchy)
            {
                Console.WriteLine("No upgrade at " + x + "," + y + " (upgrades lists them).");
                return true;
            }
            if (EventSystem.current == null) return false;
            string unit = button.entity != null ? button.entity.name : "the unit";
            bool had = button.IsPurchased;
            EventSystem.current.Click(button.gameObject);
            EngineLoop.Run(3, 1f / 30f);
            Console.WriteLine(had ? "[upgrade] " + unit + " already has " + button.upgrade.UpgradeName
                : button.IsPurchased ? "[upgrade] " + unit + " bought " + button.upgrade.UpgradeName
                : "[upgrade] " + button.upgrade.UpgradeName + " not bought (" + button.upgradeState + ")");
            return true;
        }

        /// <summary>Prints the mutagen left and every slot: its button name, cost, whether it is chosen, and what it needs.</summary>
        public static void Mutagens()
        {
            MutagenManager manager = Singleton.GetSingletonOfType<MutagenManager>();
            if (manager == null)
            {
                Console.WriteLine("(no mutagen manager)");
                return;
            }
            Console.WriteLine("Mutagen: " + manager.AvailableMutagen + " of " + manager.TotalMutagen);
            foreach (MutagenUpgradeSlot slot in manager.slots)
            {
                if (slot == null || slot.upgrade == null) continue;
                string needs = string.Join(", ", slot.prerequisites.ConvertAll(p => p.upgrade.TranslatedName));
                Console.WriteLine("  " + slot.upgrade.name + "  " + slot.upgrade.TranslatedName + ", cost " + slot.cost + (slot.IsActive() ? ", chosen" : slot.CanAfford ? "" : ", can't afford")
                    + (needs.Length > 0 ? ", needs " + needs : ""));
            }
        }
    }
}
