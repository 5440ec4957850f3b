/*
 * Drives one ability slot on an entity's ability bar. It shows the icon, hotkey number, cooldown
 * and greyscale state, and starts or cancels the ability on a click or hotkey. Entity, Bar and
 * Ability are set from outside; Start then installs the tooltip and calls UpdateButtonInfo. Global
 * events for actions, abilities, reactions, AP, selection, turns and biomass all lead to
 * UpdateButton. UpdateButton sets interactability before visuals, because the visuals read
 * mainButton.interactable.
 */
using System;
using System.Collections;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using Solnelix;
using Game.Abilities;

public class EntityAbilityButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{

	/// <summary>
	/// Used only as a template: Awake gives each button its own copy, so greying one button leaves
	/// other users of this material unchanged.
	/// </summary>
	[SerializeField] private Material grayScaleMaterial = null;
	[SerializeField] private Color normalColor = Color.white;
	[SerializeField] private Color highlightColor = Color.black;
	[SerializeField] private Color greyColor = Color.black;

	[SerializeField] private Button mainButton = null;
	[SerializeField] private Image abilityImage = null;
	[SerializeField] private TextMeshProUGUI abilityNumberText = null;
	[SerializeField] private GameObject cooldownGO = null;
	[SerializeField] private TextMeshProUGUI cooldownText = null;
	[SerializeField] private Image highlightImage = null;
    [SerializeField] private RectTransform dragTransform = null;
	[SerializeField] private Tooltip tooltip = null;
    [SerializeField] private GameObject shimmerEffect = null;

	[SerializeField] private AudioLibrary onValidAbilityHover = null;
    [SerializeField] private AudioLibrary onAbilityUsed = null;

    /// <summary>
    /// The image sprite as authored, shown when the ability has no icon.
    /// </summary>
    private Sprite defaultSprite = null;

	/// <summary>
	/// isPressed and isHovered choose the icon in UpdateButtonSprite, where pressed wins over
	/// hovered.
	/// </summary>
	private bool isHovered = false;
	private bool isPressed = false;

	private Canvas canvas = null;
	private Entity entity = null;
	private AbilityBar bar = null;
	private Ability ability = null;

	const float buttonColourLerpSpeed = 10f;
	const string greyscaleAmountShaderStr = "_EffectAmount";

	/// <summary>
	/// Runs before the ability is assigned, so events can arrive while Ability is null. Both halves
	/// of UpdateButton check for that case.
	/// </summary>
	private void Awake()
	{
		// Get components
		canvas = GetComponent<Canvas>();

		// Create material
		abilityImage.material = new Material(grayScaleMaterial);

		// Cache default sprite
		defaultSprite = abilityImage.sprite;

		// Listeners
		mainButton.onClick.AddListener(OnClick);
		// Events without arguments call UpdateButton directly. The events that carry arguments go
		// through the small wrappers below, which discard them.
		GlobalEventsManager.Instance.onActionBegin.AddListener(UpdateButton);
		GlobalEventsManager.Instance.onActionFinish.AddListener(UpdateButton);
		GlobalEventsManager.Instance.onAbilityStart.AddListener(UpdateButton);
		GlobalEventsManager.Instance.onAbilityEnd.AddListener(UpdateButton);
		GlobalEventsManager.Instance.onReactionStart.AddListener(UpdateButton);
		GlobalEventsManager.Instance.onAllReactionsEnded.AddListener(UpdateButton);
		// All of these subscriptions are removed in OnDestroy.
		GlobalEventsManager.Instance.onAPChanged.AddListener(OnAPChangedEvent);
		GlobalEventsManager.Instance.onSelect += OnSelectEvent;
		GlobalEventsManager.Instance.onStartTurn += OnTurnStart;
		// The end of a turn reuses the turn-start handler, so each side's turn change refreshes
		// the button the same way.
		GlobalEventsManager.Instance.onEndTurn += OnTurnStart;
        BiomassManager.Instance.onBiomassChange.AddListener(OnBiomassChangeEvent);
	}

	private void OnAPChangedEvent(int _old, int _new, Entity _entity)
	{
		UpdateButton();
	}

	private void OnSelectEvent(GameObject _selected)
	{
		UpdateButton();
	}

