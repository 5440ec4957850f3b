/*
 * Counts kills of Human-faction entities. The count is seeded from the Achievements stat when its
 * data loads, and each kill notifies listeners with the old and new totals and writes the stat
 * back.
 */
using UnityEngine;
using Solnelix.Saving;

public class KillsAccumulator : MonoBehaviour
{
    public int AccumulatedKills { get { return accumulatedKills; } }

	[SerializeField]
	private string apiKey = "TOTAL_KILLS";

	private int accumulatedKills = 0;
	private Achievements achieve;

	public BiomassManager.BiomassChangeEvent onTotalKillsUpdate = new BiomassManager.BiomassChangeEvent();

	void Awake()
	{
		achieve = Singleton.GetSingletonOfType<Achievements>();
		achieve.onDataLoad.AddListener(() => {
			accumulatedKills = achieve.GetIntStat(apiKey);
		});
	}

	public void UpdateTotalKills(Entity _deadEnt)
	{
		// Deaths in any other faction leave the count unchanged.
		if(_deadEnt.Faction == Faction.Human)
		{
			int oldKillsValue = accumulatedKills;
			accumulatedKills += 1;

			onTotalKillsUpdate.Invoke(oldKillsValue, accumulatedKills);

			achieve.UpdateStat(apiKey, accumulatedKills);
		}
	}
}
