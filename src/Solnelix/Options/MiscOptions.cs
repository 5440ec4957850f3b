/*
 * Declares the "Misc" options category, which has no options of its own.
 */
using UnityEngine;


namespace Solnelix.Options{
	[OptionCategory("Misc")]
	public class MiscOptions : OptionsCategory{}
}
