/*
 * Weapon component for a unit. On Start it registers with the Entity found in its parents, adding
 * itself to the unit's known weapons and equipping itself unless already equipped. Equipping and
 * unequipping toggle every child object, which holds the visible model, and record the result for
 * IsVisible. The remaining members play optional sound libraries at the weapon's position and
 * expose its serialized settings.
 */
using Solnelix;
using UnityEngine;
using UnityEngine.SceneManagement;


using UnityEngine.UI;



using AdvancedInspector;
using TMPro;




[GameSave]
public class Weapon : MonoBehaviour
{
    [SerializeField]
    private string weaponName = "WeaponName";

    [SerializeField]
    private WeaponType weaponType;

	[SerializeField]
	private AudioLibrary fleshImpact;

	[SerializeField]
	private AudioLibrary armourImpact;

	[SerializeField]
	private AudioLibrary fireSound;

	[SerializeField]
	private AudioLibrary secondaryFire;

	[SerializeField]
	private AudioLibrary weaponReady;

    private Entity entity;

    /// <summary>
    /// Changed only by EquipWeapon and Unequip, not by WeaponModelVisibility, so calling that
    /// method directly leaves IsVisible unchanged.
    /// </summary>
    private bool isCurrentlyVisible;

	// Use this for initialization
	void Start () 
    {
		StartUpWeapons ();
	}

	/// <summary>
	/// Only a living Entity with a Unit gets the weapon registered; equipping is skipped when
	/// equippedWeapons already holds this weapon as one of its values.
	/// </summary>
	public void StartUpWeapons()
	{
		entity = GetComponentInParent<Entity> ();
		if (entity != null && entity.IsAlive == true)
		{
            Game.Unit unit = entity.Unit;
            if (unit != null)
            {
                unit.KnownWeapons.Add(this);

                if(unit.equippedWeapons.ContainsValue(this) == false)
                    unit.EquipWeapon(this);
            }
		}
	}

	public void EquipWeapon()
	{
        WeaponModelVisibility(true);
        isCurrentlyVisible = true;
	}

    public void Unequip()
    {
        WeaponModelVisibility(false);
        isCurrentlyVisible = false;
    }

	/// <summary>
	/// Sets the active state of every direct child, not just the first.
	/// </summary>
	public void WeaponModelVisibility(bool _on)
	{
		if (this.gameObject.transform.childCount > 0) // should always have a 3D model child
		{
			for (int i = 0; i < this.gameObject.transform.childCount; i++)
			{
				Transform t = this.gameObject.transform.GetChild (i);
                if(t != null)
					t.gameObject.SetActive (_on);
			}
		}
	}


    #region sounds
    /// <summary>
    /// Zero or any negative value plays the primary fire sound; any positive value plays the
    /// secondary one. A library left unassigned plays nothing.
    /// </summary>
    public void FireWeapon(int _fireType)
    {
        if(_fireType <= 0)
        {
            if(fireSound != null)
                fireSound.PlayClip(this.transform.position);
        }
        else
        {
            if(secondaryFire != null)
                secondaryFire.PlayClip(this.transform.position);
        }
    }

    public void ReadyWeapon()
    {
        if(weaponReady != null)
            weaponReady.PlayClip(this.transform.position);
    }
    #endregion



	#region properties
	public string WeaponName
    {
        get
        {
            return weaponName;
        }
    }

    public WeaponType TypeOfWeapon
    {
        get
        {
            return weaponType;
        }
    }

    public AudioLibrary PrimaryFire
    {
        get
        {
            return fireSound;
        }
    }

    public AudioLibrary SecondaryFire
    {
        get
        {
            return secondaryFire;
        }
    }

	public AudioLibrary FleshImpact
	{
		get
		{
            return fleshImpact;
		}
	}

    public AudioLibrary ArmourImpact
    {
        get
        {
            return armourImpact;
        }
    }

    public AudioLibrary WeaponReady
    {
        get
        {
            return weaponReady;
        }
    }

    public bool IsVisible
    {
        get
        {
            return isCurrentlyVisible;
        }
    }
    #endregion

    public enum WeaponType
    {
        Main,
        Secondary,
        Thrown
    }
}
