/*
 * Holds two inspector-assigned abilities, one for the cancel check and one for the cancel itself,
 * both exposed read-only; either may be left unassigned.
 */
using UnityEngine;

namespace Game.Abilities {
    [System.Serializable]
    public class CancelSettings {
        // Inspector settings
        [SerializeField]
        private Ability cancelCheckAbility;
        [SerializeField]
        private Ability cancelAbility;

        // Properties
        public Ability CancelCheckAbility { get { return cancelCheckAbility; } }
        public Ability CancelAbility { get { return cancelAbility; } }
    }
}
