/*
 * Builds the save list in the same way as the load list, but refreshes on both Start and OnEnable,
 * does nothing when no row prefab is assigned, and sizes the content for one more row than there
 * are slots. SaveButton and the slot rows share the selected file name it holds.
 */
using Solnelix;
using Solnelix.Saving;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class PrepareSaveSlotButtons : MonoBehaviour {
    [SerializeField] private SaveSlotButton saveSlotButton = null;
    private VerticalLayoutGroup vlg = null;
    private List<SaveSlotButton> slotButtons = new List<SaveSlotButton>();
    private static List<string> slotNames = new List<string>();
    private string selectedFile = string.Empty;

    private void Awake(){
        vlg = GetComponent<VerticalLayoutGroup>();
    }
    private void Start(){
        if(!saveSlotButton)
            return;
        UpdateButtons();
    }
    private void OnEnable(){
        if(!saveSlotButton)
            return;
        UpdateButtons();
    }
    private void GenerateButtons(){
        if(!vlg)
            vlg = GetComponent<VerticalLayoutGroup>();
        foreach(var b in slotButtons)
            DestroyImmediate(b.gameObject);
        slotButtons = new List<SaveSlotButton>();
        float spaces = 0f;
        // The extra row: 3 slots of height 100 with spacing 10 give 4 × 100 + 4 × 10 = 440.
        spaces = vlg.spacing * (slotNames.Count + 1);
        var rt = GetComponent<RectTransform>();
        rt.sizeDelta = new Vector2(rt.sizeDelta.x, saveSlotButton.GetComponent<RectTransform>().sizeDelta.y * (slotNames.Count+1) + spaces);
        // Rows are created after sorting, newest last write time first, and each new row goes to
        // the bottom.
        slotNames = slotNames.OrderByDescending(x => File.GetLastWriteTime(SaveManager.GetSlotPath(x)).Ticks).ToList();
        foreach(var i in slotNames)
            GenerateButton(i);
    }
    /// <summary>
    /// Parent, rotation, position and scale are set by hand so the copy sits in the layout at unit
    /// scale.
    /// </summary>
    private void GenerateButton(string _filename){
        var newSlot = Instantiate(saveSlotButton);
        newSlot.transform.SetParent(transform);
        newSlot.transform.localRotation = Quaternion.identity;
        newSlot.transform.localPosition = Vector3.zero;
        newSlot.gameObject.GetComponent<RectTransform>().localScale = Vector3.one;
        newSlot.UpdateSlotInfo(SaveManager.GetSlotInfo(_filename), _filename, this);
        slotButtons.Add(newSlot);
        newSlot.name = _filename;
        newSlot.transform.SetAsLastSibling();
    }
    public void UpdateButtons(){
        // A false result leaves the existing rows in place.
        if(!SaveManager.GetSlotNames(out slotNames))
            return;
        GenerateButtons();
    }
	public string SelectedFileName { 
        get { return selectedFile; } 
        set { selectedFile = value; }
    }
}
