/*
 * Drives a health bar for the entity that the parent UIInfo exposes as User, moving the bar
 * between empty and full anchor positions and showing current and max health as text. Start snaps
 * the bar to the current ratio, then subscribes to both health values and to the game-start event.
 * Each of those triggers stops any running slide and starts a coroutine that moves the bar toward
 * the new ratio.
 */
using System.Collections;
using System.Collections.Generic;
using Solnelix;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class HealthBarObject : MonoBehaviour
{
    public int maxHealth;
    public int currentHealth;
    float healthPercentage;

    public Entity entity;

    [SerializeField]
    public TextMeshProUGUI maxHealthText;

    [SerializeField]
    public TextMeshProUGUI currentHealthText;

    [SerializeField]
    public Transform fullHealthTransform;

    [SerializeField]
    public Transform emptyHealthTransform;

    [SerializeField]
    public RectTransform healthBarTransform;

    float originalHealthBarWidth;

    /// <summary>
    /// The fraction the bar currently shows, where 0 is the empty anchor and 1 is the full anchor;
    /// a new slide starts from here, so it continues from wherever the last one stopped.
    /// </summary>
    float barValue;

    float duration = 0.3f;

    // Start is called before the first frame update
    void Start()
    {
        // A UIInfo must exist on this object or a parent, or this line throws; a null User leaves
        // the bar unset and unsubscribed.
        entity = GetComponentInParent<UIInfo>().User;

        originalHealthBarWidth = healthBarTransform.sizeDelta.x;

        if (entity != null)
        {
            SetTextValues();
            currentHealth = entity.Health.Current.Value;
            maxHealth = entity.Health.Max.Value;
            Lerp((float)currentHealth / (float)maxHealth);

            entity.Health.Current.onValueChanged += OnStatChange;
            entity.Health.Max.onValueChanged += OnStatChange;

            InitialisationManager.Instance.onGameStartEvery += UpdateValues;
        }
    }

    void SetValues()
    {
        SetTextValues();
        currentHealth = entity.Health.Current.Value;
        maxHealth = entity.Health.Max.Value;

        // Values of 900 or more are treated as unlimited, so the bar shows full and SetTextValues
        // shows a dash.
        if(entity.Health.Current.Value >= 900)
        {
            healthPercentage = 1;
        }
        else
        {
            // Example: 30 of 120 gives 0.25.
            healthPercentage = (float)currentHealth / (float)maxHealth;
        }
        // A coroutine cannot start on a disabled or inactive object, so the bar stays where it was
        // until a later update.
        if (enabled && gameObject.activeInHierarchy)
        {
            StartCoroutine(LerpBarWidth(healthPercentage));
        }
    }

    IEnumerator LerpBarWidth(float _percentage)
    {
        // MoveTowards advances at most Time.deltaTime per frame, so crossing the full bar takes
        // about one second; the loop ends once the value reaches the target.
        while (!Mathf.Approximately(_percentage, barValue))
        {
            barValue = Mathf.MoveTowards(barValue, _percentage, Time.deltaTime);
            Lerp(barValue);

            yield return null;
        }
    }

    void SetTextValues()
    {
        maxHealthText.text = entity.Health.Max.Value < 900 ? entity.Health.Max.Value.ToString() : "-";
        currentHealthText.text = entity.Health.Current.Value < 900 ? entity.Health.Current.Value.ToString() : "-";
    }

    void Lerp(float _progress)
    {
        // Moves the bar's position rather than its width, and stores the fraction so the next
        // slide starts from it.
        healthBarTransform.localPosition = Vector3.Lerp(emptyHealthTransform.localPosition, fullHealthTransform.localPosition, _progress); ;
        barValue = _progress;
    }

    /// <summary>
    /// The old and new values are ignored, and all state is read again from the entity.
    /// </summary>
    void OnStatChange(int _old, int _new)
    {
        UpdateValues();
    }

    void UpdateValues()
    {
        // Stops any slide still running so two coroutines do not both write barValue.
        StopAllCoroutines();
        SetValues();
    }
}
