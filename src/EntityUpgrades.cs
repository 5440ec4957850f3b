/*
 * Keeps the upgrade trees an entity can use, stacks their grids into one combined grid, and
 * records which upgrades have been bought. The combined grid is rebuilt on Awake and whenever a
 * tree is added. Buying an upgrade grants its abilities through the entity's abilities component.
 * Total biomass spent is summed from the bought list, which is marked for saving.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

[RequireComponent(typeof(Entity))]
[RequireComponent(typeof(EntityAbilities))]
public class EntityUpgrades : GameBehaviour
{
    #region Editor-Assigned Variables

    [ObjectPicker(new string[] { "Assets/LevelDesign/Upgrades/Trees" }, 0.6f, null)]
    [SerializeField] List<BiomassUpgradeTree> upgradeTrees = new List<BiomassUpgradeTree>();

    [SerializeField] Sprite upgradeTreeBackground;
    #endregion

    #region Non-Editor Variables

    Entity user;

    /// <summary>
    /// Marked for game save; AddUpgrade keeps duplicates out of it.
    /// </summary>
    [GameSave]
    List<BiomassUpgrade> unlockedUpgrades = new List<BiomassUpgrade>();

    UpgradeGrid finalUpgradeGrid = new UpgradeGrid();

    #endregion

    #region Accessors

    public List<BiomassUpgradeTree> UpgradeTrees {  get { return upgradeTrees; } }
    public UpgradeGrid FinalUpgradeTree { get { return finalUpgradeGrid; } }
    public Sprite UpgradeTreeBackground { get { return upgradeTreeBackground; } }

    #endregion

    #region Methods

    protected override void Awake()
    {
        base.Awake();
        user = GetComponent<Entity>();
        UpdateUpgradeTree();
    }

    public void AddUpgradeTree(BiomassUpgradeTree _tree)
    {
        upgradeTrees.Add(_tree);
        UpdateUpgradeTree();
    }

    public void AddUpgradeTreeToBase(BiomassUpgradeTree _tree)
    {
        // Inserting at the front places this tree's rows from y 0, shifting every other tree up by
        // its height.
        upgradeTrees.Insert(0, _tree);
        UpdateUpgradeTree();
    }

    // Each upgrade tree gets added to the bottom of eachother
    void UpdateUpgradeTree()
    {
        // Remove any null trees
        upgradeTrees.RemoveAll(x => x == null);

        // With no trees, the combined grid is left as it was. Otherwise the height is the sum and
        // the width the widest tree. For trees of 3x4 and 5x2, the grid is 5x6: the first tree
        // fills columns 0-2 of rows 0-3, the second columns 0-4 of rows 4-5.
        if (upgradeTrees.Count > 0)
        {
            finalUpgradeGrid.SetAll(null);
            int totalHeight = 0;
            int totalWidth = 0;

            for (int i = 0; i < upgradeTrees.Count; i++)
            {
                totalHeight += upgradeTrees[i].grid.SizeY;
                totalWidth = Mathf.Max(totalWidth, upgradeTrees[i].grid.SizeX);
            }

            finalUpgradeGrid.SetSize(totalWidth, totalHeight);

            int lastY = 0;
            for (int t = 0; t < upgradeTrees.Count; t++)
            {
                UpgradeGrid grid = upgradeTrees[t].grid;
                for (int x = 0; x < grid.SizeX; x++)
                {
                    for (int y = 0; y < grid.SizeY; y++)
                    {
                        finalUpgradeGrid.Set(x, y + lastY, grid.Get(x, y));
                    }
                }
                lastY += grid.SizeY;
            }
        }
    }

    public void AddUpgrade(BiomassUpgrade _upgrade)
    {
        // Buying an owned upgrade does nothing, so its abilities are granted once and its cost
        // counted once.
        if (!unlockedUpgrades.Contains(_upgrade))
        {
            unlockedUpgrades.Add(_upgrade);
            ApplyUpgrade(_upgrade);
        }
    }

    void ApplyUpgrade(BiomassUpgrade _upgrade)
    {
        for (int i = 0; i < _upgrade.unlockAbilities.Count; i++)
        {
            user.Abilities.AddAbility(_upgrade.unlockAbilities[i]);
        }
    }

    public bool ContainsUpgrade(BiomassUpgrade _upgrade)
    {
        if (unlockedUpgrades.Contains(_upgrade))
            return true;

        return false;
    }

    /// <summary>
    /// Sums the cost of every unlocked upgrade, giving zero when none are unlocked.
    /// </summary>
    public int BiomassSpentOnTree
    {
        get
        {
            int cost = 0;
            foreach (BiomassUpgrade item in unlockedUpgrades)
            {
                cost += item.biomassCost;
            }

            return cost;
        }
    }
    #endregion
}
