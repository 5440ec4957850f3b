/*
 * Shows buff and debuff arrows on the parent Entity when any of its ability instances is a buff or
 * debuff marked for display in passives. The check runs again on select, deselect, each ability
 * lifecycle event, each game start, and on enable.
 */
using Game.Abilities;
using UnityEngine;
using UnityEngine.UI;

public class BuffArrows : MonoBehaviour {
    [SerializeField] private Image buffArrow = null;
    [SerializeField] private Image debuffArrow = null;

    private Entity user = null;

    private void Start()
    {
        user = GetComponentInParent<Entity>();

        if (user)
        {
            user.Events.onSelected.AddListener(UpdateArrows);
            user.Events.onDeselected.AddListener(UpdateArrows);
            user.Events.onAbilityActivate.AddListener((x, y, z) => { UpdateArrows(); });
            user.Events.onAbilityBegin.AddListener((x, y, z) => { UpdateArrows(); });
            user.Events.onAbilityEffectEnd.AddListener((x, y, z) => { UpdateArrows(); });
            user.Events.onAbilityFinish.AddListener((x, y, z) => { UpdateArrows(); });
            InitialisationManager.Instance.onGameStartEvery += UpdateArrows;
        }
    }

    /// <summary>
    /// OnEnable can run before Start has set user, so it checks user first.
    /// </summary>
    private void OnEnable()
    {
        if (user)
        {
            UpdateArrows();
        }
    }

    private void UpdateArrows()
    {
        // Find returns the first match or null, and the assignment to bool is true only when a
        // match exists.
        buffArrow.enabled = user.Abilities.Instances.Find(x => x.IsBuff && x.ShouldDisplayInPassives);
        debuffArrow.enabled = user.Abilities.Instances.Find(x => x.IsDebuff && x.ShouldDisplayInPassives);
    }
}
