/*
 * Ability effect that sets or clears the user's group attack target. When marking, it first makes
 * sure the user can reach the target with its main attack. If not, the user moves along a path
 * from a sibling PathPredictionAbilityEffect when one is held, or else along a computed path to
 * attack range. If the target is then in reach, the user turns to face it, gains the extra
 * abilities, enters the configured animation state and stores the target on its main attack.
 * Otherwise the ability is cancelled. Without markTarget, the group attack target is set to null.
 */
using Game.Actions;
using Solnelix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Group Attack Effect")]
    public class GroupAttackEffect : AbilityEffect
    {
        /// <summary>
        /// Looked up on the same object in Awake; when it is absent or holds an empty path, a path
        /// is computed instead.
        /// </summary>
        private PathPredictionAbilityEffect ppae;
        [SerializeField]
        private bool markTarget = true;
        [SerializeField]
        private List<Ability> addAbilities = new List<Ability>();
        /// <summary>
        /// Animator bool set to true once the target is marked.
        /// </summary>
        [SerializeField]
        private string animationState = "InOverwatch";

        protected override void Awake()
        {
            base.Awake();
            ppae = GetComponent<PathPredictionAbilityEffect>();
        }

        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            if (_target.targetGO == null)
                yield break;

            if (markTarget)
            {
                Entity defender = _target.targetGO.GetComponent<Entity>();

                if (defender == null)
                    yield break;

                // move to in range of the attack if not already able to
                if (!Attack.CanAttack(User, User.MainAttack, defender, _target.targetGO.transform.position))
                {
                    List<PathNode> pathToAttack = null;

                    if (ppae != null  // found lingering abilities
                        && ppae.Path != null
                        && ppae.Path.Count > 0)
                        pathToAttack = ppae.Path; // set from look around

                    // get next best path, if we didn't have one
                    if (pathToAttack == null)
                        pathToAttack = Attack.PathToAttack(User, defender, User.MainAttack);

                    // With no path, the effect stops here without cancelling the ability.
                    if (pathToAttack == null) // can't move somewhere aparently
                        yield break;

                    yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.move, pathToAttack));
                }

                // Checked again because the move may not have brought the user into range.
                if (Attack.CanAttack(User, User.MainAttack, defender, _target.targetGO.transform.position))
                {
                    yield return StartCoroutine(User.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart, _target.targetGO, 90));

                    foreach (var a in addAbilities)
                        User.Abilities.AddAbility(a);

                    User.AniConfig.SetBoolTrue(animationState);
                    SetGroupAttackTarget(defender);
                }
                else
                {
                    Ability.Cancel();
                }
            }
            else
            {
                SetGroupAttackTarget(null);
            }
        }

        private void SetGroupAttackTarget(Entity _target)
        {
            User.MainAttack.GroupAttackTarget = _target;
            // The target's group attack tile is only switched on; clearing with null leaves any
            // shown tile as it is.
            if (_target && _target.UI && _target.UI.GroupAttackTile)
            {
                _target.UI.GroupAttackTile.SetActive(true);
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;
                string options = markTarget ? " mark ": " unmark ";

                text += DefaultDelayText + ", the user will" + options + AoE.PlainEnglish("and") + " as a Group Attack target.";

                return text;
            }
        }
    }
}
