/*
 * Runs the selected-unit panel, showing the entity's profile picture, name and ability bar, plus a
 * grid of upgrade buttons filled from an upgrade grid. Start builds a fixed 3 by 1 grid of buttons
 * once, hides the panel, and subscribes to global action, ability and reaction events so that
 * every button redraws when turn activity changes. ShowUI and Hide set and clear the current
 * selection, and the death or exile of that entity hides the panel. Whether the upgrade part opens
 * depends on the checks in DisplayUpgradeTree and on the ban lists.
 */
using Solnelix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UnitCardTemplate : MonoBehaviour
{
    /// <summary>
    /// The buttons are shared across selections; GenerateEntityUpgradeTree rewrites their contents
    /// instead of creating new ones.
    /// </summary>
    UpgradeButtonTree upgradeButtons = new UpgradeButtonTree();

    public GameObject upgradeButtonPrefab;
    public Image displaySprite;
    public TextMeshProUGUI nameText;

    public RectTransform upgradeButtonsUIParent;
    public RectTransform upgradesUI;

    [SerializeField] AbilityBar abilityBar;

    Entity currentSelection;

    /// <summary>
    /// Set in Awake, so the last instance to wake is the one returned by Instance.
    /// </summary>
    static UnitCardTemplate instance;
    /// <summary>
    /// A cached copy of TurnManager.IsSomeoneDoingSomething that only UpdateSprites refreshes, so
    /// it holds its old value until one of the subscribed events fires.
    /// </summary>
    public bool isSomeoneDoingSomething = false;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // Three columns by one row; the loops below run y outer and x inner.
        upgradeButtons.SetSize(3, 1);

        for (int y = 0; y < upgradeButtons.SizeY; y++)
        {
            for (int x = 0; x < upgradeButtons.SizeX; x++)
            {
                // Inside this loop the local named instance shadows the static field.
                var instance = Instantiate(upgradeButtonPrefab, Vector3.zero, Quaternion.identity);
               
                var upgradeButton = instance.GetComponent<BiomassUpgradeButton>();
                upgradeButton.upgradeTree = upgradeButtons;
                upgradeButton.upgradePosition = new IntVector2(x, y);

                upgradeButton.UpdateSprite();
                
                upgradeButton.transform.Reset(upgradeButtonsUIParent);

                upgradeButtons.Set(x, y, upgradeButton);
            }
        }

        // Hide runs after the buttons exist, so the panel, the ability bar and the upgrade tree
        // all start hidden.
        Hide();

        GlobalEventsManager.Instance.onActionBegin.AddListener(UpdateSprites);
        GlobalEventsManager.Instance.onActionFinish.AddListener(UpdateSprites);

        GlobalEventsManager.Instance.onAbilityStart.AddListener(UpdateSprites);
        GlobalEventsManager.Instance.onAbilityEnd.AddListener(UpdateSprites);

        GlobalEventsManager.Instance.onReactionStart.AddListener(UpdateSprites);
        GlobalEventsManager.Instance.onAllReactionsEnded.AddListener(UpdateSprites);

        // Hides when the dead entity is the selection, or when nothing is selected at all.
        GlobalEventsManager.Instance.onEntityDeath += _ => { if (_ == currentSelection || currentSelection == null) Hide(); };

        GlobalEventsManager.Instance.onEntityExiled += _ => { if (_ == currentSelection || currentSelection == null ) Hide(); };
    }

    public void ShowUI(Entity _entity)
    {
        // The selection is stored first because every check in DisplayUpgradeTree reads it.
        currentSelection = _entity;
        gameObject.SetActive(true);

        abilityBar.ShowEntityBar(_entity);

        displaySprite.sprite = _entity.UI.ProfilePicture;
        nameText.text = _entity.Name;

        upgradesUI.gameObject.SetActive(DisplayUpgradeTree());
    }

    public void Hide()
    {
        gameObject.SetActive(false);
        
        abilityBar.HideBar();

        HideTree();
        // With the selection null, the death or exile of any entity calls Hide again.
        currentSelection = null;
    }

    public void ShowTree(Entity _entity, UpgradeGrid _tree)
    {
        // IsUpgradeTreeDisplayed checks only IsUpgradeTreeAllowed, not the turn, alive or
        // immobilized checks in DisplayUpgradeTree.
        if (IsUpgradeTreeDisplayed)
        {
            upgradesUI.gameObject.SetActive(true);
            GenerateEntityUpgradeTree(_entity, _tree);
        }
        else
            HideTree();
    }

    public void HideTree()
    {
        upgradesUI.gameObject.SetActive(false);
    }

    /// <summary>
    /// Asks the entity on the currently selectable object to redraw its own UI; nothing happens
    /// when there is no selectable object or it has no Entity.
    /// </summary>
    public void RefreshUI()
    {
        if (FindInteractableObjects.Instance.Selectable != null)
        {
            Entity selectable = FindInteractableObjects.Instance.Selectable.GetComponent<Entity>();

            if (selectable != null)
                selectable.UI.DisplayUI();

        }
    }

    void GenerateEntityUpgradeTree(Entity _entity, UpgradeGrid _tree)
    {
        // Every button is cleared first, so cells outside the given grid and cells holding banned
        // upgrades end up empty.
        upgradeButtons.All.ForEach(x => x.upgrade = null);

        // Both bounds apply: a 4 by 2 tree fills only the 3 by 1 buttons, and a 2 by 1 tree leaves
        // the third button empty.
        for (int i = 0; i < _tree.SizeX && i < upgradeButtons.SizeX; i++)
            for (int j = 0; j < _tree.SizeY && j < upgradeButtons.SizeY; j++)
            {
                var instance = upgradeButtons.Get(i, j);

                // With no ban list present, every upgrade is allowed.
                if (BannedLists.Instance == null || !BannedLists.Instance.IsInUpgradeBanList(_tree.Get(i, j)))
                    instance.upgrade = _tree.Get(i, j);

                // The entity is set even on cells whose upgrade was banned.
                instance.entity = _entity;
            }

        upgradeButtons.All.ForEach(x => x.UpdateSprite());
    }

    /// <summary>
    /// Stores whether someone is acting and refreshes the sprites of all upgrade buttons
    /// </summary>
    void UpdateSprites()
    {
        isSomeoneDoingSomething = TurnManager.IsSomeoneDoingSomething;

        upgradeButtons.All.ForEach(o => o.UpdateSprite());
    }

    public bool IsUpgradeTreeAllowed
    {
        get
        {
            if (currentSelection == null)
                return false;

            if (currentSelection.Upgrades == null)
                return false;

            bool thereAreValidUpgrades = false;

            // Banned trees are skipped entirely, and one unbanned upgrade in any remaining tree is
            // enough to allow the panel; an empty tree list returns false.
            foreach (BiomassUpgradeTree tree in currentSelection.Upgrades.UpgradeTrees)
            {
                if (BannedLists.Instance != null && BannedLists.Instance.IsInTreeBanList(tree))
                    continue;

                foreach (BiomassUpgrade upgrade in tree.grid.All)
                    if (BannedLists.Instance == null || !BannedLists.Instance.IsInUpgradeBanList(upgrade))
                        thereAreValidUpgrades = true;
            }

            if (!thereAreValidUpgrades)
                return false;

            return true;
        }
    }

    public bool DisplayUpgradeTree()
    {
        if (currentSelection == null)
            return false;

        // The upgrade panel opens only while the cached flag says someone is acting.
        if (!isSomeoneDoingSomething)
            return false;

        if (!currentSelection.IsAlive)
            return false;

        if (currentSelection.Upgrades == null)
            return false;

        // This is checked before IsUpgradeTreeAllowed, which would also return false for an empty
        // list.
        if (currentSelection.Upgrades.UpgradeTrees.Count == 0)
            return false;

        if (currentSelection.Movement.IsImmobilized)
            return false;

        if (!IsUpgradeTreeAllowed)
            return false;

        return true;
    }

    public bool IsUpgradeTreeDisplayed
    {
        get
        {
            if (!IsUpgradeTreeAllowed)
                return false;

            return true;
        }
    }

    public static UnitCardTemplate Instance
    {
        get
        {
            return instance;
        }
    }

}
