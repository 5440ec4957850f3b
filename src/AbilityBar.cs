/*
 * Builds the ability button row for one entity and keeps it in step with that entity's abilities.
 * ShowEntityBar decides visibility and then calls UpdateEntityBar. That method filters and sorts
 * the entity's activated abilities and binds each one to a pooled button taken from
 * GetButtonAtIndex. It writes each button's position back into the ability's BarIndex, which
 * ResetSortOrder later uses to order the buttons in the hierarchy. In VR, Update cycles
 * dPadSelection through the sprite list that UpdateEntityBar fills, and shows the chosen icon with
 * a material value that depends on whether its button is interactable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Solnelix;

using Game;
using Game.Abilities;
using UnityEngine.UI;

/// <summary>
/// Container for Ability Buttons
/// </summary>
public class AbilityBar : MonoBehaviour
{
    [SerializeField]
    private GameObject entityButtonPrefab = null;
    [SerializeField]
    private GridLayoutGroup layoutGroup = null;
    [SerializeField]
    private PassiveAbilityGrid passiveGrid = null;

    /// <summary>
    /// Pool of buttons that only grows, through GetButtonAtIndex; buttons past the current ability
    /// count are deactivated rather than destroyed.
    /// </summary>
    private List<EntityAbilityButton> buttons = new List<EntityAbilityButton>();

    public List<EntityAbilityButton> Buttons { get { return buttons; } }

    private AbilityButtonVR abilityButtonVR = null;
    private bool allowAbilityDragging = false;
    /// <summary>
    /// Index into abilityButtonVR.abilitySprites; it wraps in both directions in Update and is
    /// reset to 0 on each UpdateEntityBar.
    /// </summary>
    public int dPadSelection = 0;

    public bool AllowAbilityDragging { get { return allowAbilityDragging; } }

    private void Awake()
    {
        // Reset on wake, so UpdateEntityBar sorts by SortOrder alone unless this flag is set.
        allowAbilityDragging = false;
    }

    public void ShowEntityBar(Entity _entity)
    {
        // The bar shows only for a living entity whose UI is currently selected and that either
        // has no Commands or is controllable. UpdateEntityBar still runs when hidden, so the
        // buttons are rebound either way.
        bool show = _entity != null && _entity.IsAlive && _entity.UI && _entity.UI.IsCurrentlySelected && (_entity.Commands == null || _entity.Commands.IsControllable);

        gameObject.SetActive(show);

        UpdateEntityBar(_entity);
    }

    public void HideBar()
    {
        gameObject.SetActive(false);

        // With null, UpdateEntityBar returns at once, so hiding leaves the buttons bound as they
        // were.
        UpdateEntityBar(null);
    }

    private void Update()
    {
        if (VRManager.Instance.vrEnabled)
        {
            if (abilityButtonVR != null)
            {
                if (PlayerBindings.Instance.PlayerActions.cycleAbilitiesLeft.WasReleased)
                {
                    // With 4 sprites, stepping left from 0 gives -1, which wraps to 3; stepping
                    // right from 3 wraps back to 0.
                    dPadSelection--;

                    if (dPadSelection < 0)
                    {
                        dPadSelection = abilityButtonVR.abilitySprites.Count - 1;
                    }
                }

                if (PlayerBindings.Instance.PlayerActions.cycleAbilitiesRight.WasReleased)
                {
                    dPadSelection++;

                    if (dPadSelection > abilityButtonVR.abilitySprites.Count - 1)
                    {
                        dPadSelection = 0;
                    }
                }

                // Sprites are added in the same loop that binds buttons, so sprite i and button i
                // refer to the same ability.
                for (int i = 0; i < abilityButtonVR.abilitySprites.Count; i++)
                {
                    if (i == dPadSelection)
                    {
                        abilityButtonVR.abilityImage.GetComponent<Image>().sprite = abilityButtonVR.abilitySprites[i];

                        EntityAbilityButton currentButton = GetButtonAtIndex(i);

                        if (currentButton.GetComponent<Button>().interactable)
                        {
                            // _EffectAmount is set to 0 while the matching button is interactable
                            // and to 1 when it is not.
                            abilityButtonVR.abilityImage.GetComponent<Image>().material.SetFloat("_EffectAmount", 0);
                        }

                        if (!currentButton.GetComponent<Button>().interactable)
                        {
                            abilityButtonVR.abilityImage.GetComponent<Image>().material.SetFloat("_EffectAmount", 1);
                        }
                    }
                }
            }
        }
    }

    //List of activated abilities
    private List<Ability> activatedAbilities;

    //List of abilities 
    private List<Ability> abilities;

    /// <summary>
    /// Shared scratch reference, reassigned for each ability in UpdateEntityBar.
    /// </summary>
    private EntityAbilityButton button;

    public void UpdateEntityBar(Entity _entity)
    {
        // Returns without touching the buttons when there is no entity or the entity has no
        // Abilities component.
        if (_entity == null || !_entity.Abilities)
            return;

        //make sure object is selected or in a hiding spot otherwise dont update the UI. fixes an LPS bug
        if (FindInteractableObjects.Instance.Selectable != _entity.gameObject && _entity.HidingSpot == null)
            return;

        // Restores each existing button's sibling position from its ability's current BarIndex
        // before the abilities are rebound.
        ResetSortOrder();

        abilities = new List<Ability>();
        activatedAbilities = _entity.Abilities.Instances.FindAll(x => x.AbilityType == AbilityType.Activated);

        for(int i = 0; i < activatedAbilities.Count; i++)
        {
            // Keeps an activated ability only if DisplayOnAbilityBar is set and
            // DisableUnitActionPassiveEffect does not disable its prefab for this entity.
            if (!DisableUnitActionPassiveEffect.IsActionDisabled(_entity, activatedAbilities[i].Prefab.gameObject) && activatedAbilities[i].DisplayOnAbilityBar)
                abilities.Add(activatedAbilities[i]);
        }

        if (this.allowAbilityDragging)
        {
            // LINQ OrderBy is stable, so abilities with equal keys keep their list order. With
            // dragging, BarIndex comes first and SortOrder breaks ties.
            abilities = abilities.OrderBy(x => x.BarIndex).ThenBy(x => x.SortOrder).ToList();
        }
        else
        {
            abilities = abilities.OrderBy(x => x.SortOrder).ToList();
        }

        abilityButtonVR = _entity.GetComponentInChildren<AbilityButtonVR>();
        dPadSelection = 0;

        if (abilityButtonVR != null)
        {
            abilityButtonVR.abilitySprites.Clear();
        }

        for (int i = 0; i < abilities.Count; i++)
        {
            // Returns null from index 10 on, so at most ten abilities get a button and the rest
            // are skipped.
            button = GetButtonAtIndex(i);

            if (button)
            {
                button.gameObject.transform.Reset(layoutGroup.transform);
                button.name = abilities[i].DisplayName;
                button.Bar = this;
                button.Entity = _entity;
                button.Ability = abilities[i];
                // The ability's position in the sorted list is stored back, and both the dragging
                // sort and ResetSortOrder read it.
                button.Ability.BarIndex = i;
                button.UpdateButtonInfo();

                //update VR Button default
                if (abilityButtonVR != null)
                {
                    abilityButtonVR.abilitySprites.Add(abilities[i].AbilityIcon);
                }
            }
        }
        
        //loop through extras and disable them
        for (int i = 0; i < buttons.Count; i++)
        {
            // A button stays active only while it is bound to this entity.
            if (buttons[i] != null)
                buttons[i].gameObject.SetActive(buttons[i].Entity == _entity);


            // Then every slot past the ability count is turned off. For example, 3 abilities and 5
            // pooled buttons leave buttons 3 and 4 inactive.
            if (i >= abilities.Count)
                buttons[i].gameObject.SetActive(false);
        }

        // Disabling and re-enabling the layout group makes it lay out the rebound buttons again.
        layoutGroup.enabled = false;
        layoutGroup.enabled = true;
    }

    EntityAbilityButton GetButtonAtIndex(int _index)
    {
        if (_index >= 10) { return null; }
        
        while (buttons.Count <= _index)
        {
            // New buttons are created at the origin with no parent. UpdateEntityBar then passes
            // the layout group transform to Reset on them.
            GameObject newButton = Instantiate(entityButtonPrefab, Vector3.zero, Quaternion.identity);

            buttons.Add(newButton.GetComponent<EntityAbilityButton>());
        }

        return buttons[_index];
    }

    public void ResetSortOrder()
    {
        for (int i = 0; i < buttons.Count; i++)
        {
            // Moves each button to the sibling slot matching its ability's BarIndex.
            if (buttons[i] != null)
                buttons[i].transform.SetSiblingIndex(buttons[i].Ability.BarIndex);
        }
    }
}
