using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;
using Solnelix;

//
// Display attack action UI display.
//
// Pooling and display for attack actions.
//
public class AttackActionUIDisplay : GameBehaviour {
	[SerializeField]
	private AttackActionUIElement uiElementPrefab;
	private Entity user;
	private int originalMaxAttacks;
	private List<AttackActionUIElement> pooledElements = new List<AttackActionUIElement>();
	private List<AttackActionUIElement> displayedElements = new List<AttackActionUIElement>();
	[SerializeField]
	private UnityEvent onReveal = new UnityEvent();
	[SerializeField]
	private UnityEvent onHide = new UnityEvent();
	
	public void InitAttackActionDisplay(Entity _ent){
		//Validity checks.
		if (!_ent) {
			return;
		}

		if (!_ent.MainAttack) {
			return;
		}

		if (!uiElementPrefab) {
			return;
		}


		user = _ent;

		// Above ten attacks the display builds no elements and subscribes to no changes, so the
		// unit shows no attack pips at all.
		if(user.AttackActions.Max.Value > 10){return;}//Temp fix for inability to find prefabs in unity 2022.

		// Builds one pooled element per maximum attack before any is displayed, so
		// DisplayNewElements always finds an element to reveal.
		for (int i = 0; i < user.AttackActions.Max.Value; i++) {
			//Initiate attack action elements.
			GenerateNewElement();
		}

		if (user && user.IsAlive){
			DisplayNewElements(user.AttackActions.Max.Value);
		}

		InitLayout();

		// Subscribes only after the elements and layout exist, so a change event never runs
		// against an empty pool.
		user.AttackActions.Current.onValueChanged += OnCurrentAttackActionsChange;
		user.AttackActions.Max.onValueChanged += OnMaxAttackActionsChange;

	} //End of InitAttackActionDisplay.


	public override void OnPostLoad(){
		base.OnPostLoad();

		// Refreshes every pooled element, hidden ones too, so damage text is current if they are
		// revealed later.
		foreach (AttackActionUIElement element in pooledElements){
			element.UpdateElement(user);
		} 

		UpdateLayout();

	}


	private void OnCurrentAttackActionsChange(int _old, int _new){
		//Update the layout of unspent attacks.
		UpdateLayout();
	}

	/// <summary>
	/// Grows the pool on demand but never shrinks it; elements hidden by a lower maximum stay
	/// pooled for reuse. For example, a max of 3 raised to 5 builds two new elements, and dropping
	/// back to 2 hides three without destroying them.
	/// </summary>
	void OnMaxAttackActionsChange(int _old, int _new){

		//Check to see if it's a buff (new number is greater than old number).
		//This will always require an update to the pool.
		if(_new > displayedElements.Count){//If the new attack amount is greater than the current displayed elements.
			if(_new > pooledElements.Count){//If the number of new attacks is greater than the number of pooled elements.
				for(int i = pooledElements.Count; i < _new; i++){//Resize the pool to the new maximum.
					GenerateNewElement();
				}
			}

			DisplayNewElements(_new);//Display appropriate number of elements for new max.
		}

		//Else it's a nerf (new number is smaller than old number).
		//This does not require an update to the pool.
		if(_new < displayedElements.Count){//If the new attack amount is less than the current displayed elements.
			ClearOldElements(_new);//Remove elements not required for new max value.
		}

		UpdateLayout();//Update the visual display to show how many attacks have been used.

	}

	/// <summary>
	/// Reveals elements from the current displayed count up to _newCount, reusing pooled elements
	/// at the same indices.
	/// </summary>
	private void DisplayNewElements(int _newCount){

		//Check there are pooled elements to use.
		if(displayedElements.Count > pooledElements.Count){return;}

		//Add new elements.
		for(int i = displayedElements.Count; i < _newCount; i++){//Start at the index above the current count.
			//Display in the new order.
			displayedElements.Add(pooledElements[i]);
			displayedElements[i].RevealElement();
		}
		
	}

	/// <summary>
	/// Hides from the end backwards so that RemoveAt never shifts an index still to be visited.
	/// </summary>
	private void ClearOldElements(int _newCount){
		//Check there are pooled elements to use.
		if(displayedElements.Count > pooledElements.Count){return;}

		//Remove old elements.
		for(int i = (displayedElements.Count - 1); i >= _newCount; i--){//Start at the last displayed index and roll down.

			//Don't display in the new order.
			displayedElements[i].HideElement();
			displayedElements.RemoveAt(i);
		}

	}

	/// <summary>
	/// Each element is created inactive and stays hidden until DisplayNewElements reveals it.
	/// </summary>
	private void GenerateNewElement(){
		//Instantiate, parent, hide, init and add new element.
		AttackActionUIElement newElement = Instantiate(uiElementPrefab);
		newElement.transform.Reset(transform);
		newElement.gameObject.SetActive(false);
		newElement.InitElement(user);

		pooledElements.Add(newElement);
	}

	private void InitLayout(){

		originalMaxAttacks = user.AttackActions.Max.Value;

		UpdateLayout();

	}

	/// <summary>
	/// Elements below the current attack count show as unspent and the rest as spent. For example,
	/// with 3 displayed and 1 current, element 0 is unspent and elements 1 and 2 are spent.
	/// </summary>
	void UpdateLayout(){

		for(int i = 0; i < displayedElements.Count; i ++){
			if(displayedElements[i] != null){
				if(i >= user.AttackActions.Current.Value){
					displayedElements[i].SpentAttack();
				}

				if(i < user.AttackActions.Current.Value){
					displayedElements[i].UnspentAttack();
				}
			}
		}

	}

	public void Reveal(){
		// Activation follows the user's UI setting, so Reveal can leave the display inactive while
		// still raising onReveal.
		if (user != null && user.UI != null) {
			//Check for settings on attack action display.
			gameObject.SetActive (user.UI.DisplayAttackActions);
			onReveal.Invoke ();
		}
	}

	public void Hide(){
		onHide.Invoke();
		gameObject.SetActive(false);
	}


}//End of AttackActionUIDisplay class.
