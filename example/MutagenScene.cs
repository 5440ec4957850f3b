using System.Collections.Generic;
using System.Reflection;
using Game.Abilities;
using Game.Abilities.Effects;
using Game.Mutagen;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The mutagens, as the editor sets them up: the MutagenManager that the game keeps across
    /// scenes with its Singleton component (its slots are prefab assets whose chosen state lives
    /// on them, as the missions' does), and the "MutagenMenu" scene that the campaign terminal's
    /// deploy button goes through for every mission after the first: one MutagenUpgradeSlotUI
    /// button per slot, the mutagen left to spend (MutagenTotalUI), and the Deploy button
    /// (MutagenConfirmUI keeps the choice, DeployToMission loads the current mission) and the
    /// Back button (the choice is reverted, back to the main menu).
    /// </summary>
    public static class MutagenScene
    {
        public const string Name = "MutagenMenu";
        /// <summary>The unit kind (Entity identifier) the lifeform's mutagens apply to.</summary>
        public const string LifeformIdentifier = "lifeform";
        /// <summary>The mutagens (slot upgrade names), their costs and the ability each gives the lifeform.</summary>
        public const string Regenerate = "Regenerate", Spines = "Spines";
        public const int RegenerateCost = 100, SpinesCost = 100;

        static MutagenUpgradeSlot[] slots;

        #region Manager
        /// <summary>The MutagenManager kept across scenes by the game's Singleton component; the existing one if any.</summary>
        public static MutagenManager Manager()
        {
            // Found as well as looked up: a scene being built has not woken its Singleton yet.
            MutagenManager existing = Singleton.GetSingletonOfType<MutagenManager>();
            if (existing == null) existing = Object.FindObjectOfType<MutagenManager>();
            if (existing != null) return existing;
            GameObject go = Scenes.Make("MutagenManager");
            go.SetActive(false);
            var manager = go.AddComponent<MutagenManager>();
            manager.slots = new List<MutagenUpgradeSlot>(Slots());
            go.AddComponent<Singleton>().Set("singletonType", manager);
            go.SetActive(true);
            return manager;
        }

        /// <summary>
        /// The mutagen slots (prefab assets, made once): Regenerate, and Spines which needs
        /// Regenerate first. Each upgrade gives the lifeform kind one ability.
        /// </summary>
        static MutagenUpgradeSlot[] Slots()
        {
            if (slots != null && slots[0] != null) return slots;
            GameObject kind = EngineLoop.NewPrefab("unit_lifeform");
            kind.AddComponent<Entity>().Set("identifier", LifeformIdentifier);
            Entity lifeform = kind.GetComponent<Entity>();

            MutagenUpgradeSlot regenerate = Slot(Regenerate, RegenerateCost, Upgrade(Regenerate, lifeform, Heal("abl_active_regenerate", "Regenerate", 2)));
            MutagenUpgradeSlot spines = Slot(Spines, SpinesCost, Upgrade(Spines, lifeform, Spit("abl_active_spines", "Spines", 2)));
            spines.prerequisites.Add(regenerate);
            slots = new[] { regenerate, spines };
            return slots;
        }

        static MutagenUpgradeSlot Slot(string _name, int _cost, MutagenUpgrade _upgrade)
        {
            var slot = EngineLoop.NewPrefab("slot_" + _name.ToLowerInvariant()).AddComponent<MutagenUpgradeSlot>();
            slot.upgrade = _upgrade;
            slot.cost = _cost;
            slot.prerequisites = new List<MutagenUpgradeSlot>();
            return slot;
        }

        static MutagenUpgrade Upgrade(string _name, Entity _unit, Ability _ability)
        {
            // The prefab's name is the slot button's; its texts are terms.
            var upgrade = EngineLoop.NewPrefab("Mutagen_" + _name).AddComponent<MutagenUpgrade>();
            upgrade.upgradeName = "mutagens/" + _name.ToLowerInvariant();
            upgrade.tooltip = upgrade.upgradeName + "/tip";
            upgrade.effects.Add(new MutagenEffect { unit = _unit, abilities = new List<Ability> { _ability } });
            return upgrade;
        }

        /// <summary>An activated ability that heals the user by _amount for 2 AP (no target to pick).</summary>
        static Ability Heal(string _prefab, string _name, int _amount)
        {
            GameObject prefab = EngineLoop.NewPrefab(_prefab);
            var ability = prefab.AddComponent<Ability>();
            var pick = new ActivatedAbilityConfig();
            pick.Set("pickMode", ActivatedAbilityConfig.PickMode.None);
            ability.Set("abilityType", AbilityType.Activated).Set("displayName", _name).Set("apCost", 2)
                .Set("activatedAbilityConfig", pick).Set("cameraPan", false);
            prefab.AddComponent<HealEffect>().Set("amount", _amount)
                .Set("aoeConfig", GrowthScene.Area(TargetType.User, TargetConfig.EffectTargetTypes.User, 0f));
            return UnitKit.Texts(ability, _name);
        }

        /// <summary>An activated ability that hits an enemy up to 2 tiles away for _damage, costing 2 AP.</summary>
        static Ability Spit(string _prefab, string _name, int _damage)
        {
            GameObject prefab = EngineLoop.NewPrefab(_prefab);
            var ability = prefab.AddComponent<Ability>();
            var pick = new ActivatedAbilityConfig();
            pick.Set("pickConfig", GrowthScene.Area(TargetType.User, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive, 2f));
            ability.Set("abilityType", AbilityType.Activated).Set("displayName", _name).Set("apCost", 2)
                .Set("activatedAbilityConfig", pick).Set("cameraPan", false);
            prefab.AddComponent<DamageEffect>().Set("damage", _damage)
                .Set("aoeConfig", GrowthScene.Area(TargetType.PickTarget, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive, 0f));
            return UnitKit.Texts(ability, _name);
        }
        #endregion

        #region Main menu
        /// <summary>The campaign terminal's deploy button: the LoadSceneByName that DisplayMissionDetails sends later missions through.</summary>
        public static void MainMenu(DisplayMissionDetails _details)
        {
            var deploy = (Button)typeof(DisplayMissionDetails).GetField("deployButton", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(_details);
            if (deploy.GetComponent<LoadSceneByName>() == null) deploy.gameObject.AddComponent<LoadSceneByName>();
        }
        #endregion

        #region MutagenMenu
        /// <summary>The "MutagenMenu" scene: the slot buttons, the mutagen left, Deploy and Back.</summary>
        public static void Build()
        {
            MainMenuScene.Singletons();
            MutagenManager manager = Manager();
            Scenes.Make("EventSystem", null, typeof(EventSystem));
            var canvas = Wire.Add<Canvas>("MutagenMenu Canvas");
            Transform c = canvas.transform;
            var confirm = canvas.gameObject.AddComponent<MutagenConfirmUI>();
            GrowthScene.Tooltips(c, "mutagen", "name", "mechanics", "flavour", "requirements");

            var total = Wire.Add<MutagenTotalUI>("MutagenTotal", c);
            total.text = Wire.Text("Text", total.transform);

            foreach (MutagenUpgradeSlot slot in manager.slots) SlotButton(slot, c);
            foreach (MutagenUpgradeSlot slot in manager.slots)
                foreach (MutagenUpgradeSlot prerequisite in slot.prerequisites)
                    Connection(prerequisite, slot, c);

            // The editor's wiring: Deploy keeps the choice and loads the current mission; Back
            // puts the choice back as it was when the menu opened and returns to the main menu.
            Button deploy = Wire.MenuButton("Deploy", c, "Deploy");
            deploy.onClick.AddListener(confirm.SaveConfiguration);
            deploy.onClick.AddListener(deploy.gameObject.AddComponent<DeployToMission>().Deploy);
            Button back = Wire.MenuButton("Back", c, "Back");
            var toMenu = back.gameObject.AddComponent<LoadSceneByName>();
            toMenu.sceneName = Scenes.MainMenu;
            toMenu.transitionType = UiEffectsScene.VortexType;
            back.onClick.AddListener(confirm.RevertConfiguration);
            back.onClick.AddListener(toMenu.LoadScene);
        }

        /// <summary>A slot's button: its frame image, the ability icon, the cost text, and the click that (de)activates the slot.</summary>
        static void SlotButton(MutagenUpgradeSlot _slot, Transform _parent)
        {
            GameObject go = Scenes.Make(_slot.upgrade.name, _parent);
            var frame = go.AddComponent<Image>();
            var button = go.AddComponent<Button>();
            button.image = frame;
            Wire.Text("Cost", go.transform);
            var ui = go.AddComponent<MutagenUpgradeSlotUI>();
            ui.mutagenUpgradeSlot = _slot;
            ui.abilityImage = Wire.Add<Image>("Icon", go.transform);
            ui.activeColor = Color.white;
            ui.nonActiveColor = Color.grey;
            ui.scaleUpVale = 1.1f;
            button.onClick.AddListener(ui.OnButtonClick);
            UiEffectsScene.MutagenSlot(ui); // its power-up animation and frame colour
        }

        /// <summary>The line between a slot and the one it needs, lit when both are active.</summary>
        static void Connection(MutagenUpgradeSlot _from, MutagenUpgradeSlot _to, Transform _parent)
        {
            var line = Wire.Add<MutagenUpgradeConnection>("Connection_" + _from.upgrade.name + "_" + _to.upgrade.name, _parent);
            line.mutagenUpgradeSlot1 = _from;
            line.mutagenUpgradeSlot2 = _to;
            line.lockedConnection = Wire.Add<Image>("Locked", line.transform);
            line.unlockedConnection = Wire.Add<Image>("Unlocked", line.transform);
        }
        #endregion
    }
}
