/*
 * Shows the portrait and current AP of the entity in a hiding spot. InitUI stores the spot and
 * hides the canvas if the spot is empty. It then subscribes to the global AP-changed event, so
 * each change re-runs UpdateUI with the event's third argument as the entity.
 */
using Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HidingSpotUI : MonoBehaviour
{
    [SerializeField] private Canvas uiCanvas;
    [SerializeField] private Image entityPortraitImage;
    [SerializeField] private TextMeshProUGUI apText;

    private HidingSpot hidingSpot;

    public void InitUI(HidingSpot _hs)
    {
        hidingSpot = _hs;

        UpdateUI(null);
        
        GlobalEventsManager.Instance.onAPChanged.AddListener((x, y, z) => UpdateUI(z));
    }

    /// <summary>
    /// InitUI must run first, because this method reads the stored spot's occupier. Entities other
    /// than the occupier are ignored.
    /// </summary>
    public void UpdateUI(Entity _occupyingEnt)
    {
        if (!uiCanvas || !entityPortraitImage || !apText) return;

        if (!_occupyingEnt)
        {
            if(!hidingSpot.Occupier)
                uiCanvas.gameObject.SetActive(false);

            return;
        }

        if (!_occupyingEnt.UI) return;
        
        if (_occupyingEnt == hidingSpot.Occupier) 
        {
            uiCanvas.gameObject.SetActive(true);
            entityPortraitImage.sprite = _occupyingEnt.UI.ProfilePicture;
            
            apText.text = $"{_occupyingEnt.AP.Current.Value} {LocaliseUtil.GetTerm("ui/general/ap", true)}";
        }
    }
}
