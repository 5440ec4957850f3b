/*
 * Shows one entity upgrade as a clickable grid button and sells it for shared biomass. Awake gives
 * the button its own copy of the grayscale material, sends clicks to PurchaseUpgrade and points
 * the tooltip at the Tooltip property. A purchase is allowed when the upgrade is not yet owned,
 * BiomassManager holds at least its cost, and some button in the row below is owned (row 0 has no
 * such need). A purchase subtracts the cost, adds the upgrade to the entity, then redraws every
 * button in upgradeTree and the HUD bar. UpdateSprite takes its look from upgradeState, which also
 * locks a button once any button in its own row is owned.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TMPro;

using Solnelix;

public class BiomassUpgradeButton : MonoBehaviour
{
    /// <summary>
    /// The upgrade this button sells; when null or costing 1 or less, UpdateSprite hides the
    /// button.
    /// </summary>
    public BiomassUpgrade upgrade = null;
    /// <summary>
    /// Entity that receives the upgrade; most checks report not purchased or not affordable while
    /// it is null.
    /// </summary>
    public Entity entity = null;
    /// <summary>
    /// Grid of all sibling buttons, used for the row checks and for redrawing every button after a
    /// purchase.
    /// </summary>
    public UpgradeButtonTree upgradeTree = null;
    /// <summary>
    /// Column (x) and row (y) of this button in upgradeTree; row 0 needs no purchase below it.
    /// </summary>
    public IntVector2 upgradePosition = IntVector2.zero;
    /// <summary>
    /// Template only: Awake copies its properties into a new per-button material.
    /// </summary>
    public Material grayScaleMaterial = null;

    public Image upgradeImage = null;
    public Image biomassImage = null;
    public TextMeshProUGUI biomassCostText = null;
    /// <summary>
    /// Cached in Awake, so it is null before Awake has run.
    /// </summary>
    private Button button = null;

    [SerializeField]
    private GameObject shimmerEffect = null;
    public AudioLibrary audLib = null;

    public BiomassUpgradeButton()
    {

    }

    private void Awake()
    {
        // A separate material per button means setting _EffectAmount on one icon does not change
        // the others that would share the template.
        Material newMat = new Material(Shader.Find("Custom/GrayScale"));
        newMat.CopyPropertiesFromMaterial(grayScaleMaterial);
        upgradeImage.material = newMat;

        button = GetComponent<Button>();
        button.onClick.AddListener(() => { OnButtonClicked(); });

        Tooltip tip = GetComponent<Tooltip>();
        // The delegate reads Tooltip each time it is called, so the text follows the current
        // biomass and purchases.
        tip.getTooltip = delegate { return Tooltip; };
    }

    private void Start()
    {
        // Start reads upgrade's sprites, so upgrade must be assigned by then.
        button.image.sprite = upgrade.upgradeSprite;
        SpriteState spriteState = button.spriteState;
        spriteState.disabledSprite = upgrade.upgradeSprite;
        spriteState.pressedSprite = upgrade.onClickSprite;
        spriteState.highlightedSprite = upgrade.onHoverSprite;
        button.spriteState = spriteState;
    }

    public void PurchaseUpgrade(bool _forcePurchase = false)
    {
        if (IsPurchased == false)
        {
            // A forced purchase skips IsPurchaseAllowed but not the already-owned check, and it
            // still subtracts the cost.
            if (IsPurchaseAllowed == true || _forcePurchase)
            {
                audLib.PlayClip(Vector3.zero, null);
                BiomassManager.Instance.Biomass.Subtract(upgrade.biomassCost);
                EntityAcquireUpgrade();

                // One purchase changes the remaining biomass and the row locks for every button,
                // so all of them are redrawn.
                upgradeTree.All.ForEach
                    ((BiomassUpgradeButton _upgradeButton) =>
                    {
                        _upgradeButton.UpdateSprite();
                    });

                HUD.Instance.abilityBar.UpdateEntityBar(entity);
            }
        }
    }

    private bool IsPurchaseAllowed
    {
        get
        {
            return (IsPurchased == false &&
                    HasEnoughEntityBiomass == true &&
                    IsLowerPurchased == true);
        }
    }

    private void EntityAcquireUpgrade()
    {
        entity.Upgrades.AddUpgrade(upgrade);
        UpdateSprite();
    }

    public void OnButtonClicked()
    {
        PurchaseUpgrade(false);
    }

    public BiomassUpgradeButton LowerUpgrade { get { return upgradeTree.Get(upgradePosition.x, upgradePosition.y - 1); } }
    public BiomassUpgradeButton UpperUpgrade { get { return upgradeTree.Get(upgradePosition.x, upgradePosition.y + 1); } }

    /// <summary>
    /// Returns SizeX entries for the row at upgradePosition.y + _rowDiff, in column order, and they
    /// may be null. Example: at (2,3) with _rowDiff -1, it returns the buttons at (0,2) through
    /// (SizeX-1,2).
    /// </summary>
    public List<BiomassUpgradeButton> GetRowOfUpgradeButtons(int _rowDiff)
    {
        List<BiomassUpgradeButton> rowUpgrades = new List<BiomassUpgradeButton>();

        for (int columnNum = 0; columnNum < upgradeTree.SizeX; ++columnNum)
        {
            int rowNum = upgradePosition.y + _rowDiff;
            rowUpgrades.Add(upgradeTree.Get(columnNum, rowNum));
        }

        return rowUpgrades;
    }

    public bool IsUpperPurchased
    {
        get
        {
            // Uses row offset 0, which is this button's own row, this button included. It returns
            // true as soon as any button with an upgrade there is owned.
            for (int columnNum = 0; columnNum < GetRowOfUpgradeButtons(0).Count; ++columnNum)
            {
                BiomassUpgradeButton _button = GetRowOfUpgradeButtons(0)[columnNum];
                if (_button == null || _button.upgrade == null)
                    continue;

                if (_button.IsPurchased == true)
                    return true;
            }

            return false;
        }
    }

    public bool IsLowerPurchased
    {
        get
        {
            // Looks one row down. Empty cells and cells with no upgrade are skipped.
            for (int columnNum = 0; columnNum < GetRowOfUpgradeButtons(-1).Count; ++columnNum)
            {
                BiomassUpgradeButton _button = GetRowOfUpgradeButtons(-1)[columnNum];
                if (_button == null || _button.upgrade == null)
                    continue;

                if (_button.IsPurchased == true)
                    return true;
            }

            // The bottom row is always reachable, even when nothing below it is owned.
            if (upgradePosition.y == 0)
            {
                return true;
            }

            return false;
        }
    }

    public bool IsPurchased
    {
        get
        {
            if (upgrade == null)
                return false;

            if (entity == null)
                return false;

            if (entity.Upgrades.ContainsUpgrade(upgrade) == true)
            {
                return true;
            }
            else
                return false;
        }
    }

    /// <summary>
    /// Compares against the global BiomassManager pool, not a per-entity amount. It reads
    /// upgrade.biomassCost, so upgrade must be non-null whenever entity is set.
    /// </summary>
    public bool HasEnoughEntityBiomass
    {
        get
        {
            if (entity != null)
            {
                if (BiomassManager.Instance.Biomass.Value >= upgrade.biomassCost)
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
    }

    public void UpdateSprite()
    {
        // Example: a cost of 1 hides the button and a cost of 2 shows it.
        gameObject.SetActive((upgrade != null && upgrade.biomassCost > 1));

        // activeInHierarchy is also false when a parent is inactive, so hidden buttons are not
        // redrawn.
        if (gameObject.activeInHierarchy == false)
            return;

        upgradeImage.gameObject.SetActive((upgrade != null));

        // Starts as non-interactable; only the Unlocked case below turns clicking back on.
        button.interactable = false;

        if (upgrade != null)
        {
            biomassCostText.text = upgrade.biomassCost.ToString();

            upgradeImage.sprite = upgrade.upgradeSprite;

            // While any unit card action is in progress, or the entity is immobilized or has a
            // hiding spot, the icon gets the full effect and stays unclickable whatever its state.
            if (UnitCardTemplate.Instance.isSomeoneDoingSomething || entity.Movement.IsImmobilized || (bool)entity.HidingSpot)
            { 
                    upgradeImage.material.SetFloat("_EffectAmount", 1f);
                
            }
            else
            {
                // Locked gets effect amount 1; Unlocked and Purchased get 0. Only Unlocked becomes
                // clickable.
                switch (upgradeState)
                {
                    case UpgradeState.Locked:
                        upgradeImage.material.SetFloat("_EffectAmount", 1f);
                        break;
                    case UpgradeState.Unlocked:
                        upgradeImage.material.SetFloat("_EffectAmount", 0f);
                        button.interactable = true;
                        break;
                    case UpgradeState.Purchased:
                        upgradeImage.material.SetFloat("_EffectAmount", 0f);
                        break;
                }
            }

            // The shimmer object is only toggled when its state differs from IsShimmering.
            if (shimmerEffect != null && shimmerEffect.activeSelf != IsShimmering)
            {
                shimmerEffect.SetActive(IsShimmering);
            }

            // A new SpriteState replaces the one set in Start, so from now on the highlighted
            // sprite is upgradeSprite rather than onHoverSprite.
            SpriteState spriteState = new SpriteState();
            spriteState.pressedSprite = upgrade.onClickSprite;
            spriteState.highlightedSprite = upgrade.upgradeSprite;
            spriteState.disabledSprite = upgrade.upgradeSprite;
            button.spriteState = spriteState;
        }
    }

    /// <summary>
    /// Swaps the image sprite directly; upgrade must be non-null.
    /// </summary>
    public void SetPressedSprite(bool _pressed)
    {
        if (_pressed)
            button.image.sprite = upgrade.onClickSprite;
        else
            button.image.sprite = upgrade.upgradeSprite;
    }

    public void SetHoveredSprite(bool _hovered)
    {
        if (_hovered)
            button.image.sprite = upgrade.onHoverSprite;
        else
            button.image.sprite = upgrade.upgradeSprite;
    }

    /// <summary>
    /// The order of checks matters. Owned comes first, so a bought upgrade stays Purchased even
    /// when biomass runs low. Then cost, then same-row ownership, then the row below. Example: on
    /// row 1 with a row-0 button owned, biomass 10 and cost 5, the button is Unlocked; once any
    /// row-1 button is bought, its unbought row mates turn Locked.
    /// </summary>
    public UpgradeState upgradeState
    {
        get
        {
            if (entity == null || upgrade == null)
                return UpgradeState.Locked;

            if (entity.Upgrades.ContainsUpgrade(upgrade))
            {
                return UpgradeState.Purchased;
            }
            else if (upgrade.biomassCost > BiomassManager.Instance.Biomass.Value)
            {
                return UpgradeState.Locked;
            }
            else if (IsUpperPurchased == true)
            {
                return UpgradeState.Locked;
            }
            else if (IsLowerPurchased == true)
            {
                return UpgradeState.Unlocked;
            }
            else
            {
                return UpgradeState.Locked;
            }
        }
    }

    public virtual string Tooltip
    {
        get
        {
            if (upgrade == null)
                return string.Empty;

            string desc = upgrade.Description;
            Game.Abilities.Effects.TransformEffect transEffect = null;

            // Stops at the first unlocked ability that has a TransformEffect. Null entries are
            // skipped.
            for (int i = 0; i < upgrade.unlockAbilities.Count; i++)
            {
                if (upgrade.unlockAbilities[i] == null)
                    continue;

                List<Game.Abilities.AbilityEffect> abilEffects = new List<Game.Abilities.AbilityEffect>(upgrade.unlockAbilities[i].AbilityEffects);
                transEffect = (abilEffects.Find(x => x is Game.Abilities.Effects.TransformEffect)) as Game.Abilities.Effects.TransformEffect;

                if (transEffect)
                    break;
            }

            string nameStr = "<color=#ffffffff><b>" + upgrade.UpgradeName + "</b></color>";

            // HandleBiomass shows "-" for zero and turns the cost red when it is more than the
            // current biomass.
            string biomassCost = "<b>" + HandleBiomass(upgrade.biomassCost) + "</b>";

            string statsData = string.Empty;
            string abilityData = string.Empty;
            // The stats and abilities sections are only filled in for transform upgrades;
            // otherwise they stay empty.
            if (transEffect != null)
            {
                //Transformation
                Game.Abilities.Effects.TransformConfig templateTransform = transEffect.Transformations.First();

                if (templateTransform != null)
                {
                    // The stats set the current entity's base values against the transformation
                    // target's values, including the target's passive modifiers. First() assumes
                    // Transformations is not empty.
                    Entity fromEntity = templateTransform.toEntity;

                    if (fromEntity != null)
                    {
                        EntityAbilities abilities = fromEntity.GetComponent<EntityAbilities>();

                        //Statistics
                        statsData += "<color=#ffffffff><b>";
                        statsData += LocaliseUtil.GetTerm("ui/general/hp") + ": " + HandleStat(entity.Health.Max.Value, GetModifiedHP(fromEntity));
                        statsData += "\t";
                        statsData += LocaliseUtil.GetTerm("ui/general/arm") + ": " + HandleStat(entity.Armour.Current.Value, GetModifiedARM(fromEntity));
                        statsData += "\n";
                        statsData += LocaliseUtil.GetTerm("ui/general/atk") + ": " + HandleStat(entity.AttackActions.Max.Value, GetModifiedATK(fromEntity));
                        statsData += "\t";
                        // The damage entry only appears when the current entity has an
                        // AttackConfig. The target's value comes from its own AttackConfig.
                        Game.AttackConfig atkConf = entity.GetComponent<Game.AttackConfig>();
                        if (atkConf != null)
                        {
                            statsData += LocaliseUtil.GetTerm("ui/general/dmg") + ": " + HandleStat(atkConf.Damage, GetModifiedDMG(fromEntity));
                        }
                        statsData += "\n";
                        statsData += LocaliseUtil.GetTerm("ui/general/ap") + ": " + HandleStat(entity.AP.Max.Value, GetModifiedAP(fromEntity));
                        statsData += "</b></color>";

                        if (abilityData != null)
                        {
                            List<Game.Abilities.Ability> potentialAbilities = new List<Game.Abilities.Ability>(GetPotentialAbilities(fromEntity) ?? new List<Game.Abilities.Ability>());
                            // Activated abilities (and unknown types) come before Triggered and
                            // Passive ones; within each group they are sorted by display name.
                            potentialAbilities = (potentialAbilities.OrderBy(x => AbilityTypeSort(x.AbilityType)).ThenBy(x => x.DisplayName)).ToList();

                            if (potentialAbilities != null)
                            {
                                bool abilityExists = false;

                                for (int i = 0; i < potentialAbilities.Count; i++)
                                {
                                    Game.Abilities.Ability ability = potentialAbilities[i];
                                    if (ability == null) continue;
                                    // Abilities with an empty MiniTooltip are left out, as are
                                    // those shown neither on the ability bar nor among the
                                    // passives.
                                    if (ability.MiniTooltip == string.Empty) continue;

                                    if (ability.DisplayOnAbilityBar || ability.ShouldDisplayInPassives)
                                    {
                                        // Puts a small-font blank line between entries, never
                                        // before the first one.
                                        if (abilityExists == true)
                                        {
                                            abilityData += $"\n<size=8>" + "\n" + $"</size>";
                                        }

                                        abilityExists = true;

                                        abilityData += "<color=#ffffffff><b>•<indent=2em>" + ability.DisplayName + ": </b></color>" + ability.MiniTooltip + "</indent>";
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Every section is wrapped in a named tooltip tag inside the biomassupgrade template,
            // even when that section is empty.
            StringBuilder tooltip = new StringBuilder();
            tooltip.Append("<tooltip=name>" + nameStr + "</tooltip>");

            tooltip.Append("<tooltip=biomasscost>" + biomassCost + "</tooltip>");

            tooltip.Append("<tooltip=description>" + desc + "</tooltip>");

            tooltip.Append("<tooltip=stats>" + statsData + "</tooltip>");

            tooltip.Append("<tooltip=abilities>" + abilityData + "</tooltip>");

            return "<template=biomassupgrade>" + tooltip.ToString() + "</template>";
        }
    }

    /// <summary>
    /// Only two groups are used: 0 for Activated and any other type, 1 for Triggered and Passive.
    /// </summary>
    public int AbilityTypeSort(Game.Abilities.AbilityType _type)
    {
        switch (_type)
        {
            case Game.Abilities.AbilityType.Activated:
                return 0;
            case Game.Abilities.AbilityType.Triggered:
                return 1;
            case Game.Abilities.AbilityType.Passive:
                return 1;

            default:
                return 0;
        }
    }

    /// <summary>
    /// Example: base 10 and modified 12 give a green "12", 8 gives a red "8", 10 gives a plain
    /// "10". A modified value of 0 always shows "-".
    /// </summary>
    public string HandleStat(int _baseValue, int _modifiedValue)
    {
        if (_modifiedValue == 0)
            return "-";

        string _modifiedValueStr = _modifiedValue.ToString();

        if(_modifiedValue - _baseValue > 0)
        {
            _modifiedValueStr = "<color=#67db8b>" + _modifiedValueStr + "</color>";
        }

        if (_modifiedValue - _baseValue < 0)
        {
            _modifiedValueStr = "<color=#e54464>" + _modifiedValueStr + "</color>";
        }

        return _modifiedValueStr;
    }

    public string HandleBiomass(int _biomass)
    {
        if (_biomass == 0)
            return "-";

        string _biomassStr = _biomass.ToString();

        // Without a BiomassManager the cost is shown with no colour.
        if (BiomassManager.Instance != null)
        {

            if (_biomass > BiomassManager.Instance.Biomass.Value)
            {
                _biomassStr = "<color=#e54464>" + _biomassStr + "</color>";
            }
        }

        return _biomassStr;
    }

    /// <summary>
    /// The float sum of HealthMax mods is cast to int, which truncates toward zero. Example: 10 +
    /// 2.7 gives 12.
    /// </summary>
    private int GetModifiedHP(Entity _entity)
    {
        return _entity.Health.Max.Value + (int)SumPotentialStatMods(_entity, x => x.ModifiedStat == Game.Abilities.Effects.StatModEffect.Stat.HealthMax);
    }

    private int GetModifiedARM(Entity _entity)
    {
        return _entity.Armour.Current.Value + (int)SumPotentialStatMods(_entity, x => x.ModifiedStat == Game.Abilities.Effects.StatModEffect.Stat.Armour);
    }

    private int GetModifiedATK(Entity _entity)
    {
        return _entity.AttackActions.Max.Value + (int)SumPotentialStatMods(_entity, x => x.ModifiedStat == Game.Abilities.Effects.StatModEffect.Stat.AttackActionMax);
    }

    /// <summary>
    /// Returns 0 when there is no AttackConfig, and HandleStat shows that as "-". Otherwise it adds
    /// DamageBase, scales by 1 + DamageMultiplier/100, adds DamageBonus, then truncates. Example: 4
    /// + 2 = 6, times 1.5 = 9, plus 1 gives 10.
    /// </summary>
    private int GetModifiedDMG(Entity _entity)
    {
        //Attack/Damage

        Game.AttackConfig _attackConfig = _entity.GetComponent<Game.AttackConfig>();
        if (_attackConfig == null)
            return 0;

        float _damageBase = _attackConfig.Damage;

        _damageBase += SumPotentialStatMods(_entity, x => x.ModifiedStat == Game.Abilities.Effects.StatModEffect.Stat.DamageBase);

        _damageBase *= (1 + SumPotentialStatMods(_entity, x => x.ModifiedStat == Game.Abilities.Effects.StatModEffect.Stat.DamageMultiplier) / 100);

        _damageBase += SumPotentialStatMods(_entity, x => x.ModifiedStat == Game.Abilities.Effects.StatModEffect.Stat.DamageBonus);

        return (int)_damageBase;
    }

    private int GetModifiedAP(Entity _entity)
    {
        //AP

        return _entity.AP.Max.Value + (int)SumPotentialStatMods(_entity, x => x.ModifiedStat == Game.Abilities.Effects.StatModEffect.Stat.APMax);
    }

    /// <summary>
    /// Only Passive potential abilities are used. Returns null when GetPotentialAbilities does, and
    /// a null predicate accepts every StatModEffect.
    /// </summary>
    public List<Game.Abilities.Effects.StatModEffect> GetPotentialStatMods(Entity _entity, System.Predicate<Game.Abilities.Effects.StatModEffect> _allowStatMode)
    {
        List<Game.Abilities.Ability> potentialAbilities = GetPotentialAbilities(_entity)?.FindAll(x => x.AbilityType == Game.Abilities.AbilityType.Passive);

        if (potentialAbilities == null)
            return null;

        List<Game.Abilities.Effects.StatModEffect> statModEffects = new List<Game.Abilities.Effects.StatModEffect>();

        foreach (Game.Abilities.Ability ability in potentialAbilities)
        {
            foreach (Game.Abilities.AbilityEffect ae in ability.AbilityEffects)
            {
                Game.Abilities.Effects.StatModEffect sme = ae as Game.Abilities.Effects.StatModEffect;
                if (sme != null)
                {
                    if (_allowStatMode == null || _allowStatMode.Invoke(sme))
                    {
                        statModEffects.Add(sme);
                    }
                }
            }
        }

        return statModEffects;
    }

    /// <summary>
    /// Adds up the Value of each matching modifier; all the GetModified methods rely on this.
    /// </summary>
    public float SumPotentialStatMods(Entity _entity, System.Predicate<Game.Abilities.Effects.StatModEffect> _allowStatMode)
    {
        List<Game.Abilities.Effects.StatModEffect> potentialStatMods = GetPotentialStatMods(_entity, _allowStatMode);

        // A null list, which happens when the entity lacks EntityAbilities, sums to zero.
        return potentialStatMods == null ? 0f : potentialStatMods.Sum(x => x.Value);
    }

    /// <summary>
    /// Returns null when this button has no entity or when _entity has no EntityAbilities
    /// component.
    /// </summary>
    private List<Game.Abilities.Ability> GetPotentialAbilities(Entity _entity)
    {
        if (entity == null)
            return null;

        EntityAbilities entityAbilities = _entity.GetComponent<EntityAbilities>();

        if (entityAbilities == null)
        {
            return null;
        }

        return entityAbilities.PotentialAbilities;
    }

    /// <summary>
    /// False when there is no upgrade or no UIEffects instance; otherwise UIEffects decides based
    /// on the upgrade's game object.
    /// </summary>
    public bool IsShimmering
    {
        get
        {
            return ((upgrade != null) && (UIEffects.Instance != null)
                    && (UIEffects.Instance.IsGameObjectShimmering(upgrade.gameObject)));
        }
    }

    public Button Button { get { return button; } }

}
