/*
 * A serializable column of BiomassUpgrade cells used by UpgradeGrid; it adds no members.
 */
using UnityEngine;
using System;

using Solnelix;

[Serializable]
public class UpgradeColumn : GenericGridColumn<BiomassUpgrade>
{
}
