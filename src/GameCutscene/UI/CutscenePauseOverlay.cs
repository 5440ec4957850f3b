/*
 * Shows localised resume instructions on the cutscene pause overlay and exposes the configured
 * pause key. The first instance becomes Instance, fills its text and then hides itself, waiting to
 * be shown.
 */
using I2.Loc;
using UnityEngine;

namespace GameCutscene.UI
{
	public class CutscenePauseOverlay : MonoBehaviour
	{
		/// <summary>
		/// The TMP object that displays text in the pause menu.
		/// </summary>
		[SerializeField] TMPro.TextMeshProUGUI resumeText;

		private static CutscenePauseOverlay cpo;
		[SerializeField] private KeyCode pauseKey = KeyCode.Escape;

		private void Awake()
		{
			if (!cpo)
			{
				cpo = this;
				UpdateOverlayText();
				gameObject.SetActive(false);
			}
		}

		private void OnEnable()
		{
			UpdateOverlayText();
			// The handler is added on enable and removed in OnDisable, so the text follows
			// language changes only while the overlay is visible.
			LocaliseUtil.AddOnLocaliseEvent(UpdateOverlayText);
		}

		private void OnDisable()
		{
			LocaliseUtil.RemoveOnLocaliseEvent(UpdateOverlayText);
		}

		/// <summary>
		/// Updates the text displayed on-screen.
		/// </summary>
		private void UpdateOverlayText()
		{
			string value = LocaliseUtil.GetTerm("ui/cutscene/pause_blurb", false);
			// The blurb term is used as a format string, and the resume key term fills its
			// placeholder.
			value = string.Format(value, LocaliseUtil.GetTerm("ui/cutscene/resume_key", true));
			resumeText.text = value;
		}

		public KeyCode PauseKey
		{
			get { return pauseKey; }
		}

		public static CutscenePauseOverlay Instance
		{
			get { return cpo; }
		}
	}
}
