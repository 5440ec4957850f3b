using UnityEngine;
using Solnelix;
using UnityEngine.UI;

//
// Display attack underline.
//
// Displays images for the attack action underline.
//
public class DisplayAttackUnderline : MonoBehaviour {
	private Entity entity; 

    [SerializeField]
    private GameObject swordIcon;
	public Image attackUnderlineImage;
	//UI state 1 - Entity has 1 or more attacks.
	public Image noAttackUnderlineImage;
	//UI state 2 - Entity has 0 attacks.

	//Sprites for states.
	public Sprite noAttackActionsUnderlineAlien;
	public Sprite attackActionsUnderlineAlien;

	public Sprite noAttackActionsUnderlineHuman;
	public Sprite attackActionsUnderlineHuman;

	private int originalMaxAttacks;

	// Use this for initialization
	void Start () {

		//Get Entity.
		entity = GetComponentInParent<Entity>();

		//Safety.
		if (!entity) {
			return;
		}

		originalMaxAttacks = entity.AttackActions.Max.Value;

		// Only max attacks drive the underline; spending current attacks does not change it.
		entity.AttackActions.Max.onValueChanged += (int x, int y) => {UpdateAttackUnderline(y);};

		UpdateAttackUnderline(originalMaxAttacks);
	} //End of start function.

	/// <summary>
	/// A value of zero changes the images only when the starting maximum was also zero or less. A
	/// unit that starts with attacks and later drops to zero keeps its attack underline and sword
	/// icon.
	/// </summary>
	void UpdateAttackUnderline(int _value){
		if(entity != null){

			if(_value > 0){ //Unit has attacks.
                swordIcon.SetActive(true);
                attackUnderlineImage.enabled = true;
				noAttackUnderlineImage.enabled = false;

				// Only the Alien and Human factions set a sprite; any other faction keeps whatever
				// sprite the image already had.
				if(entity.Faction == Faction.Alien){
					attackUnderlineImage.sprite = attackActionsUnderlineAlien;
				}
				if(entity.Faction == Faction.Human){
					attackUnderlineImage.sprite = attackActionsUnderlineHuman;
				}

			}
			else if(originalMaxAttacks <= 0){//Unit has no attacks. This will hide the UI on initialisation (as the starting values are set to 0).
                swordIcon.SetActive(false);
                attackUnderlineImage.enabled = false;
				noAttackUnderlineImage.enabled = true;

				if(entity.Faction == Faction.Alien){
					noAttackUnderlineImage.sprite = noAttackActionsUnderlineAlien;
				}
				if(entity.Faction == Faction.Human){
					noAttackUnderlineImage.sprite = noAttackActionsUnderlineHuman;
				}

			}
		}
	}//End of UpdateAttackUnderline.

}//End of DisplayAttackUnderline.
