/*
 * Holds the result of one damage event: the amount, its type, the attacker, defender and cause,
 * and armour, cinematic and retaliation flags. The full constructor reduces the given damage for
 * the defender's Entity: an invincible defender takes 0, and armour is subtracted unless it is
 * ignored. It also marks the damage as cinematic when the attacker carries a Cutscene component.
 * Every property is tagged GameSave and wraps a backing field.
 */
using UnityEngine;
using Game;
using Solnelix.Saving;

/// <summary>
/// Storage container for damage information
/// </summary>
[System.Serializable]
public class DamageInfo
{
    [SerializeField]
    private int damage;
    [SerializeField]
    private GameObject attacker;
    [SerializeField]
    private GameObject defender;
    [SerializeField]
    private DamageType damageType;
    [SerializeField]
    private GameObject cause;
    [SerializeField]
    private bool ignoreArmour;
    [SerializeField]
    private bool wasCinematic;
    [SerializeField]
    private bool isRetaliation;

    /// <summary>
    /// Not marked SerializeField, so Unity's serialization skips it; the attackingWeapon property
    /// carries the GameSave attribute.
    /// </summary>
    private Weapon damagingWeapon;

    /// <summary>
    /// Leaves every field at its default and applies no invincibility or armour rule.
    /// </summary>
    public DamageInfo() { }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="_damage"></param>
    /// <param name="_damageType"></param>
    /// <param name="_attacker"></param>
    /// <param name="_defender"></param>
    /// <param name="_cause"></param>
    /// <param name="_ignoreArmour"></param>
    /// <param name="_isRetaliation"></param>
    public DamageInfo(int _damage, DamageType _damageType, GameObject _attacker, GameObject _defender, GameObject _cause, bool _ignoreArmour = false, bool _isRetaliation = false, Weapon _damagingWeapon = null)
    {
        wasCinematic = false;
        damage = _damage;
        damageType = _damageType;
        attacker = _attacker;
        defender = _defender;
        cause = _cause;
        ignoreArmour = _ignoreArmour;
        isRetaliation = _isRetaliation;
        damagingWeapon = _damagingWeapon;

        // Calls GetComponent on the defender, so this constructor needs a non-null defender.
        Entity defEntity = _defender.GetComponent<Entity>();

        if (defEntity)
        {
            if (defEntity.Invincible.Value)
            {
                // Invincibility zeroes the damage first, so the armour step below can only keep it
                // at 0.
                Damage = 0;
            }
            if(!IgnoreArmour)
                Damage = Mathf.Clamp(Damage - defEntity.Armour.Current.Value, 0, int.MaxValue);
        }

        //check if its a cinematic damage so it can be ignored

        if(attacker != null && attacker.GetComponent<Cutscene>())
        {
            // Set only when the attacker exists and has a Cutscene component; otherwise it stays
            // false from the start of the constructor.
            wasCinematic = true;
        }
    }

    [GameSave]
    public int Damage { get { return damage; } set { damage = value; } }
    [GameSave]
    public GameObject Attacker { get { return attacker; } set { attacker = value; } }
    [GameSave]
    public GameObject Defender { get { return defender; } set { defender = value; } }
    [GameSave]
    public DamageType DamageType { get { return damageType; } set { damageType = value; } }
    [GameSave]
    public GameObject Cause { get { return cause; } set { cause = value; } }
    [GameSave]
    public bool IsCinematicDamage { get { return wasCinematic; } set { wasCinematic = value; } }
    [GameSave]
    public bool IgnoreArmour { get { return ignoreArmour; } set { ignoreArmour = value; } }
    [GameSave]
    public bool IsRetaliation { get { return isRetaliation; } set { isRetaliation = value; } }
    [GameSave]
    public Weapon attackingWeapon { get { return damagingWeapon; } set { damagingWeapon = value; } }
}
