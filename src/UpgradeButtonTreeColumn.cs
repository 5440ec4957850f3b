/*
 * A column of BiomassUpgradeButton cells for UpgradeButtonTree; it adds no members of its own.
 */
using UnityEngine;

using Solnelix;

public class UpgradeButtonTreeColumn : GenericGridColumn<BiomassUpgradeButton>
{
}