	private void OnBiomassChangeEvent(int _old, int _new)
	{
		UpdateButton();
	}

	/// <summary>
	/// The tooltip text is rebuilt each time it is requested, so costs and cooldown are always
	/// current.
	/// </summary>
	private void Start()
	{
		tooltip.getTooltip = () => Tooltip;
		UpdateButtonInfo();
	}

	/// <summary>
	/// The hover sound plays only when the ability could be used right now; the preview starts
	/// whether or not it can.
	/// </summary>
	public void OnPointerEnter(PointerEventData _data)
	{
		isHovered = true;
		UpdateButtonVisuals();

        // Play UI audio
		if (Ability != null && CanUseAbility && onValidAbilityHover != null)
			onValidAbilityHover.PlayClipDirect();

		if (ability != null)
			ability.OnPreview();
	}

	public void OnPointerExit(PointerEventData _data)
	{
		isHovered = false;
		// Clears the Selectable's selected state on exit, so the button does not stay in its
		// selected look.
		mainButton.OnDeselect(_data);
		UpdateButtonVisuals();

		if (ability != null)
			ability.OnEndPreview();
	}

	private void OnClick()
	{
		StartCoroutine(Click());
	}

	/// <summary>
	/// Ends any preview, then waits one frame before acting. Cancel is tried before use, so
	/// clicking a cancellable or picking ability stops it instead of starting it again.
	/// </summary>
	private IEnumerator Click()
	{
		if (ability != null)
			ability.OnEndPreview();

		yield return null;

		// Cancel if possible
		if (CanBeCancelled)
		{
			Ability.Cancel();
		}
		// Use if possible
		else if (CanUseAbility)
		{
            if (onAbilityUsed != null) onAbilityUsed.PlayClipDirect();

			// Use Ability
			Ability.StartCoroutine(Ability.Begin());
		}
	}

	/// <summary>
	/// Hotkey labels follow the keyboard digit row: bar index 0 shows 1, index 8 shows 9, and index
	/// 9 shows 0. Ability must already be set, since its name and icons are read directly.
	/// </summary>
	public void UpdateButtonInfo()
	{
		// Get ability number
		int num = BarIndex + 1;
		if (num == 10) { num = 0; }

		abilityNumberText.text = num.ToString();

		UpdateButtonSprite();

		// Sort button
		base.name = Ability.DisplayName + " (Button)";
		// Puts the button at its bar index among its siblings, so hierarchy order matches slot
		// order.
		transform.SetSiblingIndex(BarIndex);

		// Refresh
		UpdateButton();

		// Update sprites
		mainButton.image.sprite = Ability.AbilityIcon;
		// SpriteState is a struct, so it is copied, edited and assigned back to take effect.
		SpriteState spriteState = mainButton.spriteState;
		spriteState.disabledSprite = Ability.AbilityIcon;
		spriteState.pressedSprite = Ability.PressedIcon;
		spriteState.highlightedSprite = Ability.HoveredIcon;
		mainButton.spriteState = spriteState;
	}

	private void UpdateButton()
	{
		UpdateButtonInteraction();
		UpdateButtonVisuals();
	}

	public void SetPressedSprite(bool _pressed)
	{
		isPressed = _pressed;
		UpdateButtonSprite();
	}

	public void SetHoveredSprite(bool _hovered)
	{
		isHovered = _hovered;
		UpdateButtonSprite();
	}

	/// <summary>
	/// Priority order: disabled, pressed, hovered, the normal icon, and finally the cached default
	/// sprite when the ability has no icon. A disabled button shows the plain icon even while it is
	/// hovered or pressed.
	/// </summary>
	private void UpdateButtonSprite()
	{
		// Disabled
		if (!mainButton.interactable)
			abilityImage.sprite = Ability.AbilityIcon;
		// Pressed
		else if (isPressed)
			abilityImage.sprite = Ability.PressedIcon;
		// Hovered
		else if (isHovered)
			abilityImage.sprite = Ability.HoveredIcon;
		// Normal
		else if (ability.AbilityIcon != null)
			abilityImage.sprite = Ability.AbilityIcon;
		// Default sprite
		else
			abilityImage.sprite = defaultSprite;
	}

	private void LateUpdate()
	{
		HotkeyInput();
	}

