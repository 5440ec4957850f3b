/*
 * Builds the HUD's tooltip templates and the health, armour, buff and attack pieces over each
 * unit, configures the story level's tooltips, Spit cooldown, armour and Adrenaline buff, and
 * prints what the player would see. Master expects a Tooltips object to be in the scene already,
 * as GrowthScene.Tooltips makes it, and appends its templates to that object's list. Hover moves
 * the pointer and runs frames so hover timers fire. Report is then called once per frame and
 * compares what is shown now against its static fields, printing only the changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Game.Abilities;
using Game.Abilities.Effects;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The HUD's tooltips and the unit canvas's pieces, as the editor wires them. In "Master": the
    /// Tooltips box gets the ability templates (activeability, passiveability) beside the upgrade
    /// one, and every unit's world canvas (DefaultPrefabs.unitWorldspaceCanvas) a health bar
    /// (HealthBarObject), an armour counter, buff arrows, the attack actions (AttackActionUIDisplay
    /// and its AttackActionUIElement prefab) and FadeHudBasedOnSelection; the biomass counter gets
    /// its BiomassBarImages. In the story level: the guard's tooltip (UIInfo's), the lifeform's
    /// (UnitTooltip), a cooldown on Spit, armour on the lifeform, and the guard's shout gives it
    /// Adrenaline, a buff.
    /// </summary>
    public static class HudScene
    {
        public const string GuardTooltip = "units/guard/tooltip", LifeformTooltip = "units/lifeform/tooltip";
        public const int SpitCooldown = 2, LifeformArmour = 1;

        #region Master
        public static void Master(Transform _managers)
        {
            Tooltips tooltips = UnityEngine.Object.FindObjectOfType<Tooltips>();
            // The private list is read by reflection so that the new templates join the one the
            // component already uses (biomassupgrade) rather than replacing it.
            var templates = (List<TooltipTemplate>)typeof(Tooltips).GetField("templates", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(tooltips);
            GameObject active = Template(templates, "activeability", "name", "mechanics", "flavour", "costs", "cooldown");
            // Both cooldown children start inactive, so the active-ability template shows no
            // cooldown parts until something turns them on.
            foreach (string off in new[] { "cooldown_graphic", "cooldown_space" }) Scenes.Make(off, active.transform).SetActive(false);
            Template(templates, "passiveability", "name", "mechanics", "flavour");

            GameObject biomass = GameObject.Find("BiomassHUD");
            if (biomass != null)
            {
                var images = biomass.AddComponent<BiomassBarImages>();
                // A single blank 1x1 sprite is used for the default, empty and full states alike.
                images.defaultBiomassSprite = images.emptyBiomassSprite = images.fullBiomassSprite = Blank();
            }
            // The pieces go into the default unit canvas prefab (inactive children included), so
            // every unit made from it carries them.
            UnitCanvas(_managers.GetComponentInChildren<Game.DefaultPrefabs>().unitWorldspaceCanvas.GetComponentInChildren<LifeformUIParentWorldCanvas>(true).transform);
        }

        /// <summary>
        /// Returns the template so that the caller can add more children to it, as Master does for
        /// the cooldown parts.
        /// </summary>
        static GameObject Template(List<TooltipTemplate> _templates, string _name, params string[] _sections)
        {
            GameObject template = EngineLoop.NewPrefab("Tooltip_" + _name);
            template.AddComponent<RectTransform>();
            foreach (string section in _sections) Wire.Text("tooltip:" + section, template.transform);
            _templates.Add(new TooltipTemplate { name = _name, template = template });
            return template;
        }

        static Sprite Blank()
        {
            return Sprite.Create(new Texture2D(1, 1), new Rect(0f, 0f, 1f, 1f), new Vector2(0.5f, 0.5f));
        }

        /// <summary>The pieces over a unit: health bar, armour, buff arrows, attack actions; faded by selection.</summary>
        static void UnitCanvas(Transform _ui)
        {
            var health = Wire.Add<HealthBarObject>("HealthBar", _ui);
            health.maxHealthText = Wire.Text("MaxHealth", health.transform);
            health.currentHealthText = Wire.Text("CurrentHealth", health.transform);
            health.fullHealthTransform = Scenes.Make("Full", health.transform).transform;
            health.emptyHealthTransform = Scenes.Make("Empty", health.transform).transform;
            // The empty marker sits 100 units left of the full one, so Report can read the bar's x
            // minus the empty x as a percentage: a bar at -40 gives 60%.
            health.emptyHealthTransform.localPosition = new Vector3(-100f, 0f, 0f);
            health.healthBarTransform = Wire.Add<Image>("Bar", health.transform).gameObject.AddComponent<RectTransform>();
            health.healthBarTransform.sizeDelta = new Vector2(100f, 10f);

            var armour = Wire.Add<ArmourCounter>("ArmourCounter", _ui);
            armour.armourUIImage = Wire.Add<Image>("Icon", armour.transform);
            armour.armourText = Wire.Text("Armour", armour.transform);

            var arrows = Wire.Add<BuffArrows>("BuffArrows", _ui);
            Image buff = Wire.Add<Image>("Buff", arrows.transform), debuff = Wire.Add<Image>("Debuff", arrows.transform);
            buff.enabled = debuff.enabled = false; // off until a buff or debuff shows them
            arrows.Set("buffArrow", buff).Set("debuffArrow", debuff);

            GameObject element = EngineLoop.NewPrefab("AttackAction");
            var visuals = Scenes.Make("Visuals", element.transform);
            Wire.Add<Image>("Claw", visuals.transform);
            // The child must stay named "Visuals", because Report finds it by that name to count
            // the attacks left.
            element.AddComponent<AttackActionUIElement>().Set("damageText", Wire.Text("Damage", element.transform)).Set("visualsParent", visuals);
            Wire.Add<AttackActionUIDisplay>("AttackActions", _ui).Set("uiElementPrefab", element.GetComponent<AttackActionUIElement>());

            _ui.gameObject.AddComponent<FadeHudBasedOnSelection>();
        }
        #endregion

        #region Level
        public static void Level(Entity _lifeform, Entity _guard, Ability _shout)
        {
            _guard.GetComponent<UIInfo>().Set("tooltip", GuardTooltip);
            _lifeform.gameObject.AddComponent<UnitTooltip>().defaultTooltip = LifeformTooltip;
            // Spit is found by its prefab's object name, so that name has to match the ability
            // created elsewhere.
            _lifeform.GetComponent<EntityAbilities>().StartingAbilities.Find(a => a.name == "abl_active_spit").Set("cooldown", SpitCooldown);
            _lifeform.Armour.Current.BaseValue = LifeformArmour;

            GameObject prefab = EngineLoop.NewPrefab("abl_passive_adrenaline");
            UnitKit.Texts(prefab.AddComponent<Ability>().Set("abilityType", AbilityType.Passive).Set("displayName", "Adrenaline").Set("isBuff", true)
                .Set("displayOnAbilityBar", false).Set("cameraPan", false), "Adrenaline");
            // With the user as both origin and target and a radius of 0, the shout gives
            // Adrenaline only to the unit that uses it.
            _shout.gameObject.AddComponent<AddAbilitiesEffect>().Set("abilitiesToAdd", new List<Ability> { prefab.GetComponent<Ability>() })
                .Set("aoeConfig", new AoEConfig(TargetType.User, TargetConfig.EffectTargetTypes.User, AoEConfig.AoEArea.Circle, 0f, new Solnelix.IntVector2(1, 1), 0f, true, true));
        }
        #endregion

        #region Commands
        /// <summary>Points the mouse at _name: a UI object (an ability button, say) through the EventSystem, else a unit through the main camera; then waits a second and a half, so a tooltip shows.</summary>
        public static bool Hover(string _name)
        {
            // The lookup order is: clickable UI objects by name (ignoring case), then ability
            // buttons by display name (ignoring case), and finally any object by its exact name.
            GameObject target = MenuCommands.Clickables().FirstOrDefault(g => string.Equals(g.name, _name, StringComparison.OrdinalIgnoreCase))
                ?? UnityEngine.Object.FindObjectsOfType<EntityAbilityButton>().Where(b => b.Ability != null && string.Equals(b.Ability.DisplayName, _name, StringComparison.OrdinalIgnoreCase)).Select(b => b.gameObject).FirstOrDefault()
                ?? GameObject.Find(_name);
            if (target == null) { Console.WriteLine("Nothing named " + _name); return true; }
            // Objects on a canvas are hovered through the EventSystem. For a world object, the UI
            // hover is cleared and the mouse is placed on screen half a unit above the object.
            if (target.GetComponent<RectTransform>() != null || target.GetComponentInParent<Canvas>() != null) EventSystem.current?.SetPointerOver(target);
            else
            {
                EventSystem.current?.SetPointerOver(null);
                Input.SetMousePosition(Camera.main.WorldToScreenPoint(target.transform.position + Vector3.up * 0.5f));
            }
            // 45 frames at 1/30 s make 1.5 s, which is longer than the one-second tooltip delay.
            EngineLoop.Run(45, 1f / 30f);
            // Returns true whether or not a target was found; a missing target is only reported in
            // the printout.
            return true;
        }
        #endregion

        #region Report
        /// <summary>
        /// The tooltip seen on the previous call, used to print only when the tooltip changes.
        /// </summary>
        static Tooltip lastTooltip;
        /// <summary>
        /// The last printed HUD line for each unit, so that a unit is printed again only when its
        /// line differs.
        /// </summary>
        static readonly Dictionary<Entity, string> lastHud = new Dictionary<Entity, string>();

        /// <summary>Prints a tooltip as it shows (its sections' texts) and hides, and the pieces over each unit as they change.</summary>
        public static void Report()
        {
            Tooltip shown = Tooltips.Instance != null ? Tooltips.Instance.Current : null;
            if (shown != lastTooltip)
            {
                if (shown != null)
                {
                    // Collects every non-empty TextMeshPro text under the tooltip box and joins
                    // them with " | ".
                    var texts = Tooltips.Instance.GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.text.Length > 0).Select(t => t.text);
                    Console.WriteLine("[tooltip] " + string.Join(" | ", texts));
                }
                else if (lastTooltip is object) Console.WriteLine("[tooltip] hidden");
                lastTooltip = shown;
            }

            foreach (LifeformUIParentWorldCanvas ui in UnityEngine.Object.FindObjectsOfType<LifeformUIParentWorldCanvas>())
            {
                Entity unit = ui.GetComponentInParent<Entity>();
                HealthBarObject bar = ui.GetComponentInChildren<HealthBarObject>(true);
                if (unit == null || bar == null) continue;
                ArmourCounter armour = ui.GetComponentInChildren<ArmourCounter>(true);
                BuffArrows arrows = ui.GetComponentInChildren<BuffArrows>(true);
                if (bar.currentHealthText.text.Length == 0) continue; // not started yet
                int percent = Mathf.RoundToInt(bar.healthBarTransform.localPosition.x - bar.emptyHealthTransform.localPosition.x);
                // The unit is skipped until the bar has reached the health ratio, so nothing is
                // printed mid-animation: 7 of 10 health needs the bar at 70.
                if (percent != Mathf.RoundToInt(100f * unit.Health.Current.Value / unit.Health.Max.Value)) continue; // still sliding
                AttackActionUIDisplay attacks = ui.GetComponentInChildren<AttackActionUIDisplay>(true);
                // Only active elements count. Of these, the ones whose Visuals child is active are
                // the attacks left.
                var elements = attacks.GetComponentsInChildren<AttackActionUIElement>(true).Where(e => e.gameObject.activeSelf).ToArray();
                // Index 0 is the buff arrow and index 1 the debuff arrow, following the order in
                // which UnitCanvas creates them.
                Image[] arrowImages = arrows.GetComponentsInChildren<Image>(true);
                string state = "health bar " + bar.currentHealthText.text + "/" + bar.maxHealthText.text + " (at " + percent + "%)"
                    + (armour.armourText.enabled ? ", armour " + armour.armourText.text : "")
                    + ", attacks " + elements.Count(e => e.transform.Find("Visuals").gameObject.activeSelf) + " of " + elements.Length + " left"
                    + (elements.Length > 0 ? " (damage " + elements[0].GetComponentInChildren<TextMeshProUGUI>(true).text + ")" : "")
                    + (attacks.gameObject.activeSelf ? "" : " (not shown: the unit's canvas has not been revealed)")
                    + (arrowImages[0].enabled ? ", buff arrow up" : "") + (arrowImages[1].enabled ? ", debuff arrow down" : "")
                    + ", shown at " + bar.currentHealthText.color.a.ToString("0.0") + " opacity";
                if (lastHud.TryGetValue(unit, out string last) && last == state) continue;
                lastHud[unit] = state;
                Console.WriteLine("[hud] " + unit.name + ": " + state);
            }
            // Destroyed units compare equal to null through Unity's equality, so their entries are
            // removed here. The keys are copied to a list first so the dictionary is not changed
            // while it is being enumerated.
            foreach (Entity gone in lastHud.Keys.Where(e => e == null).ToList()) lastHud.Remove(gone);
        }
        #endregion
    }
}
