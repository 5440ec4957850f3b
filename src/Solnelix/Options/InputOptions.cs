/*
 * Declares an Input option category with no options of its own.
 */
using UnityEngine;


namespace Solnelix.Options
{
	[OptionCategory("Input")]
	public class InputOptions : OptionsCategory
	{
	}
}
