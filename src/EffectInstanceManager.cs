/*
 * Holds the saved list of EffectInstances behind a first-come singleton and passes each turn start
 * on to every instance in it.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Abilities;

public class EffectInstanceManager : MonoBehaviour
{
    [GameSave]
    public List<EffectInstance> effectInstances = new List<EffectInstance>();

    static EffectInstanceManager eim;
    public static EffectInstanceManager Instance { get { return eim; } }
    // Use this for initialization
    void Awake()
    {
        //if an instanceManager already exists don't create
        if (eim == null)
            eim = this;
        else
            Destroy(gameObject);
    }

    public void OnTurnStart(TurnManager.TurnType _turn)
    {
        // Iterating a copy lets an effect's OnTurnStart add to or remove from effectInstances
        // without breaking the loop; instances added during the pass wait until the next turn.
        List<EffectInstance> tmpEffectInstances = new List<EffectInstance>();
        foreach (var effectInstance in effectInstances)
        {
            tmpEffectInstances.Add(effectInstance);
        }

        for (int i = 0; i < tmpEffectInstances.Count; i++)
        {
            if (tmpEffectInstances[i] != null)
                tmpEffectInstances[i].OnTurnStart(_turn);
        }
    }
}
