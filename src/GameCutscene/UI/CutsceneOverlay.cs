/*
 * Holds a static reference to the first CutsceneOverlay that wakes, and shows or hides its child
 * skip prompt and pause overlay when asked. Both children are found with includeInactive set, so
 * they are located even while hidden.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace GameCutscene.UI
{
	/// <summary>
	/// Used to enable and disable the text that shows during cutscenes.
	/// </summary>
	public class CutsceneOverlay : MonoBehaviour
    {
        private SkipCutsceneText sc;
		private CutscenePauseOverlay cpo;
		private static CutsceneOverlay co;

        private void Awake()
        {
            // Only the first instance registers and caches its children; any later instance keeps
            // null references.
            if(co == null)
			{
				co = this;
                sc = this.GetComponentInChildren<SkipCutsceneText>(true);
				cpo = this.GetComponentInChildren<CutscenePauseOverlay>(true);
			}
        }

        public void UpdateSkipText(bool _shouldShow)
        {
            sc.gameObject.SetActive(_shouldShow);
        }

		public void UpdatePauseOverlay(bool _shouldShow)
		{
			cpo.gameObject.SetActive(_shouldShow);
		}
        
        public static CutsceneOverlay Instance
        {
            get { return co; }
        }
	}
}
