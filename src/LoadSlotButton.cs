/*
 * One row in the load list. It shows a save slot's name, played time and date, swaps sprites on
 * hover and selection, and writes its file name into the owning PrepareLoadSlotButtons as the
 * selected file. The static lastSelectedSlot makes selection exclusive across load rows: selecting
 * one deselects the previous one, and disabling any row clears the shared selection.
 */
using Solnelix;
using Solnelix.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoadSlotButton : MonoBehaviour, ISelectHandler, IPointerEnterHandler, IPointerExitHandler {

    [SerializeField] private TextMeshProUGUI saveNameText;
    [SerializeField] private TextMeshProUGUI gameTimeText;
    [SerializeField] private TextMeshProUGUI dateText;

    [SerializeField] private Sprite normalSlotSprite;
    [SerializeField] private Sprite selectedSlotSprite;
    [SerializeField] private Sprite hoverSprite;
    [SerializeField] private Image slotImage;

    private SlotInfo saveInfo = null;
    private PrepareLoadSlotButtons prepLoadSlot = null;
    private string playedPrefix = "menus/saving/played";
    private bool isSelected = false;

    private string fileName = string.Empty;
    /// <summary>
    /// Shared by every LoadSlotButton; null means no load slot is selected.
    /// </summary>
    public static LoadSlotButton lastSelectedSlot = null;

    public SlotInfo SaveInfo { get { return saveInfo; } }

    public void OnSelect(BaseEventData _data) {
        if(lastSelectedSlot && lastSelectedSlot != this)
            lastSelectedSlot.Deselect();
        Select();
    }
    public void OnPointerEnter(PointerEventData _data){
        if(!isSelected)
            SetSprite(hoverSprite);
    }
    public void OnPointerExit(PointerEventData _data){
        if(!isSelected)
            SetSprite(normalSlotSprite);
    }
    private void OnDisable() {
        SetSprite(normalSlotSprite);
        Deselect();
    }

    public void SetSprite(Sprite _sprite){
        slotImage.sprite = _sprite;
    }
    private void Select(){
        isSelected = true;
        prepLoadSlot.SelectedFileName = fileName;
        SetSprite(selectedSlotSprite);
        lastSelectedSlot = this;
    }
    /// <summary>
    /// Resets the sprite of whichever slot is stored as last selected, which need not be this one,
    /// and empties the selected file name.
    /// </summary>
    public void Deselect(){
        if(lastSelectedSlot)
            lastSelectedSlot.SetSprite(normalSlotSprite);
        if(prepLoadSlot)
            prepLoadSlot.SelectedFileName = string.Empty;
        lastSelectedSlot = null;
        isSelected = false;
    }

    /// <summary>
    /// The first PrepareLoadSlotButtons passed in is kept, and later calls change only the info and
    /// the file name. Texts are filled only for existing slots, so any other slot keeps the
    /// prefab's text.
    /// </summary>
    public void UpdateSlotInfo(SlotInfo _info, string _fileName, PrepareLoadSlotButtons _plsb){
        saveInfo = _info;
        fileName = _fileName;
        if(prepLoadSlot == null)
            prepLoadSlot = _plsb;
        if(SaveInfo.exists){
            saveNameText.text = SaveInfo.saveName;
            gameTimeText.text = "[" + PlayedPrefix + " " + SaveInfo.gameTime + "]";
            dateText.text = SaveInfo.saveDate;
        }
    }
    private string PlayedPrefix {
        get { return LocaliseUtil.GetTerm(playedPrefix); }
    }
}
