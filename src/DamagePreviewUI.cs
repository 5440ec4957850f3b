using UnityEngine;
using UnityEngine.Events;
using TMPro;

//
// Damage Preview UI.
// 
// Tracking and displays damage information to the UI.
//
public class DamagePreviewUI : MonoBehaviour {

	[SerializeField]
	private RectTransform uiParent;
	[SerializeField]
	private TextMeshProUGUI previewText;
	private Entity user;
	private Canvas canvas;

	[SerializeField]
	private UnityEvent onDisplayDamage = new UnityEvent();
	[SerializeField]
	private UnityEvent onHideDamage = new UnityEvent();

	/// <summary>
	/// Starts hidden until DisplayDamagePreview is called.
	/// </summary>
	void Awake(){
		canvas = GetComponentInParent<Canvas>();
		onHideDamage.Invoke();
	}

	void Update(){
		//Update the position of the UI element if being displayed.
		if (uiParent.gameObject.activeInHierarchy) {
			Vector2 movePos;

			// A null camera assumes a screen-space overlay canvas; other canvas modes would need a
			// camera here.
			RectTransformUtility.ScreenPointToLocalPointInRectangle (transform as RectTransform, Input.mousePosition, null, out movePos);

			uiParent.localPosition = new Vector3 (movePos.x, movePos.y, 0);
		}
	}

	public void DisplayDamagePreview(int _damage){
		onDisplayDamage.Invoke();
		previewText.text = _damage.ToString();
	}

	public void HideDamagePreview(){
		onHideDamage.Invoke();
	}

}//End of DamagePreviewUI class.
