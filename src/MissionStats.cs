/*
 * Gathers end-of-mission statistics for whichever mission is loaded. Two death handlers,
 * subscribed in Start, inspect each dying entity's last damage record and raise the kill or loss
 * counter in that mission's RecentStats. StoreStats then copies the turn and optional objective
 * counts, computes the mutagen total from all counters, and sets the evaluation flag that
 * DisplayMissionEvaluation reads and clears. The private helpers sum biomass figures over a list
 * of alien entities.
 */
using System.Collections.Generic;
using UnityEngine;

public class MissionStats : MonoBehaviour
{
    void Start()
    {
        GlobalEventsManager.Instance.onEntityDeath += (Entity entity) =>
        {
            // Looked up on each death, so deaths while no mission is loaded are ignored.
            Mission mission = CampaignProgress.Instance.LoadedMission;

            if( mission == null )
            {
                return;
            }

            if(entity.LastDamage == null)
            {
                return;
            }

            // Both ends of the last hit must exist and carry an Entity component before factions
            // can be compared.
            if(entity.LastDamage.Defender == null || entity.LastDamage.Attacker == null)
            {
                return;
            }

            Entity attacker = entity.LastDamage.Attacker.GetComponent<Entity>();
            Entity defender = entity.LastDamage.Defender.GetComponent<Entity>();

            if(attacker == null || defender == null)
            {
                return;
            }

            // Counts a kill when an Alien or Mirage attacker hit a Human or Mirage defender, so
            // Mirage on Mirage also counts.
            if(attacker.Faction == Faction.Alien || attacker.Faction == Faction.Mirage)
            {
                if(defender.Faction == Faction.Human || defender.Faction == Faction.Mirage)
                {
                    mission.RecentStats.UnitsKilled += 1;
                }
            }
        };

        GlobalEventsManager.Instance.onEntityDeath += (Entity entity) =>
        {
            Mission mission = CampaignProgress.Instance.LoadedMission;

            if (mission == null)
            {
                return;
            }

            if (entity.LastDamage == null)
            {
                return;
            }

            if (entity.LastDamage.Defender == null || entity.LastDamage.Attacker == null)
            {
                return;
            }

            Entity attacker = entity.LastDamage.Attacker.GetComponent<Entity>();
            Entity defender = entity.LastDamage.Defender.GetComponent<Entity>();

            if (attacker == null || defender == null)
            {
                return;
            }

            // The second handler adds to UnitsLost when a Human or Mirage attacker hit an Alien
            // defender.
            if (attacker.Faction == Faction.Human || attacker.Faction == Faction.Mirage)
            {
                if (defender.Faction == Faction.Alien)
                {
                    mission.RecentStats.UnitsLost += 1;
                }
            }
        };
    }

    public void StoreStats()
    {
        Mission mission = CampaignProgress.Instance.LoadedMission;

        if( mission == null )
        {
            return;
        }

        mission.RecentStats.TurnsTaken = TurnManager.Instance.TurnsPassed;
        // Only objectives that are both Completed and Optional are counted.
        mission.RecentStats.OptionalObjectivesComplete = Objective.objectives.FindAll(x => x.CurrentStatus == ObjectiveStatus.Completed && x.objectivePriority == ObjectiveType.Optional).Count;
        // Runs after the counters above because the total is built from them. Base 100, par 20 in
        // 18 turns +40, 3 kills with a max of 5 +60, 2 lost −20, and one optional objective worth
        // 50 +50 give a total of 230.
        mission.RecentStats.SetMutagenScore(mission);
        mission.DoMissionEvaluation = true;
    }

    /// <summary>
    /// Get the total biomass used to transform trees
    /// </summary>
    /// <param name="_aliens">list of alien entities</param>
    /// <returns></returns>
    private int GetTreeBiomassTotal(List<Entity> _aliens)
    {
        int total = 0;
        for(int i=0; i<_aliens.Count; i++)
        {
            // Entities without upgrades add nothing.
            if(_aliens[i].Upgrades != null)
            {
                total += _aliens[i].Upgrades.BiomassSpentOnTree;
            }
        }
        return total;
    }

    /// <summary>
    /// Get the biomass total used to build units
    /// </summary>
    /// <param name="_aliens">list of alien entities</param>
    /// <returns></returns>
    private int GetBiomassUsedToBuildTotal(List<Entity> _aliens)
    {
        int total = 0;
        for(int i=0; i<_aliens.Count; i++)
        {
            // Only entities labelled grunt that have a spawner add their cost.
            if(_aliens[i].HasLabel("grunt") && _aliens[i].Spawner != null)
            {
                total += _aliens[i].BiomassCost;
            }
        }
        return total;
    }

    /// <summary>
    /// get biomass by summing the cost of grunts plus the biomass used to transform trees
    /// </summary>
    /// <param name="_aliens">list of alien entities</param>
    /// <returns></returns>
    private int GetBiomassTotalForSwarmers(List<Entity> _aliens)
    {
        int total = 0;
        total = GetTreeBiomassTotal(_aliens);
        total += GetBiomassUsedToBuildTotal(_aliens);
        return total;
    }
}
