/*
 * Shows the passive abilities of the selected entity in a fixed pool of UI nodes. Awake builds the
 * pool once and subscribes to selection, deselection and ability activation events. Each update
 * hides every node, hands pooled nodes out in ability order up to the limit, then sorts the shown
 * nodes and reorders them in the hierarchy.
 */
using System.Collections.Generic;
using System.Linq;
using Solnelix;
using UnityEngine;

public class PassiveAbilityGrid : MonoBehaviour
{
  [SerializeField] int nodeLimit = 18;
  [SerializeField] PassiveAbilityNode passiveNodePrefab;
  [SerializeField] GameObject nodeParent;

  List<PassiveAbilityNode> pooledNodes = new List<PassiveAbilityNode>();
  List<PassiveAbilityNode> activeNodes = new List<PassiveAbilityNode>();

  void Awake()
  {
    GenerateDefaultNodes();
    GlobalEventsManager.Instance.onEntitySelected.AddListener(UpdatePassives);
    GlobalEventsManager.Instance.onEntityDeselected.AddListener(ClearPassives);
    // The two ability arguments are ignored; any activation refreshes the grid for the acting
    // entity, which UpdatePassives filters to the selected one.
    GlobalEventsManager.Instance.onAbilityActivate.AddListener
    (
      (Game.Abilities.Ability x, Game.Abilities.Ability y, Entity z) =>
      {
        UpdatePassives(z);
      }
    );
  }

  public void UpdatePassives(Entity _ent)
  {
    // Skips entities without UI or not currently selected, so activations by other units leave the
    // grid alone.
    if(!_ent || !_ent.UI || !_ent.UI.IsCurrentlySelected)
    {
      return;
    }

    ClearPassives(_ent);
    int count = 0;
    foreach(Game.Abilities.Ability ability in _ent.Abilities.Instances)
    {
      // Example: with the default limit of 18 and 20 displayable abilities, the first 18 in
      // instance order are shown and the rest are dropped.
      if(ability.ShouldDisplayInPassives && (count < nodeLimit))
      {
        activeNodes.Add(pooledNodes[count]);
        activeNodes[count].DisplayNode(ability);
        count ++;
      }
    }
    SortNodes();
  }

  public void ClearPassives(Entity _ent)
  {
     // Hides the whole pool, not only the active nodes, so no stale node survives; the pool itself
     // is kept for reuse.
     foreach(PassiveAbilityNode node in pooledNodes)
     {
     	node.HideNode();
     }
     activeNodes.Clear();
  }

  void GenerateDefaultNodes()
  {
    if(!passiveNodePrefab)
    {
      return;
    }

    if(!nodeParent)
    {
      return;
    }

    for(int i = 0; i < nodeLimit; i ++)
    {
      PassiveAbilityNode node = GameObject.Instantiate(passiveNodePrefab);
      node.transform.Reset(nodeParent.transform);
      node.HideNode();
      pooledNodes.Add(node);
    }
  }

  void SortNodes()
  {
    // Descending on booleans puts true first: plain passives, then buffs, then debuffs, each by
    // most turns remaining, then by name from Z to A.
    activeNodes = activeNodes.OrderByDescending((PassiveAbilityNode x) => !(x.Ability.IsBuff || x.Ability.IsDebuff))
    .ThenByDescending((PassiveAbilityNode x) => x.Ability.IsBuff)
    .ThenByDescending((PassiveAbilityNode x) => x.Ability.HighestTurnsRemaining)
    .ThenByDescending((PassiveAbilityNode x) => x.Ability.DisplayName)
    .ToList();

    for(int i = 0; i < activeNodes.Count; i ++)
    {
      // Sibling order under the shared parent follows the sorted list.
      activeNodes[i].transform.SetSiblingIndex(i);
    }
  }
}
