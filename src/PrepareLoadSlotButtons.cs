/*
 * Builds the load list. Each time it is enabled it asks SaveManager for slot names and, if that
 * succeeds, replaces every row with one LoadSlotButton per slot, newest file first, and shows
 * noSavesText when there are none. It also holds the selected file name that the slot rows write
 * and LoadButton reads.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Solnelix;
using Solnelix.Saving;

public class PrepareLoadSlotButtons : MonoBehaviour {
    [SerializeField] private LoadSlotButton slotButton = null;
    [SerializeField] private GameObject noSavesText = null;
    private VerticalLayoutGroup vlg = null;
    private List<LoadSlotButton> slotButtons = new List<LoadSlotButton>();
    private static List<string> slotNames = new List<string>();
    private string selectedFile = string.Empty;

    private void Awake(){
        vlg = GetComponent<VerticalLayoutGroup>();
    }
    private void OnEnable(){
        UpdateButtons();
    }
    private void GenerateButtons(){
        if(!vlg)
            vlg = GetComponent<VerticalLayoutGroup>();
        // DestroyImmediate removes the old rows now rather than at frame end, so they are gone
        // before the new rows are added.
        foreach(var b in slotButtons)
            DestroyImmediate(b.gameObject);
        slotButtons = new List<LoadSlotButton>();
        float spaces = 0f;
        // Content height is one button height plus one spacing per slot; for example, 3 slots of
        // height 100 with spacing 10 give 330.
        spaces = vlg.spacing * slotNames.Count;

        noSavesText.SetActive(slotNames.Count == 0);

        var rt = GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, slotButton.GetComponent<RectTransform>().sizeDelta.y * slotNames.Count + spaces);
        slotNames = slotNames.OrderByDescending(x => File.GetLastWriteTime(SaveManager.GetSlotPath(x)).Ticks).ToList();
        foreach(var i in slotNames)
            GenerateButton(i);
    }
    private void GenerateButton(string _filename){
        var newSlot = Instantiate(slotButton);
        newSlot.transform.Reset(transform);
        slotButtons.Add(newSlot);
        newSlot.transform.SetAsLastSibling();
        newSlot.name = _filename;
        newSlot.UpdateSlotInfo(SaveManager.GetSlotInfo(_filename), _filename, this);
    }

    public void UpdateButtons(){
        if(!SaveManager.GetSlotNames(out slotNames))
            return;
        GenerateButtons();
    }
	public string SelectedFileName { 
        get { return selectedFile; } 
        set { selectedFile = value; }
    }
}
