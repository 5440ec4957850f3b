/*
 * Shows a localised skip prompt during cutscenes. While active, it starts skipping the
 * CutsceneManager's current cutscene when the skip key is pressed, or when Escape is pressed and
 * that cutscene allows it. Awake assigns Instance unconditionally, so the last instance to wake
 * wins, and then hides the prompt.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;

namespace GameCutscene.UI
{
	public class SkipCutsceneText : MonoBehaviour
    {
		[SerializeField] string skipTextLocTerm = "ui/cutscene/skip_text";

		[SerializeField] private KeyCode skipButton = KeyCode.Space;

		private TMPro.TextMeshProUGUI text;

		private static SkipCutsceneText sct;

		private void Awake()
        {
            sct = this;
            text = GetComponent<TMPro.TextMeshProUGUI>();
            UpdateSkipText();
            this.gameObject.SetActive(false);
        }

		private void OnEnable()
		{
			UpdateSkipText();
			LocaliseUtil.AddOnLocaliseEvent(UpdateSkipText);
		}

		private void OnDisable()
		{
			LocaliseUtil.RemoveOnLocaliseEvent(UpdateSkipText);
		}

		private void UpdateSkipText()
		{
			string value = LocaliseUtil.GetTerm(skipTextLocTerm, false);
			// The configurable term is used as a format string, filled with the skip key term.
			value = string.Format(value, LocaliseUtil.GetTerm("ui/cutscene/credits_skip_key", true));
			if (text != null)
			{
				text.text = value;
			}
		}

		void Update()
        {
            // Update only runs while this object is active, so key presses count only while the
            // prompt is shown.
            if (Input.GetKeyDown(skipButton) || 
				(CutsceneManager.Instance.Current.escapeSkipsCutscene && Input.GetKeyDown(KeyCode.Escape)))
            {
				CutsceneManager.Instance.Current.SkipStart();
            }
        }

		public KeyCode SkipButton
		{
			get {return skipButton;}
		}

        public static SkipCutsceneText Instance
        {
            get { return sct; }
        }
    }
}
