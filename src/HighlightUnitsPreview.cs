/*
 * Highlights the units a previewed sound would reach. A short delay after Start, it asks
 * HearingSystem for the tiles within range of this object's position. It then collects the active,
 * living Human entities that can hear, are renderer-visible and are not the producer. During the
 * Alien turn each collected unit gets an override colour and a hover-enter, and OnDestroy removes
 * the colour and sends a hover-exit.
 */
using Solnelix;
using static Solnelix.Pathfinding;
using System.Collections.Generic;
using UnityEngine;


public class HighlightUnitsPreview : MonoBehaviour
{
    public Color highlightColour = Color.white;
    [SerializeField]
    private int overrideColourPriority = 3;
    //List of all Humans that were affected by the Sound Radius
    public List<Entity> affectedHumans = new List<Entity>();
    public GameObject producer;
    public float range;

    private void Start()
    {
        Invoke("StartHighlight", 0.1f);
    }
    private void StartHighlight()
    {
        HearingSystem hearingSystem = HearingSystem.Instance;
        List<TileHearing> affectedTiles = hearingSystem.GetAffectedTiles(transform.position, range, DefaultDiagonalCost);

        foreach (var tileHearing in affectedTiles)
        {
            var tile = tileHearing.GetComponent<Tile>();
            // Entities are taken from each tile's own grid position at offset zero, keeping only
            // those that pass every check below.
            affectedHumans.AddRange(tile.gridObject.GetRelativeGridObjectsWithComponentInParent<Entity>(IntVector2.zero, x =>
            {
                if (x == null)
                    return false;
                if (!x.isActiveAndEnabled)
                    return false;
                if (x.Faction != Faction.Human)
                    return false;
                if (!x.IsAlive)
                    return false;
                if (x == producer)
                    return false;

                if (!x.CanHear)
                    return false;
                if (!x.IsRendererVisible)
                    return false;

                return true;
            }));
        }

        // Outside the Alien turn the units are collected but not highlighted.
        if (TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Alien)
        {
            for (int i = 0; i < affectedHumans.Count; i++)
            {
                if (affectedHumans[i] == null)
                    continue;

                HighlighterController highlighterController = affectedHumans[i].GetComponent<HighlighterController>();
                if (highlighterController != null)
                {
                    highlighterController.overrideColours.Add(AudioRangeOverrideColour());
                    highlighterController.OnHoverEnter();
                }
            }
        }
    }

    private void OnDestroy()
    {
        // Runs for every collected unit whether or not a highlight was added.
        for (int i = 0; i < affectedHumans.Count; i++)
        {
            if (affectedHumans[i] == null)
                continue;

            HighlighterController highlighterController = affectedHumans[i].GetComponent<HighlighterController>();
            if (highlighterController != null)
            {
                highlighterController.RemoveOverrideColour(AudioRangeOverrideColour());
                highlighterController.OnHoverExit();
            }
        }
    }

    private OverrideColour AudioRangeOverrideColour()
    {
        // A new OverrideColour is built on each call with the same priority and colour, both for
        // adding and for removing.
        OverrideColour overrideColour = new OverrideColour();
        overrideColour.priority = overrideColourPriority;
        overrideColour.color = highlightColour;

        return overrideColour;
    }
}
