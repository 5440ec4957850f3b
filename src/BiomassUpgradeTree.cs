/*
 * Holds a grid of BiomassUpgrade cells along with its stored dimensions, and passes ban requests
 * to BannedLists when it exists. SetSize only resizes the grid; sizeX and sizeY change only
 * through their properties.
 */
using UnityEngine;
using System;

[Serializable]
public class BiomassUpgradeTree : MonoBehaviour
{
    [SerializeField]
    [HideInInspector]
    private int sizeX;
    [SerializeField]
    [HideInInspector]
    private int sizeY;

    public UpgradeGrid grid = new UpgradeGrid();

    public int SizeX { get { return sizeX; } set { sizeX = value; } }
    public int SizeY { get { return sizeY; } set { sizeY = value; } }

    public void SetSize(int _x, int _y)
    {
        grid.SetSize(_x, _y);
    }

    public BiomassUpgrade GetUpgrade(int _x,int _y)
    {
        return grid.Get(_x, _y);
    }

    public void SetUpgrade(int _x, int _y, BiomassUpgrade _upgrade)
    {
        grid.Set(_x, _y, _upgrade);
    }

    /// <summary>
    /// Does nothing when BannedLists has no instance, and the same goes for Unban.
    /// </summary>
    public void Ban()
    {
        if(BannedLists.Instance != null)
        {
            BannedLists.Instance.BanUpgradeTree(this);
        }
    }

    public void Unban()
    {
        if (BannedLists.Instance != null)
        {
            BannedLists.Instance.UnbanUpgradeTree(this);
        }
    }
}
