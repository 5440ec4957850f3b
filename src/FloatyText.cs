using UnityEngine;
using UnityEngine.UI;
using TMPro;

//
// Floaty text.
//
// Used to give text to floaty text prefabs and make them flow upwards.
//
public class FloatyText : MonoBehaviour {

	[SerializeField]
	private Image image;
	[SerializeField]
	private Text text;
	[SerializeField]
	private TextMeshProUGUI textTMP;
	[SerializeField]
	private Sprite backAttackSprite;
	[SerializeField]
	private Sprite spinalTapSprite;

	public enum EffectType {Standard, BackAttack, SpinalTap}
	
	//Set the text of the prefab.
	public void SetFloatyText(string _text, EffectType _effectType){

		//Destroy after 3 seconds.
		Destroy(gameObject,3);

		//Assign based on effect type.
		switch (_effectType) {
		case EffectType.BackAttack:
			image.sprite = backAttackSprite;
			break;
		case EffectType.SpinalTap:
			image.sprite = spinalTapSprite;
			break;
		// Standard effects show no icon.
		case EffectType.Standard:
			image.enabled = false;
			break;
		default:
			image.enabled = false;
			break;
		}

		//Set the text.
		if (_text != string.Empty) {
			textTMP.text = _text;
		} 
		else {
			textTMP.enabled = false;
		}
	}

}
