namespace Game
{
    /// <summary>
    /// Used by the Animator FSM. Specifies which attacking animation
    /// should be played at an attack event.
    /// Note: Mirage Head used Animation Events instead for this. Shoot_Hand
    /// seemed like a better alternative.
    /// </summary>
    public enum AnimationAttackType
    {
        /// <summary>
        /// Default is value 0, so an unset attack type plays the hand-only animations.
        /// </summary>
        Default,    // Standard hand only animations.
        Shotgun,    // Shotgun equipped hand/body animations
        Sword       // Sword equipped hand/body animations
    }
}
