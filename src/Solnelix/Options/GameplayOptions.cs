/*
 * Declares the Gameplay option category, whose language dropdown stores locale codes and shows
 * localised language names as labels.
 */
using UnityEngine;

using System.Collections.Generic;

namespace Solnelix.Options
{
	[OptionCategory("Gameplay")]
	public class GameplayOptions : OptionsCategory
	{
		[Option("Language", displayName="menus/options/language/title")]
		[OptionDropdown("GetLanguages", "Int2Language")]
		public string selectedLanguage = "en";

		/// <summary>
		/// Offers every code in LocaliseUtil.SupportedLanguageCodes, copied into a new list.
		/// </summary>
		public List<string> GetLanguages()
		{
			return new List<string>(LocaliseUtil.SupportedLanguageCodes);
		}

		/// <summary>
		/// Maps a locale code to the localised name of that language, for example "de" gives the
		/// german term; null, empty or unlisted codes yield an empty label.
		/// </summary>
		public string Int2Language(string _code)
		{
			if(string.IsNullOrEmpty(_code))
				return string.Empty;
			
			switch (_code)
			{
				case "en-GB":
					return LocaliseUtil.GetTerm("menus/options/language/english");
				case "zh-TW":
					return LocaliseUtil.GetTerm("menus/options/language/chinese");
				case "de":
					return LocaliseUtil.GetTerm("menus/options/language/german");
				case "ru":
					return LocaliseUtil.GetTerm("menus/options/language/russian");
				case "zh-CN":
					return LocaliseUtil.GetTerm ("menus/options/language/chinese_simp");
				case "fr":
					return LocaliseUtil.GetTerm("menus/options/language/french");
				case "ja":
					return LocaliseUtil.GetTerm("menus/options/language/japanese");
				case "ko":
					return LocaliseUtil.GetTerm("menus/options/language/korean");
				case "it":
					return LocaliseUtil.GetTerm ("menus/options/language/italian");
				case "es":
					return LocaliseUtil.GetTerm ("menus/options/language/spanish");
			}
			return string.Empty;
		}
	}
}
