/*
 * Localization callback that replaces the {PLAYER_COLOR} placeholder in the current main
 * translation with the translated red colour name, and leaves empty translations alone.
 */
using UnityEngine;

namespace I2.Loc
{
	public class CallbackNotification : MonoBehaviour
	{
		public void OnModifyLocalization ()
		{
			if (string.IsNullOrEmpty(Localize.MainTranslation))
				return;
			
			string colorRed = LocalizationManager.GetTranslation("Color/Red");
			Localize.MainTranslation = Localize.MainTranslation.Replace( "{PLAYER_COLOR}", colorRed);
		}
	}
}
