/*
 * Describes one purchasable upgrade with sprites, a biomass cost, text keys and the abilities it
 * unlocks. Its ban methods and IsBanned forward to BannedLists when that instance exists;
 * otherwise they do nothing or report false. The shimmer methods drive a UI effect on this object
 * and refresh the unit card, and the name and description are returned through localisation.
 */
using UnityEngine;
using System.Collections.Generic;

using Game.Abilities;

public class BiomassUpgrade : MonoBehaviour
{
	[SpriteExpand]
	public Sprite upgradeSprite;

	[SpriteExpand]
	public Sprite onClickSprite;

	[SpriteExpand]
	public Sprite onHoverSprite;

	public int biomassCost;  // in biomass

	public string upgradeName = string.Empty;
	
	[Multiline]
	public string description = string.Empty;  

	[Multiline]
	public string flavour = string.Empty;  

	public List<Ability> unlockAbilities = new List<Ability>();  // these are flags that change a unit's compatible abilities

	public string OnDescribe()
	{
		// This local shadows the description field, so the result holds only ability descriptions,
		// with null entries skipped. The separator is added only once text exists, so abilities A
		// and B give "A\nB" with no leading or trailing newline, and an empty list gives an empty
		// string.
		string description = string.Empty;

		for (int i = 0; i < unlockAbilities.Count; i++)
		{
			if (unlockAbilities[i] != null)
			{
				if (description != string.Empty)
				{
					description += "\n";
				}

				description += unlockAbilities[i].Description;
			}
		}

		return description;
	}

	public void Ban()
	{
		if (BannedLists.Instance != null)
		{
			BannedLists.Instance.BanUpgrade(this);
		}
	}

	public void Unban()
	{
		if (BannedLists.Instance != null)
		{
			BannedLists.Instance.UnbanUpgrade(this);
		}
	}

	public bool IsBanned
	{
		get
		{
			return (BannedLists.Instance != null && BannedLists.Instance.IsInUpgradeBanList(this));
		}
	}
	
    public void StartShimmer()
    {
        if (UIEffects.Instance != null)
        {
            UIEffects.Instance.StartShimmer(this.gameObject);
            // The card is refreshed only when UIEffects exists, because this check is nested
            // inside that one.
            if (UnitCardTemplate.Instance != null)
            {
                UnitCardTemplate.Instance.RefreshUI();
            }
        }
    }

	public void StopShimmer()
	{
		if (UIEffects.Instance != null)
		{
			UIEffects.Instance.StopShimmer(this.gameObject);
			if (UnitCardTemplate.Instance != null)
			{
				UnitCardTemplate.Instance.RefreshUI();
			}
		}
	}

	public string UpgradeName
    {
        get
        {
            return LocaliseUtil.GetTerm(upgradeName, false);
        }
    }

    public string Description
    {
        get
        {
            return LocaliseUtil.GetTerm(description, false);
        }
    }
}
