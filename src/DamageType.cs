/// <summary>
/// An option presented in editor to differentiate what kind of attack 
/// is being done.
/// </summary>
public enum DamageType
{
    /// <summary>
    /// None is value 0, so a new field or struct defaults to no damage type.
    /// </summary>
    None,
    Melee,    
    Bullet,
    Explosion,
    Fire,
    Acid,
    Laser,
    Poison,
}
