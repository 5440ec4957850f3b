using UnityEngine;

//
// HUD.
//
// Singleton used for storing and accessing references to UI elements.
//
public class HUD : MonoBehaviour {

	public UnitCardTemplate unitCard;

	public AbilityBar abilityBar;

    [SerializeField]
    private DamagePreviewUI damagePreview;
    public DamagePreviewUI DamagePreview { get { return damagePreview; } }

    private static HUD instance;
	
	/// <summary>
	/// Each Awake overwrites the instance, so the most recent HUD wins.
	/// </summary>
	void Awake(){
		instance = this;
	} 

	// Property for singleton.
	public static HUD Instance { get { return instance; } }

}//End of HUD class.
