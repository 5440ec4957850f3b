using UnityEngine;

namespace Solnelix.Saving
{
	/// <summary>
	/// Shared static state that tells scene-loading code whether and what to load; it lasts until
	/// it is overwritten.
	/// </summary>
	public static class LoadLevelManager
	{
		// variables that get set when you're loading - used to track logic
		public static bool loadingFromMenu = false;
		public static bool loadingFromSlot = false;
		public static string sceneToLoad = string.Empty;
		public static string slotToLoad = string.Empty;
	}
}
