/*
 * A grid of BiomassUpgradeButton cells in UpgradeButtonTreeColumn columns, adding nothing to
 * GenericGrid.
 */
using UnityEngine;

using Solnelix;

public class UpgradeButtonTree : GenericGrid<BiomassUpgradeButton, UpgradeButtonTreeColumn>
{
}
