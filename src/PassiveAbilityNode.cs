/*
 * One icon in the passive ability grid. DisplayNode binds an ability, sets its icon and tooltip
 * markup and resets hover state; HideNode unbinds it and deactivates the node. Hovering fades in a
 * turns-remaining overlay after a delay and previews the ability's tile range, and leaving fades
 * the overlay out and clears the preview. Each handler stops all coroutines before starting its
 * own, so only one fade touches the overlay alpha at a time.
 */
using System.Collections;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using System.Text;
using Game.Abilities;

public class PassiveAbilityNode : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
  public Ability Ability{ get{return ability;}}

  [SerializeField] Image abilityImage;
  [SerializeField] Tooltip tooltip;
  [SerializeField] CanvasGroup overlayObject;

  [SerializeField] float displayWait = 0.5f;
  [SerializeField] float fadeSpeed = 4.0f;
  [SerializeField] TextMeshProUGUI cooldownText;

  Sprite defaultSprite;
  Ability ability;
  float displayTime;

  void Awake()
  {
    // The prefab's sprite is kept as the fallback for abilities without a passive icon.
    defaultSprite = abilityImage.sprite;
    overlayObject.gameObject.SetActive(false);
    overlayObject.alpha = 0.0f;
  }

  public void HideNode()
  {
    tooltip.tooltip = string.Empty;
    ability = null;
    gameObject.SetActive(false);
  }

  public void DisplayNode(Ability _ab)
  {
    ability = _ab;
    abilityImage.sprite = ability.PassiveIcon ? Ability.PassiveIcon : defaultSprite;
    tooltip.tooltip = Tooltip;
    gameObject.SetActive(true);
    // Calling the exit handler with no event starts the overlay fading out and clears any range
    // preview left by a previous ability.
    OnPointerExit(null);
  }

  public void OnPointerEnter(PointerEventData _data)
  {
    // Abilities with no turns remaining never show the overlay.
    if(Ability.HighestTurnsRemaining > 0)
    {
      StopAllCoroutines();
      StartCoroutine(DisplayCooldown());
    }

        // Display ability area tiles.
        if (ability.AbilityType == AbilityType.Activated)
        {
            ability.DisplayAbilityRange(ability.ActivatedConfig.PickConfig.AreaTiles(ability.User, ability.User.transform));
        }
        // Display passive ability area tiles
        else
        {
            // Clears any activated-range highlight before the passive area preview.
            TileHighlightPlayer.Instance.SetRangeArea(null);
            if (ability.AOERangeEffect != null)
                ability.AOERangeEffect.OnPreview();
        }
    }

  public void OnPointerExit(PointerEventData _data)
  {
    StopAllCoroutines();
    StartCoroutine(HideCooldown());

        TileHighlightPlayer.Instance.SetRangeArea(null);
        if (ability.AOERangeEffect != null)
            ability.AOERangeEffect.OnEndPreview();
  }

  string Tooltip
  {
    get
    {
      StringBuilder sb = new StringBuilder();
      // Builds tag markup for the tooltip: name, passive description and flavour, each in its own
      // tooltip tag inside the passiveability template.
      sb.Append("<template=passiveability>");
      sb.Append("<tooltip=name>" + ability.DisplayName + "</tooltip>");
      sb.Append("<tooltip=mechanics>" + ability.PassiveDescription + "</tooltip>");
      sb.Append("<tooltip=flavour>" + ability.Flavour + "</tooltip>");
      sb.Append("</template>");
      return sb.ToString();
    }
  }

  IEnumerator DisplayCooldown()
  {
    overlayObject.gameObject.SetActive(true);
    // The count is read once when the hover starts and is not refreshed while shown.
    cooldownText.text = Ability.HighestTurnsRemaining.ToString();
    displayTime = 0.0f;
    // Waits displayWait seconds, 0.5 by default, before fading in.
    while(displayTime < displayWait)
    {
      displayTime += Time.deltaTime;
      yield return null;
    }
    while(overlayObject.alpha < 1)
    {
      // With the default fadeSpeed of 4, a full fade from 0 to 1 takes about a quarter second.
      overlayObject.alpha += Time.deltaTime * fadeSpeed;
      yield return null;
    }
  }

  IEnumerator HideCooldown()
  {
    while(overlayObject.alpha > 0)
    {
      overlayObject.alpha -= Time.deltaTime * fadeSpeed;
      yield return null;
    }
    // Deactivated only once fully transparent; if a new hover stops this coroutine first, the
    // overlay object stays active.
    overlayObject.gameObject.SetActive(false);
  }
}
