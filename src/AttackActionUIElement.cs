using UnityEngine;
using UnityEngine.Events;
using TMPro;

//
// Attack action UI element.
//
// Updates and display for a single attack action UI element.
//
public class AttackActionUIElement : MonoBehaviour {
	[SerializeField]
	private TextMeshProUGUI damageText;
	[SerializeField]
	private GameObject visualsParent;
	[SerializeField]
	private UnityEvent OnUnitSelected = new UnityEvent();
	[SerializeField]
	private UnityEvent OnUnitDeselected = new UnityEvent();

	/// <summary>
	/// Any failed check returns before listeners are added, leaving the element without damage text
	/// or selection tracking.
	/// </summary>
	public void InitElement(Entity _ent){

		//Validity checks.
		if (!_ent) {
			return;
		}

		if (!_ent.MainAttack) {
			return;
		}

		if (!damageText) {
			return;
		}

		if (!visualsParent) {
			return;
		}

		//Update the initial damage text.
		damageText.text = _ent.MainAttack.Damage.ToString();

		//When the entities damage value changes, update the damage text.
		_ent.MainAttack.onDamageChange.AddListener((int x, int y) => {UpdateElement(_ent);});

		//Tracking entity selection.
		_ent.Events.onSelected.AddListener(() => {OnUnitSelected.Invoke();});
		_ent.Events.onDeselected.AddListener(() => {OnUnitDeselected.Invoke();});

		//Tracking entity death.
		_ent.Events.onDeathInternal.AddListener(() => {OnUnitDeselected.Invoke();});
		_ent.Events.onDeathInternal.AddListener(() => {HideElement();});

		//Run the OnUnitDeselected event to make sure the element is in the correct state on init.
		OnUnitDeselected.Invoke();

	} //End of Init function.

	public void UpdateElement(Entity _ent){
		damageText.text = _ent.MainAttack.Damage.ToString();
	}

	public void RevealElement(){
		gameObject.SetActive(true);
	}

	public void HideElement(){
		gameObject.SetActive(false);
	}

	public void SpentAttack(){
		if(visualsParent){
			visualsParent.SetActive(false);
		}
	}

	public void UnspentAttack(){
		if(visualsParent){
			visualsParent.SetActive(true);
		}
	}

}//End of AttackActionUIElement class.
