/*
 * Holds the scene's lists of banned upgrades and banned upgrade trees, reachable through the
 * static Instance that Awake sets. The ban and unban methods change a list and then ask the unit
 * card to redraw, and the lookup methods answer whether an item is listed. Both lists carry the
 * GameSave attribute.
 */
using System.Collections.Generic;
using UnityEngine;

using Solnelix.Saving;

public class BannedLists : MonoBehaviour
{
    /// <summary>
    /// Awake sets this without a check, so if several components exist, the last one to wake is
    /// what Instance returns; it is null before any has woken.
    /// </summary>
    static private BannedLists instance;

    [GameSave, ObjectPicker(new[] { "Assets/LevelDesign/Upgrades" })]
    public List<BiomassUpgrade> upgrades = new List<BiomassUpgrade>();

    [GameSave, ObjectPicker(new[] { "Assets/LevelDesign/Upgrades" })]
    public List<BiomassUpgradeTree> upgradeTrees = new List<BiomassUpgradeTree>();

    private void Awake()
    {
        instance = this;
    }

    public void BanUpgrade(BiomassUpgrade _upgrade)
    {
        // Add does not check for duplicates: banning twice stores two entries, and a single
        // UnbanUpgrade then removes only one, so the upgrade still counts as banned.
        upgrades.Add(_upgrade);
        UnitCardTemplate.Instance.RefreshUI();
    }

    public void UnbanUpgrade(BiomassUpgrade _upgrade)
    {
        upgrades.Remove(_upgrade);
        UnitCardTemplate.Instance.RefreshUI();
    }

    public void BanUpgradeTree(BiomassUpgradeTree _upgradeTree)
    {
        upgradeTrees.Add(_upgradeTree);
        UnitCardTemplate.Instance.RefreshUI();
    }

    public void UnbanUpgradeTree(BiomassUpgradeTree _upgradeTree)
    {
        upgradeTrees.Remove(_upgradeTree);
        UnitCardTemplate.Instance.RefreshUI();
    }

    public bool IsInUpgradeBanList(BiomassUpgrade _upgrade)
    {
        bool isBanned = false;

        // Compares by reference and keeps scanning after a match; an empty list gives false.
        for (int i = 0; i < upgrades.Count; i++)
        {
            if (upgrades[i] == _upgrade)
            {
                isBanned = true;
            }
        }

        return isBanned;
    }

    public bool IsInTreeBanList(BiomassUpgradeTree _upgradeTree)
    {
        bool treeBanned = false;
        
        for(int i = 0; i < upgradeTrees.Count; i++)
        {
            if(upgradeTrees[i] == _upgradeTree)
            {
                treeBanned = true;
            }
        }
        return treeBanned;
    }

    static public BannedLists Instance
    {
        get
        {
            return instance;
        }
    }
}