	/// <summary>
	/// Refreshes now and again 0.01 seconds later. Invoke finds UpdateButton by its name string, so
	/// renaming that method drops the second refresh without any error.
	/// </summary>
	private void OnTurnStart(TurnManager.TurnType _turnType)
	{
		UpdateButton();
		Invoke("UpdateButton", 0.01f);
	}

	//
	// Private
	//

	private void UpdateButtonInteraction()
	{
		// Nothing changes without an ability. The button enables only when the ability can be used
		// or cancelled and the entity is not in a hiding spot. Otherwise it is disabled, except
		// that a picking ability keeps its current state.
		if (Ability != null)
		{
			if ((CanUseAbility || CanBeCancelled) && !Entity.HidingSpot)
				SetToEnabled();
			else if (!Ability.IsPicking)
				SetToDisabled();

			// SetActive is called only when the highlight's state differs from
			// AllowButtonHighlight.
			if (Ability.AllowButtonHighlight != highlightImage.gameObject.activeSelf)
				highlightImage.gameObject.SetActive(Ability.AllowButtonHighlight);
		}
	}

	private void HotkeyInput()
	{
		// Hotkeys are ignored during tutorial popups, pause, with no ability, or outside the InProgress
		// game state.
		if (Tutorial.Instance.IsTutorialDisplaying || (TimeManager.Instance.paused || !Ability || GameStateManager.Instance.CurrentGameState != GameState.InProgress))
			return;

		// Get ability number
		int num = BarIndex + 1;
		if (num == 10) { num = 0; }

		// Fires on release of this slot's number key while the button is enabled. It also fires on
		// release of the generic use action when the D-pad selection is on this slot; that second
		// path does not check IsEnabled. Click checks the cancel and use conditions again before
		// doing anything.
		if (IsEnabled && PlayerBindings.Instance.PlayerActions.useAbilities[num].WasReleased || (bar.dPadSelection == BarIndex && PlayerBindings.Instance.PlayerActions.useAbility.WasReleased))
			StartCoroutine(Click());
	}

	/// <summary>
	/// The cooldown number is hidden while the ability can be cancelled, even if it is cooling
	/// down.
	/// </summary>
	private void UpdateButtonVisuals()
	{
		// Cooldown
		if (Ability)
		{
			// Get cooldown values
			if (Ability.IsCoolingDown && !CanBeCancelled)
			{
				cooldownGO.SetActive(true);
				cooldownText.text = Ability.CurrentCooldown.ToString();
			}
			else
			{
				cooldownGO.SetActive(false);
			}

			// Get color values
			if (IsEnabled)
			{
				// AllowButtonHighlight forces the highlight colour without a hover. Disabled
				// buttons keep the normal colour because their grey comes from the material
				// instead.
				if (isHovered || Ability.AllowButtonHighlight)
					abilityImage.color = highlightColor;
				else
					abilityImage.color = normalColor;
			}
			else
			{
				abilityImage.color = normalColor;
			}

			// Shimmer 
			if (shimmerEffect != null && shimmerEffect.activeSelf != IsShimmering)
			{
				// Shimmer state is read from UIEffects on every refresh, and SetActive is called
				// only on a change.
				shimmerEffect.SetActive(IsShimmering);
			}
		}
	}

	/// <summary>
	/// Checks run in order, and the first one that fails returns false. It also refuses use while
	/// any ability or reaction is running anywhere, not only on this entity.
	/// </summary>
	private bool CanUseAbility
	{
		get
		{
			// Not an ability
			if (Ability == null)
				return false;

			// Non mobile
			if (Ability.User.Movement.IsImmobilized)
				return false;

			// Ability in use
			if (Ability.InUse)
				return false;

			// Unusuable
			if (!Ability.IsUsable)
				return false;

			// Human turn
			if (TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Human)
				return false;

			// Someone is already using either reaction or ability
			if (TurnManager.IsSomeoneDoingSomething)
				return false;

			return true;
		}
	}

	/// <summary>
	/// A picking ability counts as cancellable. Cancelling is blocked while any living, active
	/// entity has an ability effect or action in use.
	/// </summary>
	private bool CanBeCancelled
	{
		get
		{
			return Ability != null
			    && (Ability.IsCancellable || Ability.IsPicking)
			    && !IsEntityDoingSomething;
		}
	}

