/*
 * Binds one objective row, main or sub, to its Objective and keeps its main text, status text,
 * hint, checkbox and counter arrows in step. Init must be given the owning manager. It subscribes
 * to the manager's onUIUpdate so each relayed change re-runs UpdateHint, and hooks checkbox modes
 * to the objective's reveal, success and fail events. A status text containing "/" is treated as a
 * counter, and a change in its leading number fires onCounterUp or onCounterDown, which drive the
 * arrow widget.
 */
using System.Linq;

using UnityEngine;
using UnityEngine.Events;

using TMPro;

using Solnelix;
using Solnelix.Utils;

public class ObjectiveUI : MonoBehaviour
{
    public Objective connectedObjective;
    [SerializeField]
    TextMeshProUGUI mainTextTMP;
    public TextMeshProUGUI MainText { get { return mainTextTMP; } }
    [SerializeField]
    TextMeshProUGUI statusTextTMP;

    [SerializeField]
    HintUI hintUI;
    public HintUI HintUI { get { return hintUI; } }

    ObjectiveObjectManager manager;
    [SerializeField]
    GameObject emptySpace;
    [SerializeField]
    CheckboxUI checkbox;
    [SerializeField]
    CounterArrowsUI counterUI;

    UIObjectiveSounds sounds;
    public ObjectiveUnityEvent onCounterUp;
    public ObjectiveUnityEvent onCounterDown;

    public void Init(ObjectiveObjectManager _oom, Objective _objective)
    {
        manager = _oom;
        connectedObjective = _objective;
        sounds = GetComponent<UIObjectiveSounds>();

        // Cleared so the first UpdateHint sees a change. ExtractNumber of an empty string returns
        // -1, so no counter event fires on that first fill.
        statusTextTMP.text = string.Empty;
        if (sounds != null)
        {
            sounds.Init();
        }

        manager.onUIUpdate.AddListener(OnUIUpdate);
        SetUpCheckbox(_oom, _objective);
        SetUpArrows();

        // The spacer is shown only when the row has neither a checkbox nor a counter.
        if (!_objective.ShowCheckbox && !connectedObjective.FinalStatusInfoText.Contains("/"))
        {
            emptySpace.SetActive(true);
        }
        UpdateHint();
        OnUIUpdate(connectedObjective);
    }

    void SetUpArrows()
    {
        // Counter mode is decided once, from the status text at Init time.
        if (connectedObjective.FinalStatusInfoText.Contains("/"))
        {
            counterUI.gameObject.SetActive(true);
            onCounterUp.AddListener(x => counterUI.DoUp());
            onCounterDown.AddListener(x => counterUI.DoDown());
        }
    }
    void SetUpCheckbox(ObjectiveObjectManager _oom, Objective _objective)
    {
        if (_objective.ShowCheckbox)
        {
            checkbox.gameObject.SetActive(true);
            _objective.OnObjectiveReveal.AddListener(() =>
            {
                checkbox.SetMode(CheckboxOption.None);
            });
            _objective.OnObjectiveSuccess.AddListener(() =>
            {
                checkbox.SetMode(CheckboxOption.Complete);
            });
            _objective.OnObjectiveFail.AddListener(() =>
            {
                checkbox.SetMode(CheckboxOption.Fail);
            });
        }
    }

    void UpdateHint()
    {
        if (connectedObjective != null)
        {
            if (mainTextTMP != null && mainTextTMP.text != connectedObjective.FinalUIText)
            {
                mainTextTMP.text = connectedObjective.FinalUIText;
            }

            string oldStatusText = statusTextTMP.text;
            string newStatusTxt = connectedObjective.FinalStatusInfoText;
            if (oldStatusText != newStatusTxt)
            {
                if (newStatusTxt != string.Empty)
                {
                    statusTextTMP.gameObject.SetActive(true);
                    statusTextTMP.text = newStatusTxt;
                }
                else
                {
                    statusTextTMP.gameObject.SetActive(false);
                }
                DetectCounterChange(oldStatusText, newStatusTxt);
            }

            string newHintTxt = connectedObjective.FinalHintText;
            // The hint is written only for main objectives whose manager has a spawn animation
            // that is not playing. During the spawn it is left alone and picked up by the
            // onUIUpdate that ObjectiveAnimationEnd raises afterwards.
            if (hintUI.HintText != newHintTxt &&
                !connectedObjective.IsSubObjective &&
                manager && manager.SpawnAnimation &&
                !manager.SpawnAnimation.isPlaying)
            {
                hintUI.HintText = newHintTxt;
                hintUI.gameObject.SetActive(newHintTxt != string.Empty);
            }
        }
    }
    void DetectCounterChange(string _oldText, string _newText)
    {
        int oldNum = ExtractNumber(_oldText);
        int newNum = ExtractNumber(_newText);
        // A negative result on either side, such as -1 from an empty text, fires no event. Going
        // from "2/5" to "3/5" gives 2 < 3, so onCounterUp fires.
        if (oldNum < 0 || newNum < 0) { return; }

        if (oldNum < newNum)
        {
            onCounterUp.Invoke(connectedObjective);
        }
        else if (oldNum > newNum)
        {
            onCounterDown.Invoke(connectedObjective);
        }
    }
    int ExtractNumber(string _text)
    {
        // Empty pieces are dropped before taking the first one, so "3/5" yields "3" and "/5"
        // yields "5".
        string[] texts = _text.Split(new char[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
        if (texts.Length > 0)
        {
            return texts[0].ToInt();
        }
        return -1;
    }
    void OnUIUpdate(Objective _objective)
    {
        UpdateHint();
    }
}
