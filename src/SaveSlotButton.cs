/*
 * One row in the save list, matching the load rows. It shows slot details, swaps sprites on hover
 * and selection, and writes its file name into PrepareSaveSlotButtons as the selected file, while
 * the static lastSelectedSlot keeps selection exclusive.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Solnelix;
using Solnelix.Saving;

public class SaveSlotButton : MonoBehaviour, ISelectHandler, IPointerEnterHandler, IPointerExitHandler {
    [SerializeField] private TextMeshProUGUI saveNameText = null;
    [SerializeField] private TextMeshProUGUI gameTimeText = null;
    [SerializeField] private TextMeshProUGUI dateText = null;
    [SerializeField] private Sprite normalSlotSprite = null;
    [SerializeField] private Sprite selectedSlotSprite = null;
    [SerializeField] private Sprite hoverSprite = null;
    [SerializeField] private Image slotImage = null;

    private SlotInfo saveInfo = null;
    /// <summary>
    /// This is static, so it is set by the first UpdateSlotInfo call and then shared by every
    /// SaveSlotButton, including rows built by another list.
    /// </summary>
    private static PrepareSaveSlotButtons prepSaveSlot = null;
    private string playedPrefix = "menus/saving/played";
    private bool isSelected = false;

    private string fileName = string.Empty;
    public static SaveSlotButton lastSelectedSlot = null;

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
    /// <summary>
    /// Disabling any row, including destruction when the list is rebuilt, clears the shared
    /// selection and the selected file name.
    /// </summary>
    private void OnDisable() {
        SetSprite(normalSlotSprite);
        Deselect();
    }

    public void SetSprite(Sprite _sprite){
        slotImage.sprite = _sprite;
    }
    private void Select(){
        isSelected = true;
        prepSaveSlot.SelectedFileName = fileName;
        SetSprite(selectedSlotSprite);
        lastSelectedSlot = this;
    }
    public void Deselect(){
        if(lastSelectedSlot)
            lastSelectedSlot.SetSprite(normalSlotSprite);
        if(prepSaveSlot)
            prepSaveSlot.SelectedFileName = string.Empty;
        lastSelectedSlot = null;
        isSelected = false;
    }

    public void UpdateSlotInfo(SlotInfo _info, string _fileName, PrepareSaveSlotButtons _prepSaveSlots){
        saveInfo = _info;
        fileName = _fileName;
        if(prepSaveSlot == null)
            prepSaveSlot = _prepSaveSlots;
        // Only existing slots fill the texts; any other slot keeps the prefab's text. The time
        // text reads [term gameTime], with the term looked up under menus/saving/played.
        if(SaveInfo.exists){
            saveNameText.text = SaveInfo.saveName;
            gameTimeText.text = "[" + Played + " " + SaveInfo.gameTime + "]";
            dateText.text = SaveInfo.saveDate;
        }
    }
    private string Played {
        get { return LocaliseUtil.GetTerm(playedPrefix); }
    }
}
