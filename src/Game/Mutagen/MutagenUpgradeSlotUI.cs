/*
 * Drives one upgrade button. Awake sets the locked look and cost label and attaches a tooltip.
 * OnButtonClick activates an inactive slot when it is affordable and its prerequisites are met, or
 * deactivates an active one together with its dependents. Update recomputes each frame whether the
 * button is interactable and how it looks. ScaleUp and ScaleDown animate hover scaling through a
 * coroutine.
 */
using Game.Mutagen;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Game.Mutagen
{
	public class MutagenUpgradeSlotUI : MonoBehaviour
	{
		#region Variables
        [ObjectPicker((new string[] { "Assets/LevelDesign/Upgrades/MutagenSlots" }), 0.3f)] public MutagenUpgradeSlot mutagenUpgradeSlot;
        private Button button;
		[SerializeField] private UnityEvent ifMutagenActive = new UnityEvent();
		[SerializeField] private UnityEvent onMutagenActivate = new UnityEvent();
		[SerializeField] private UnityEvent onMutagenDeactivate = new UnityEvent();
		[SerializeField] private UnityEvent onActiveMutagenHovered = new UnityEvent();
		[SerializeField] private UnityEvent onDisabledButtonClicked = new UnityEvent();
		public Color activeColor, nonActiveColor;
		private TextMeshProUGUI text;

		public Sprite buttonUnlocked, buttonLocked, buttonPressed;
		private Material grayScaleMaterial;
		public Image abilityImage;
		public float scaleUpVale, scaleDuration = 0.5f;
		private Vector3 scaleUpVector;

		public TMP_FontAsset unlockedFont, lockedFont;
		#endregion

		#region Methods
		#region Unity Methods
		// Use this for initialization
		void Awake()
		{
			// Requires a Button on this object and a TextMeshProUGUI child.
			button = GetComponent<Button>();
			button.image.sprite = buttonLocked;
			text = GetComponentInChildren<TextMeshProUGUI>();

			abilityImage.color = nonActiveColor;
			text.text = mutagenUpgradeSlot.cost.ToString();
			scaleUpVector = new Vector3(scaleUpVale, scaleUpVale, scaleUpVale);

			MutagenUpgradeTooltip tip = gameObject.AddComponent<MutagenUpgradeTooltip>();
			tip.slot = this;

			// Fires once on load for a slot already saved as active, reading the raw flag.
			if (mutagenUpgradeSlot.active)
			{
				ifMutagenActive.Invoke();
			}
		}

		private void Start()
		{
			if (mutagenUpgradeSlot == null)
			{
				button.interactable = false;
			}
			else
			{
				// Snapshots the state at screen open, so a revert returns to it.
				mutagenUpgradeSlot.activeTemp = mutagenUpgradeSlot.active;
			}
		}

		// Activates/Deactivates the Mutagen Upgrade when the button is pressed
		public void OnButtonClick()
		{
			if (!mutagenUpgradeSlot.active)
			{
				// interactable reflects the last Update: active, or prerequisites met and
				// affordable. TryActivate rechecks prerequisites. Mutagen is not deducted here,
				// because AvailableMutagen recounts active slots.
				if (mutagenUpgradeSlot.CanAfford && button.interactable)
				{
					if (mutagenUpgradeSlot.TryActivate())
					{
						onMutagenActivate.Invoke();
					}
				}
                else
                {
					onDisabledButtonClicked.Invoke();
				}
			}
			else
            {
				// TryDeactivate always returns false, so an active slot's click always deactivates
				// it and its dependents and then fires onMutagenDeactivate.
				if (!mutagenUpgradeSlot.TryDeactivate(true))
                {
					onMutagenDeactivate.Invoke();
				}
			}
		}

		// Call Corutanes
		public void ScaleUp()
		{
			if (button.interactable)
			{
				StartCoroutine(ScaleButton(Vector3.one, scaleUpVector));
			}
		}

		public void ScaleDown()
		{
			if (button.interactable)
			{
				StartCoroutine(ScaleButton(scaleUpVector, Vector3.one));
			}
		}

		private System.Collections.IEnumerator ScaleButton(Vector3 _startScale, Vector3 _endScale)
		{
			float elapsedTime = 0f;
			float tempScale = 0;

			//Scale the Rectangles while the elapsedTime is smaller that the duration.
			while (elapsedTime < scaleDuration)
			{
				// Interpolates from the start x to the end y and applies the result uniformly.
				// Example: with a duration of 0.5, start 1 and end 1.2, an elapsed 0.25 gives 1.1.
				tempScale = Mathf.Lerp(_startScale.x, _endScale.y, (elapsedTime / scaleDuration));
				gameObject.transform.localScale = new Vector3(tempScale, tempScale, tempScale);
				elapsedTime += Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}

		public void OnHoverOver()
		{
			if (button.interactable)
			{
				onActiveMutagenHovered.Invoke();
			}
		}

		/// <summary>
		/// Because Update keeps any active slot interactable, a disabled button means an inactive
		/// slot, so this path ends in onDisabledButtonClicked.
		/// </summary>
		public void SimulateClickIfDisabled()
		{
			if (!button.interactable)
			{
				OnButtonClick();
			}
		}

		private void Update()
		{
			if (mutagenUpgradeSlot != null)
			{
                // An active slot stays clickable even when unaffordable, so it can still be
                // switched off.
                button.interactable = mutagenUpgradeSlot.active || (mutagenUpgradeSlot.ArePrerequistitesMet() && mutagenUpgradeSlot.CanAfford);

                if (mutagenUpgradeSlot.IsActive())
                {
					button.image.sprite = buttonPressed;
                    abilityImage.color = activeColor;
                    text.font = unlockedFont;
                }
                else
                {
					// Flagged-active slots whose prerequisites fail land here and look unlocked
					// but not pressed.
					if (!button.interactable)
					{
						button.image.sprite = buttonLocked;
						abilityImage.color = nonActiveColor;
						text.font = lockedFont;
					}
					else
                    {
						abilityImage.color = activeColor;
						button.image.sprite = buttonUnlocked;
						text.font = lockedFont;
					}
				}
			}
		}

		#endregion

		#endregion
	}
}
