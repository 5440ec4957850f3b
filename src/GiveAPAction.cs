/*
 * When run, adds a fixed amount to the current AP of an assigned entity; nothing happens if no
 * entity is set.
 */
using UnityEngine;

public class GiveAPAction : GameAction {

    [SerializeField]
    int amount;

    [SerializeField]
    Entity entity;

    protected override void OnAction() {
        if (entity != null)
            entity.AP.Current.Add(amount);
    }
}
