/*
 * Keeps the current biomass in a save-tracked IntWrapper and a lifetime total in a static field,
 * with one instance reachable through Instance. Awake sets up the singleton, finds the HUD text
 * and wires the change handlers. When a save slot is being loaded, Awake then restores both
 * numbers from that slot's JSON. After that, every change to the wrapper runs OnBiomassChange,
 * which raises onBiomassChange, refreshes the selected entity's ability bar and rewrites the HUD
 * text.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Solnelix;
using Solnelix.Saving;
using Solnelix.Utils;

public class BiomassManager : MonoBehaviour
{
    [UnityEngine.SerializeField]
    GameObject globalBiomassHUD;
    TextMeshProUGUI globalBiomassText;

    [HideInInspector]
    [GameSave]
    [UnityEngine.SerializeField]
    private Solnelix.IntWrapper globalBiomass = new Solnelix.IntWrapper(0);

    public Solnelix.IntWrapper Biomass { get { return globalBiomass; } }
    public class BiomassChangeEvent : UnityEvent<int, int> { }
    public BiomassChangeEvent onBiomassChange = new BiomassChangeEvent();

    [GameSave]
    static int totalAccumulatedBiomass = 0;
    public static int TotalAccumulatedBiomass { get { return totalAccumulatedBiomass; } }

    static BiomassManager bm;
    public static BiomassManager Instance { get { return bm; } }

    void Awake()
    {
        if (bm == null)
            bm = this;  //If bm hasn't been set yet, set it to this
        else
        {   //Otherwise, destroy the excess bm
            // A duplicate is disabled and destroyed and returns before subscribing or loading, so
            // only the first instance touches the save data and the HUD.
            enabled = false;
            Destroy(gameObject);
            gameObject.SetActive(false);
            return;
        }

        if (globalBiomassHUD != null)
        {
            globalBiomassText = globalBiomassHUD.GetComponentInChildren<TextMeshProUGUI>();
        }

        if (globalBiomassText != null)
            globalBiomassText.text = globalBiomass.Value.ToString();

        BiomassAccumulator ba = Singleton.GetSingletonOfType<BiomassAccumulator>();
        if(ba)
        {
            // Subscriptions come before the save load so the restored value also reaches the
            // event and the HUD text.
            globalBiomass.onValueChanged += ba.UpdateTotalBiomass;
        }
        globalBiomass.onValueChanged += OnBiomassChange;

        if (LoadLevelManager.loadingFromSlot)
        {
            JSONObject slotData = SaveManager.GetRawSlotData(LoadLevelManager.slotToLoad);
            JSONObject biomassManager = slotData.GetStaticComponent("BiomassManager");
            
            JSONObject biomass = biomassManager.GetField("globalBiomass");
            // The loaded value is set with ba's handler detached, so it reaches OnBiomassChange
            // and the HUD but not UpdateTotalBiomass; the handler is reattached straight after.
            if (ba)
                globalBiomass.onValueChanged -= ba.UpdateTotalBiomass;
            globalBiomass.Value = StringParse.ToInt(biomass.GetFieldAsString("SaveValue"));
            if (ba)
                globalBiomass.onValueChanged += ba.UpdateTotalBiomass;

            JSONObject accumulatedBiomass = biomassManager.GetField("totalAccumulatedBiomass");
            // The total is read from the field's raw string, whereas globalBiomass is read from
            // its SaveValue field.
            totalAccumulatedBiomass = StringParse.ToInt(accumulatedBiomass.str);
        }
    }
    void Update()
    {
        if (SROptions.Current.InfiniteBiomass)
        {
            // Adds one per frame while the cheat option is on, so at 60 frames per second biomass
            // rises by 60 a second, each step firing the change handlers.
            Instance.Biomass.Add(1);
        }
    }

    void OnBiomassChange(int old, int _new)
    {
        onBiomassChange.Invoke(old, _new);

        if (FindInteractableObjects.Instance)
        {
            if (FindInteractableObjects.Instance.Selectable != null)
            {
                // Only a selected object carrying an Entity gets its ability bar refreshed; with
                // no selection this step is skipped.
                Entity entity = FindInteractableObjects.Instance.Selectable.GetComponent<Entity>();
                if (entity)
                {
                    HUD.Instance.abilityBar.UpdateEntityBar(entity);
                }
            }
        }

        if (globalBiomassText != null)
            globalBiomassText.text = globalBiomass.Value.ToString();
    }


}
