/*
 * Switches one assigned GameObject on or off through two public methods, under a name other
 * scripts can use.
 */
using UnityEngine;

public class AdditionalAsset : MonoBehaviour{

	public GameObject gameobjectToAlter = null;
	[Tooltip("What should this asset be referred as in other scripts")]
	public string name = "AssetName";

	private void Start() {
		
	}

	public void EnableAsset(){
		gameobjectToAlter.SetActive(true);
	}

	public void DisableAsset(){
		gameobjectToAlter.SetActive(false);
	}
}
