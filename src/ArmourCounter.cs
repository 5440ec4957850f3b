/*
 * Shows the parent Entity's current armour as an icon and a number. It refreshes when current or
 * max armour changes and on each game-start event. Start subscribes and OnDestroy removes the same
 * handlers, so the two must stay paired.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ArmourCounter : MonoBehaviour
{
    public Image armourUIImage;
    public TextMeshProUGUI armourText;

    Entity entity;
    InitialisationManager initialisationManager;

    int oldArmour; int currentArmour; 

    bool fadeIn = false;

   

    float duration = 0.3f;

    Color alphaColor = new Color(1, 1, 1, 0.6f);
   

    private void Start()
    {
        // Without a parent Entity nothing is subscribed, SetValues never runs, and the UI keeps
        // its translucent starting colour.
        entity = GetComponentInParent<Entity>();

        armourUIImage.color = alphaColor;
        armourText.color = alphaColor;

        if (entity != null)
        {
            entity.Armour.Current.onValueChanged += OnStatChange;
            entity.Armour.Max.onValueChanged += OnStatChange;

            initialisationManager = InitialisationManager.Instance;
            initialisationManager.onGameStartEvery += SetValues;

            SetValues();
        }
    }

    private void OnDestroy()
    {
        if (initialisationManager != null)
            initialisationManager.onGameStartEvery -= SetValues;

        if (entity != null)
        {
            entity.Armour.Current.onValueChanged -= OnStatChange;
            entity.Armour.Max.onValueChanged -= OnStatChange;
        }
    }

    void SetValues()
    {
        // Values of 900 or more show as a dash: 950 shows "-", while 12 shows "12".
        armourText.text = entity.Armour.Current.Value < 900 ? entity.Armour.Current.Value.ToString() : "-";
        currentArmour = entity.Armour.Current.Value;

        // The frame stays visible at zero armour if the entity started with armour, so losing all
        // of it shows 0 instead of hiding.
        bool shown = entity.Armour.Current.Value > 0 || entity.OriginalArmour > 0;
        armourUIImage.enabled = shown;
        armourText.enabled = shown;
    }

    /// <summary>
    /// Lerps both elements from start to end colour over duration seconds. An end alpha of exactly
    /// 1 counts as faded in; any other alpha also hides both elements.
    /// </summary>
    IEnumerator FadeArmourFrame(Color _startColor, Color _endColor)
    {
        float progress = 0;

        while (progress < duration)
        {
            Color tempColor = Color.Lerp(_startColor, _endColor, progress / duration);
            armourUIImage.color = tempColor;
            armourText.color = tempColor;
            progress += Time.deltaTime;
            yield return null;
        }

        // Faded in
        if (_endColor.a == 1)
        {
            fadeIn = true;
        }
        // Faded out
        else
        {
            fadeIn = false;
            armourUIImage.enabled = false;
            armourText.enabled = false;
        }

        // The loop ends with progress just short of duration, so the end colour is set here
        // exactly.
        armourUIImage.color = _endColor;
        armourText.color = _endColor;
    }

    /// <summary>
    /// Handles changes to both current and max. The old and new values are ignored and everything
    /// is read again.
    /// </summary>
    void OnStatChange(int _old, int _new)
    {
        SetValues();
    }
}
