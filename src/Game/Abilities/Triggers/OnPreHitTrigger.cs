/*
 * Fires the owning ability before an attack resolves, listening to the global pre-attack event
 * from Init until OnDestroy and reading the pending DamageResult passed with it. The attacker must
 * first match attackerTypes as judged from the user. Then the three optional filters on damage,
 * defender awareness and back attack must all hold. Attacker and defender are reported as Attacker
 * and Defender, and the filters are also exposed read-only through public properties.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Triggers
{
    /// <summary>
    /// Fires before the attack resolves and passes the attacker and defender. Each option in turn can veto
    /// it.
    /// </summary>
    public class OnPreHitTrigger : AbilityTrigger
    {
        [EnumFlagsAttribute]
        [SerializeField]
        TriggerTargetTypes attackerTypes;

        [SerializeField]
        bool onlyIfDamaged = false;

        [SerializeField]
        bool onlyIfUnaware = false;

        [SerializeField]
        bool onlyIfBackAttack = false;

        /// <summary>
        /// Let other classes read the filters without being able to change them.
        /// </summary>
        public bool OnlyIfDamaged { get { return onlyIfDamaged; } }
        public bool OnlyIfUnaware { get { return onlyIfUnaware; } }
        public bool OnlyIfBackAttack { get { return onlyIfBackAttack; } }

        protected override void Init()
        {
            base.Init();
            GlobalEventsManager.Instance.onPreEntityAttacked += OnPreHit;
        }

        void OnPreHit(Entity _attacker, Entity _defender, Game.Actions.Attack.DamageResult _damageResult)
        {
            if (_attacker == null || _defender == null)
                return;

            if (IsValidTriggerTarget(attackerTypes, User, _attacker.gameObject))
            {
                // okay starts true and each enabled filter can only clear it, so all enabled
                // filters must hold. For example, onlyIfDamaged with a pending damage of 0 blocks
                // the trigger even on a back attack.
                bool okay = true;

                // Reads the pending DamageResult, as the aware and back flags below do.
                if (onlyIfDamaged && _damageResult.damage == 0)
                    okay = false;

                if (onlyIfUnaware && !_damageResult.defenderUnaware)
                    okay = false;

                if (onlyIfBackAttack && !_damageResult.backAttack)
                    okay = false;

                if (okay)
                {
                    List<Target> targets = new List<Target>();
                    targets.Add(new Target(_attacker.gameObject, TargetType.Attacker));
                    targets.Add(new Target(_defender.gameObject, TargetType.Defender));


                    OnTrigger(targets);
                }
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string output = string.Empty;
                List<string> attackers = TriggeredAbilityConfig.TriggerTargetTypes2DisplayText(attackerTypes);

                // The description mentions only the damage filter, not the unaware or back-attack
                // ones.
                string damageString = onlyIfDamaged ? "damages" : "hits";
                output += "This ability will trigger when " + TriggeredAbilityConfig.FormatTriggerTargetTypesList(attackers) + " " + damageString + " another unit.";
                if (attackers.Count <= 0)
                    output += "<warning> Warning: You have no hitter types selected!  This ability won't trigger!</warning>";

                return output;
            }
        }

        public override TargetType[] ReturnedTargets
        {
            get
            {
                return new TargetType[] { TargetType.Attacker, TargetType.Defender };
            }
        }

        void OnDestroy()
        {
            GlobalEventsManager.Instance.onPreEntityAttacked -= OnPreHit;
        }
    }
}
