using System.Collections.Generic;
using Game;
using Game.Abilities;
using Game.Abilities.Effects;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The group attack and the stop key, as the editor wires them: in "Master" the HUD's
    /// GroupAttack with its strike and cancel buttons, the group-attack ability it hands back on
    /// a cancel, the marker the unit's world canvas shows on a marked enemy, and CancelMovement
    /// (Space stops the player's moving units); in the test level the group-attack ability on
    /// each lifeform (Ctrl + right-click on an enemy marks it).
    /// </summary>
    public static class CombatScene
    {
        public static void Master(Transform _managers)
        {
            Scenes.Make("CancelMovement", _managers, typeof(CancelMovement));
            Transform canvas = GameObject.Find("HUD Canvas").transform;
            var group = Wire.Add<GroupAttack>("GroupAttackPanel", canvas);
            UnityEngine.UI.Button strike = Wire.Button("GroupAttack", group.transform);
            strike.onClick.AddListener(strike.gameObject.AddComponent<GroupAttackButton>().Set("groupAttack", group).OnClick);
            UnityEngine.UI.Button cancel = Wire.Button("GroupAttackCancel", group.transform);
            cancel.onClick.AddListener(cancel.gameObject.AddComponent<GroupAttackCancelButton>().Set("groupAttack", group).OnClick);
            group.Set("cancelGAAbility", GroupAttackAbility()).Set("executionButton", strike.gameObject)
                .Set("cancelButton", cancel.gameObject).Set("backgroundImage", Wire.Add<UnityEngine.UI.Image>("Background", group.transform).gameObject);
            // The marked tile's arrow, set diagonal when the marked unit faces a diagonal.
            DefaultPrefabs prefabs = _managers.GetComponentInChildren<DefaultPrefabs>(true);
            prefabs.groupAttackTile.AddComponent<GroupAttackArrowUIPlacement>().arrowSprite = Scenes.Make("Arrow", prefabs.groupAttackTile.transform);
            // The ability bar's own scripts (empty in the game's code).
            AbilityBar bar = canvas.GetComponentInChildren<AbilityBar>(true);
            bar.gameObject.AddComponent<DraggableAbilityBar>();
            bar.transform.parent.gameObject.AddComponent<AbilityBarParent>();
            // The marker over a marked enemy: the damage its markers will deal together.
            Transform ui = prefabs.unitWorldspaceCanvas.GetComponentInChildren<LifeformUIParentWorldCanvas>(true).transform;
            var marker = Wire.Add<GroupAttackUIMarker>("GroupAttackMarker", ui);
            marker.markerParent = Scenes.Make("Marker", marker.transform);
            marker.damageTotalTMP = Wire.Text("GroupDamage", marker.markerParent.transform);
        }

        /// <summary>Gives each of the player's lifeforms the group-attack ability (the one GroupAttack hands back).</summary>
        public static void Level()
        {
            var ability = (Ability)typeof(GroupAttack).GetField("cancelGAAbility", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(GroupAttack.Instance);
            foreach (EntityAbilities abilities in Object.FindObjectsOfType<EntityAbilities>())
                if (abilities.GetComponent<Entity>().Faction == Faction.Alien) abilities.StartingAbilities.Add(ability);
        }

        /// <summary>
        /// The group attack: mark an enemy (walking into reach if need be) for the strike that the
        /// GroupAttack button starts; found by its prefab name, as the unit's command code looks
        /// it up.
        /// </summary>
        static Ability GroupAttackAbility()
        {
            GameObject prefab = EngineLoop.NewPrefab("abl_active_groupAttack");
            var ability = prefab.AddComponent<Ability>();
            var pick = new ActivatedAbilityConfig();
            pick.Set("pickConfig", new AoEConfig(TargetType.User, Enemy, AoEConfig.AoEArea.Circle, 10f, new IntVector2(1, 1), 0f, false, false));
            ability.Set("abilityType", AbilityType.Activated).Set("displayName", "Group Attack").Set("displayOnAbilityBar", false)
                .Set("activatedAbilityConfig", pick).Set("cameraPan", false);
            prefab.AddComponent<GroupAttackEffect>().Set("aoeConfig", new AoEConfig(TargetType.PickTarget, Enemy, AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, false, false));
            return ability;
        }

        const TargetConfig.EffectTargetTypes Enemy = TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive;
    }
}
