/*
 * Groups the inspector settings an activated ability uses for picking targets: manual or no
 * picking, the pick area's shape, range and targets, the visual pick feedback, and the abilities
 * used for cancelling. Each setting is a private serialized field with a read-only property, and
 * the nested configs are created up front, so a fresh instance never holds null for them.
 */
using Solnelix;
using UnityEngine;

namespace Game.Abilities {
    [System.Serializable]
    public class ActivatedAbilityConfig {
        // Pick mode enum
        public enum PickMode {
            None,
            Manual
        };

        // Inspector properties
        [SerializeField]
        private PickMode pickMode = PickMode.Manual;


        [ShowAsParent]
        [SerializeField]
        [HideProperty("origin")]
        private AoEConfig pickConfig = new AoEConfig(); // aoe shape, range and targets        


        [SerializeField]
        private PickEffectSettings pickEffectSettings = new PickEffectSettings();
        [SerializeField]
        private CancelSettings cancelSettings = new CancelSettings();


        // Properties
        public PickMode Pickmode { get { return pickMode; } }
        public AoEConfig PickConfig { get { return pickConfig; } } // ability's example: alien attack _has_ to have a range
        public PickEffectSettings PickEffectSettings { get { return pickEffectSettings; } }
        public CancelSettings CancelSettings { get { return cancelSettings; } }
    }
}
