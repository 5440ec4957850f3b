// Stand-in for I2 Localization's Localize component: shows its term's translation in the Text or
// TextMeshPro text on its object, again whenever the language changes.
using UnityEngine;
using UnityEngine.Events;

namespace I2.Loc
{
    public class Localize : MonoBehaviour
    {
        /// <summary>The translation being applied; LocalizeEvent's listeners may change it before it is shown.</summary>
        public static string MainTranslation;

        public string Term;

        /// <summary>Raised after MainTranslation is looked up and before it is shown.</summary>
        public UnityEvent LocalizeEvent = new UnityEvent();

        void OnEnable()
        {
            LocalizationManager.OnLocalizeEvent += OnLocalize;
            OnLocalize();
        }

        void OnDisable()
        {
            LocalizationManager.OnLocalizeEvent -= OnLocalize;
        }

        /// <summary>Looks the term up and shows it; a term the terms file lacks leaves the text as it is.</summary>
        public void OnLocalize()
        {
            if (string.IsNullOrEmpty(Term)) return;
            MainTranslation = LocalizationManager.GetTranslation(Term);
            if (MainTranslation == null) return;
            LocalizeEvent.Invoke();

            TMPro.TMP_Text tmp = GetComponent<TMPro.TMP_Text>();
            if (tmp != null)
            {
                tmp.text = MainTranslation;
                return;
            }
            UnityEngine.UI.Text text = GetComponent<UnityEngine.UI.Text>();
            if (text != null) text.text = MainTranslation;
        }
    }
}
