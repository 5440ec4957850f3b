/*
 * Fills a loading screen's image and texts from a LoadScreen entry picked with Rand. A LoadingText
 * entry, when one is picked, then overrides both texts, which are translated through LocaliseUtil
 * terms. Localise runs once from Start and again each time LocaliseUtil raises its localise event
 * while the component is enabled.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Solnelix;

namespace Game.UI{
    public class LoadScreens : MonoBehaviour {

        public Image mainImage;
        public TextMeshProUGUI screenNameText;
        public TextMeshProUGUI descriptionText;
        public List<LoadScreen> loadScreens = new List<LoadScreen>();
        private string chosenScreenTitle, chosenScreenDescription;
        private LoadScreen screen;
        private LoadingText bottomText;

        /// <summary>
        /// Paired with OnDisable, so the handler is removed whenever the component is disabled.
        /// </summary>
        public void OnEnable(){
            LocaliseUtil.AddOnLocaliseEvent(Localise);
        }
        public void OnDisable(){
            LocaliseUtil.RemoveOnLocaliseEvent(Localise);
        }
        void Start(){
            screen = loadScreens.Rand();
            if(screen != null){
                if(mainImage != null)
                    mainImage.sprite = screen.mainImage.Rand();
                if(screenNameText != null)
                    screenNameText.text = screen.screenNamesText.Rand();
                if(descriptionText != null)
                    descriptionText.text = screen.descriptionText.Rand();

                // When Rand yields a LoadingText, Localise replaces the two texts set just above
                // with its strings.
                bottomText = screen.text.Rand();
                Localise();
            }
        }
        private void Localise(){
            if(bottomText != null){
                screenNameText.text = bottomText.screenName;
                descriptionText.text = bottomText.description;
                // Each text is tried as a term key; a null result keeps the raw string, so a
                // LoadingText may hold either a key or literal text.
                var termOne = LocaliseUtil.GetTerm(screenNameText.text);
                var termTwo = LocaliseUtil.GetTerm(descriptionText.text);
                if(termOne != null)
                    screenNameText.text = termOne;
                if(termTwo != null)
                    descriptionText.text = termTwo;
            }
        }
    }
    [System.Serializable]
    public class LoadScreen{
        public List<Sprite> mainImage;
        public List<LoadingText> text;
        public List<string> screenNamesText;
        public List<string> descriptionText;
    }
    [System.Serializable]
    public class LoadingText{
        public string screenName;
        public string description;
    }
}
