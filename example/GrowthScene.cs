using System.Collections.Generic;
using Game;
using Game.Abilities;
using Game.Abilities.Effects;
using Solnelix;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The lifeform's growth in biomass, as the editor sets it up: the lifeform's Consume ability
    /// (a ConsumeEffect on a dead enemy next to it, which adds the corpse's biomass worth to the
    /// BiomassManager), the guard's biomass worth, and the lifeform's upgrade tree (EntityUpgrades
    /// with a BiomassUpgradeTree of BiomassUpgrade prefabs), which the unit card shows as
    /// BiomassUpgradeButtons; in "Master" the biomass counter on the HUD and the parts of the
    /// upgrade button prefab that buying reads (its image and its purchase sound).
    /// </summary>
    public static class GrowthScene
    {
        /// <summary>What a dead guard is worth when consumed.</summary>
        public const int GuardBiomass = 3;
        /// <summary>The upgrades of the lifeform's tree (bottom row, left to right): their names and costs.</summary>
        public const string LashUpgrade = "Lash", CarapaceUpgrade = "Carapace";
        public const int LashCost = 2, CarapaceCost = 5;

        static Ability consume;
        static BiomassUpgradeTree tree;

        #region Master
        /// <summary>The biomass counter on the HUD (BiomassManager's globalBiomassHUD) and the upgrade button prefab's image and sound.</summary>
        public static void Master(Transform _managers)
        {
            HUD hud = Object.FindObjectOfType<HUD>();
            BiomassManager biomass = _managers.GetComponentInChildren<BiomassManager>(true);
            if (hud == null || biomass == null) return;
            GameObject counter = Scenes.Make("BiomassHUD", hud.transform.parent);
            Wire.Text("Biomass", counter.transform, "0");
            biomass.Set("globalBiomassHUD", counter);

            GameObject prefab = hud.unitCard.upgradeButtonPrefab;
            if (prefab.GetComponent<Image>() == null) prefab.AddComponent<Image>(); // the button's target graphic
            var button = prefab.GetComponent<BiomassUpgradeButton>();
            if (button.audLib == null) button.audLib = prefab.AddComponent<AudioLibrary>(); // the purchase sound (no clip)
            Tooltips(hud.transform.parent, "biomassupgrade", "name", "biomasscost", "description", "stats", "abilities");
        }

        /// <summary>
        /// The tooltip box that Tooltip components (on the upgrade, ability and mutagen buttons)
        /// fill after a second of hovering: Tooltips with a template of the given name, one text
        /// box per section ("tooltip:SECTION", as the template tags name them), and the plain box
        /// for other texts. One per canvas scene.
        /// </summary>
        public static void Tooltips(Transform _canvas, string _template, params string[] _sections)
        {
            if (Object.FindObjectOfType<Tooltips>() != null) return;
            var tooltips = Wire.Add<Tooltips>("Tooltips", _canvas);
            tooltips.gameObject.AddComponent<RectTransform>();
            tooltips.gameObject.AddComponent<CanvasGroup>().alpha = 0f;
            GameObject template = EngineLoop.NewPrefab("Tooltip_" + _template);
            template.AddComponent<RectTransform>();
            foreach (string section in _sections) Wire.Text("tooltip:" + section, template.transform);
            tooltips.Set("templates", new List<TooltipTemplate> { new TooltipTemplate { name = _template, template = template } });
            tooltips.tooltipPrefab = EngineLoop.NewPrefab("TooltipBox");
            tooltips.tooltipPrefab.AddComponent<RectTransform>();
            tooltips.tooltipTextBoxPrefab = EngineLoop.NewPrefab("TooltipTextBox");
            tooltips.tooltipTextBoxPrefab.AddComponent<RectTransform>();
            Wire.Text("Text", tooltips.tooltipTextBoxPrefab.transform);
        }
        #endregion

        #region Level
        /// <summary>The lifeform's Consume ability and upgrade tree, and the guard's biomass worth.</summary>
        public static void Level()
        {
            Entity lifeform = GameObject.Find("Lifeform").GetComponent<Entity>();
            Entity guard = GameObject.Find("Guard").GetComponent<Entity>();
            guard.Set("biomassWorth", GuardBiomass);
            lifeform.Set("identifier", MutagenScene.LifeformIdentifier); // the unit kind mutagens name
            var abilities = lifeform.GetComponent<EntityAbilities>();
            abilities.StartingAbilities.Add(Consume());
            lifeform.gameObject.AddComponent<EntityUpgrades>().Set("upgradeTrees", new List<BiomassUpgradeTree> { Tree() });
        }

        /// <summary>
        /// Consume: eat a dead enemy on a neighbouring tile (diagonals too) for 1 AP; its biomass
        /// worth goes to the biomass pool and it leaves remains.
        /// </summary>
        static Ability Consume()
        {
            if (consume != null) return consume;
            GameObject prefab = EngineLoop.NewPrefab("abl_active_consume");
            consume = prefab.AddComponent<Ability>();
            var pick = new ActivatedAbilityConfig();
            pick.Set("pickConfig", Area(TargetType.User, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsDead, 1.5f));
            consume.Set("abilityType", AbilityType.Activated).Set("displayName", "Consume").Set("apCost", 1)
                .Set("activatedAbilityConfig", pick).Set("cameraPan", false);
            prefab.AddComponent<ConsumeEffect>().Set("aoeConfig", Area(TargetType.PickTarget, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsDead, 0f));
            return UnitKit.Texts(consume, "Consume");
        }

        /// <summary>The lifeform's upgrade tree: one row of two upgrades (Lash, then Carapace), each unlocking an ability.</summary>
        public static BiomassUpgradeTree Tree()
        {
            if (tree != null) return tree;
            tree = EngineLoop.NewPrefab("LifeformUpgradeTree").AddComponent<BiomassUpgradeTree>();
            tree.SetSize(2, 1);
            tree.SetUpgrade(0, 0, Upgrade(LashUpgrade, LashCost, Strike("abl_active_lash", "Lash", 2)));
            tree.SetUpgrade(1, 0, Upgrade(CarapaceUpgrade, CarapaceCost, Strike("abl_active_crush", "Crush", 3)));
            return tree;
        }

        static BiomassUpgrade Upgrade(string _name, int _cost, Ability _unlocks)
        {
            string key = "upgrades/lifeform/" + _name.ToLowerInvariant(); // the name and description terms
            var upgrade = EngineLoop.NewPrefab("upg_" + _name.ToLowerInvariant()).AddComponent<BiomassUpgrade>();
            upgrade.upgradeName = key;
            upgrade.description = key + "/description";
            upgrade.biomassCost = _cost;
            upgrade.unlockAbilities.Add(_unlocks);
            return upgrade;
        }

        /// <summary>An activated ability that hits an enemy on a neighbouring tile for _damage, costing 2 AP.</summary>
        static Ability Strike(string _prefab, string _name, int _damage)
        {
            GameObject prefab = EngineLoop.NewPrefab(_prefab);
            var ability = prefab.AddComponent<Ability>();
            var pick = new ActivatedAbilityConfig();
            pick.Set("pickConfig", Area(TargetType.User, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive, 1.5f));
            ability.Set("abilityType", AbilityType.Activated).Set("displayName", _name).Set("apCost", 2)
                .Set("activatedAbilityConfig", pick).Set("cameraPan", false);
            prefab.AddComponent<DamageEffect>().Set("damage", _damage)
                .Set("aoeConfig", Area(TargetType.PickTarget, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive, 0f));
            return UnitKit.Texts(ability, _name);
        }

        /// <summary>A circle of _radius around _origin holding the given kinds of target.</summary>
        public static AoEConfig Area(TargetType _origin, TargetConfig.EffectTargetTypes _targets, float _radius)
        {
            return new AoEConfig(_origin, _targets, AoEConfig.AoEArea.Circle, _radius, new IntVector2(1, 1), 0f, false, false);
        }
        #endregion
    }
}
