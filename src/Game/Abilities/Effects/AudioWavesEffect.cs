/*
 * Ability effect that makes sounds through the hearing system, and shows sound previews while a
 * target is being picked. On activation it makes one sound at each object the area selects around
 * the picked target, using the configured radius, sound type and range. While picking, each change
 * of candidate target first destroys the previous previews. If previews are enabled, it then
 * creates one new preview per affected object, and ending the pick clears them. lastPreviews is
 * the state shared by these steps, holding the previews so they can be destroyed later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Audio Waves Effect")]
    public class AudioWavesEffect : AbilityEffect
    {
        [SerializeField]
        private int soundPreviewRadius = 3;

        [SerializeField]
        private HearingSystem.SoundType soundType;

        [SerializeField]
        private bool showPreview = true;

        [SerializeField]
        private HearingSystem.SoundRangeEnum soundRangeEnum = HearingSystem.SoundRangeEnum.Range2;

        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            // Here the picked target's transform is always passed as the area origin, while the
            // preview picks between user and target by AoE.AoEOrigin.
            List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);

            foreach (GameObject effectTargetGO in effectTargets)
            {
                if (effectTargetGO == null) continue;

                HearingSystem.Instance.MakeSound(this.User.gameObject, effectTargetGO.transform.position, soundPreviewRadius, User, soundType, soundRangeEnum);
            }
        }

        public override void OnBeginPickTargets()
        {
        }

        public int Radius => soundPreviewRadius;

        /// <summary>
        /// Preview objects created by the latest OnChangePickTarget; ClearSoundPreviews destroys
        /// them and empties the list before new ones are made.
        /// </summary>
        private List<GameObject> lastPreviews = new List<GameObject>();

        public override void OnChangePickTarget(GameObject _target)
        {
            ClearSoundPreviews();

            if (showPreview && _target != null)
            {
                // The preview centres the area on the user when the area originates from the user,
                // otherwise on the hovered object.
                Transform aoeOrigin = AoE.AoEOrigin == TargetType.User?User.transform: _target.transform;

                List<GameObject> effectTargets = AoE.Targets(User, aoeOrigin);

                foreach (var target in effectTargets)
                {
                    if (target == null) continue;

                    lastPreviews.Add(HearingSystem.Instance.GenerateSoundPreview(User.gameObject, target.transform.position, soundPreviewRadius, soundType, soundRangeEnum));
                }
            }
        }

        public override void OnEndPickTargets()
        {
            ClearSoundPreviews();
        }

        private void ClearSoundPreviews()
        {
            lastPreviews.ForEach(x => Destroy(x));
            lastPreviews.Clear();
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;

                text += DefaultDelayText + ", the ability will generate sound waves of radius " + soundPreviewRadius + " at " + AoE.PlainEnglish("and");
                text += ".";

                return text;
            }
        }
    }
}