	/// <summary>
	/// Scans every entity in LifeformManager, skipping null, inactive and dead ones, and returns
	/// true at the first with an ability effect or action in use. Its cost grows with the entity
	/// count, and it runs on each refresh through CanBeCancelled.
	/// </summary>
	public bool IsEntityDoingSomething
	{
		get
		{
			// Loop through all entities
			foreach (Entity e in LifeformManager.Instance.allEntities)
			{
				if (e == null)
					continue;

				if (!e.isActiveAndEnabled)
					continue;

				if (!e.IsAlive)
					continue;

				// If entity is using ability
				if (e.Abilities != null && e.Abilities.HasAbilityEffectInUse)
					return true;

				// If entity is reacting
				if (e.Actions != null && e.Actions.ActionInUse)
					return true;
			}

			return false;
		}
	}

	/// <summary>
	/// Material and interactable always change together. The shader update is skipped when the
	/// image has no material.
	/// </summary>
	private void SetToEnabled()
	{
		SetToNormal();
		mainButton.interactable = true;
	}

	private void SetToDisabled()
	{
		SetToGrey();
		mainButton.interactable = false;
	}

	private void SetToGrey()
	{
		if (abilityImage.material)
		{
			abilityImage.material.SetFloat(greyscaleAmountShaderStr, 1f);
			abilityImage.material.SetColor("_Color", greyColor);
		}
	}

	private void SetToNormal()
	{
		if (abilityImage.material)
		{
			abilityImage.material.SetFloat(greyscaleAmountShaderStr, 0f);
			abilityImage.material.SetColor("_Color", normalColor);
		}
	}

	/// <summary>
	/// Returns the first other button in Bar.Buttons within 25 units of the drag transform, or
	/// null. When several are close, list order decides.
	/// </summary>
	private EntityAbilityButton GetSwappedButton()
	{
		// Find an button that is close to us
		foreach (EntityAbilityButton ab in Bar.Buttons)
		{
			// Not the same
			if (ab == this)
				continue;

			// Close enough
			if (Vector3.Distance(dragTransform.position, (ab.transform as RectTransform).position) < 25f)
				return ab;
		}

		// No buttons available
		return null;
	}

	/// <summary>
	/// Builds the cost line in rich text. With APCost 2 and too little AP, it gives the bold cost
	/// label followed by "2" and the AP term inside the red colour tag. Parts are joined with no
	/// separator, and the result is empty when every cost is zero.
	/// </summary>
	public virtual string CostsInfo
	{
		get
		{
			string costInfo = string.Empty;
			if (Ability.APCost > 0 || Ability.AttackActionCost > 0 || Ability.BiomassCost > 0)
				costInfo += "<b>" + LocaliseUtil.GetTerm("ui/abilities/cost", true) + " </b>";

			// AP cost
			if (Ability.APCost > 0)
			{
				// Build APcostStr
				string APcostinfo = string.Concat(Ability.APCost, " ", LocaliseUtil.GetTerm("ui/general/ap", true));
				costInfo += SetAllowColor(APcostinfo, Ability.HasEnoughAP);
			}

			// Action cost
			if (Ability.AttackActionCost > 0)
			{
				// An "s" is added for any count other than 1, so both 0 and 2 would get one; the
				// outer check means only 1 and up reach this line.
				string ActioncostInfo = Ability.AttackActionCost + " " + LocaliseUtil.GetTerm("ui/abilities/atk_cost", true)
					+ (Ability.AttackActionCost != 1 ? "s" : string.Empty);

				costInfo += SetAllowColor(ActioncostInfo, Ability.HasEnoughAA);
			}

			// Biomass
			if (Ability.BiomassCost > 0)
			{
				string BiomasscostInfo = string.Concat(Ability.BiomassCost, " ", LocaliseUtil.GetTerm("ui/abilities/biomass_cost", true));
				costInfo += SetAllowColor(BiomasscostInfo, Ability.HasEnoughBiomass);
			}

			

			return costInfo;
		}
	}

