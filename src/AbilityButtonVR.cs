/*
 * Shows the ability image only while VR is enabled and the object currently selected through
 * FindInteractableObjects is this button's entity; in every other case Update hides it each frame.
 * Start destroys the button outright for Human-faction entities.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class AbilityButtonVR : MonoBehaviour {

	public Entity entity;
	public GameObject abilityImage;

	public List<Sprite> abilitySprites = new List<Sprite>();

	// Use this for initialization
	void Start () {
		
		// A null entity skips destruction, and Update then keeps the image hidden.
		if(entity != null && entity.Faction == Faction.Human){
			Destroy(this.gameObject);
		}		
	}

	// Update is called once per frame
	void Update () {
		if (VRManager.Instance.vrEnabled) {
			if (Solnelix.FindInteractableObjects.Instance.Selectable != null) {

				if (entity != null) {
					if (Solnelix.FindInteractableObjects.Instance.Selectable == entity.gameObject) {
						abilityImage.gameObject.SetActive (true);
					} else {
						abilityImage.gameObject.SetActive (false);
					}
				} else {
					abilityImage.gameObject.SetActive (false);
				}
			} else {
				abilityImage.gameObject.SetActive (false);
			}

		} else {
			abilityImage.gameObject.SetActive (false);
		}
	}

}
