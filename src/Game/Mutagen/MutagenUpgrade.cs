/*
 * A saveable upgrade definition: icon, name, granted effects and two tooltip texts. The name and
 * tooltips are treated as localisation terms when translated.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix.Saving;

namespace Game.Mutagen
{
	[GameSavePrefab]
	public class MutagenUpgrade : MonoBehaviour
	{
		#region Variables

		public Sprite icon;
		public string upgradeName = string.Empty;
		public List<MutagenEffect> effects = new List<MutagenEffect>();
		[Multiline] public string tooltip = string.Empty;
		[Multiline] public string tooltip2 = string.Empty;

		#endregion

		#region Properties

		[GameSave]
		public string Hash
		{
			get
			{
				// The save value is always derived from the object itself, and the empty setter
				// discards whatever is loaded.
				return HashConversion.Object2Hash(this);
			}
			set
			{
			}
		}

		public string OnDescribe()
		{
			return tooltip;
		}

		public string TranslatedName => LocaliseUtil.GetTerm(upgradeName, false);

		public string TranslatedTip => LocaliseUtil.GetTerm(tooltip, false);

		public string TranslatedFlavour => LocaliseUtil.GetTerm(tooltip2, false);

		#endregion
	}
}