	/// <summary>
	/// Uses the ability's base Cooldown, not the current countdown. Values below 1 give an empty
	/// string, which Tooltip checks to hide the cooldown graphic.
	/// </summary>
	public string CooldownInfo
	{
		get
		{

			int clampedInitialCooldown = ability.Cooldown;

			if (clampedInitialCooldown >= 1)
			{
				return clampedInitialCooldown.ToString();
			}
			else
			{
				return string.Empty;
			}
		}
	}

	/// <summary>
	/// Costs that cannot be paid are wrapped in a red TextMeshPro colour tag; affordable ones pass
	/// through unchanged.
	/// </summary>
	public string SetAllowColor(string _str, bool _allowed)
	{
		if (!_allowed)
			_str = "<color=#e54464>" + _str + "</color>";

		return _str;
	}

	/// <summary>
	/// Fills named sections of the activeability template. The enable tags for the cooldown graphic
	/// and spacing are added only when CooldownInfo is not empty.
	/// </summary>
	private string Tooltip
	{
		get
		{
			if (Ability == null)
				return string.Empty;

			StringBuilder sb = new StringBuilder();

			// Open Template
			sb.Append("<template=activeability>");

			// Ability name
			sb.Append("<tooltip=name>" + Ability.DisplayName + "</tooltip>");

			// Mechanics
			sb.Append("<tooltip=mechanics>" + Ability.Description.CleanOuter() + "</tooltip>");

			// Flavour
			sb.Append("<tooltip=flavour>" + Ability.Flavour + "</tooltip>");

			// Cost
			sb.Append("<tooltip=costs>" + CostsInfo + "</tooltip>");

			// Cooldown
			string cooldown = CooldownInfo;
			sb.Append("<tooltip=cooldown>" + cooldown + "</tooltip>");

			if (cooldown != string.Empty)
			{
				sb.Append("<enable=cooldown_graphic>");
				sb.Append("<enable=cooldown_space>");
			}

			// Close Template
			sb.Append("</template>");

			return sb.ToString();
		}
	}

	/// <summary>
	/// The checks short-circuit, so a missing prefab or UIEffects instance simply means no shimmer.
	/// </summary>
	public bool IsShimmering
	{
		get
		{
			return Ability != null
				&& Ability.Prefab != null
				&& UIEffects.Instance != null
				&& UIEffects.Instance.IsGameObjectShimmering(Ability.Prefab.gameObject);
		}
	}

	#region Accessors

	public Entity Entity
	{
		get { return entity; }
		set { entity = value; }
	}

	public AbilityBar Bar
	{
		get { return bar; }
		set { bar = value; }
	}

	public Ability Ability
	{
		get { return ability; }
		set { ability = value; }
	}

	/// <summary>
	/// Gives -1 without an ability. The +1 in UpdateButtonInfo and HotkeyInput turns that into
	/// hotkey 0.
	/// </summary>
	public int BarIndex
	{
		get
		{
			if (ability == null)
				return -1;

			return ability.BarIndex;
		}
	}

	/// <summary>
	/// Interactability is the single record of enabled state, set only through SetToEnabled and
	/// SetToDisabled.
	/// </summary>
	private bool IsEnabled
	{
		get { return mainButton.interactable; }
	}

	#endregion

	/// <summary>
	/// Reaches both manager instances without a null check, so they must still exist when the
	/// button is destroyed.
	/// </summary>
	private void OnDestroy()
	{
		GlobalEventsManager.Instance.onStartTurn -= OnTurnStart;
		GlobalEventsManager.Instance.onEndTurn -= OnTurnStart;
		GlobalEventsManager.Instance.onActionBegin.RemoveListener(UpdateButton);
		GlobalEventsManager.Instance.onActionFinish.RemoveListener(UpdateButton);
		GlobalEventsManager.Instance.onAbilityStart.RemoveListener(UpdateButton);
		GlobalEventsManager.Instance.onAbilityEnd.RemoveListener(UpdateButton);
		GlobalEventsManager.Instance.onReactionStart.RemoveListener(UpdateButton);
		GlobalEventsManager.Instance.onAllReactionsEnded.RemoveListener(UpdateButton);
		GlobalEventsManager.Instance.onAPChanged.RemoveListener(OnAPChangedEvent);
		GlobalEventsManager.Instance.onSelect -= OnSelectEvent;
		BiomassManager.Instance.onBiomassChange.RemoveListener(OnBiomassChangeEvent);
	}
}
