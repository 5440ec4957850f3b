/*
 * A serializable grid of BiomassUpgrade in UpgradeColumn columns, stored by BiomassUpgradeTree.
 */
using System;
using UnityEngine;

using Solnelix;

[Serializable]
public class UpgradeGrid : GenericGrid<BiomassUpgrade, UpgradeColumn>
{
}
