/*
 * Keeps a running total of biomass gained. The total is seeded from the Achievements stat when its
 * data loads, and each gain raises it, notifies listeners with the old and new totals, and writes
 * the stat back.
 */
using UnityEngine;
using Solnelix.Saving;

public class BiomassAccumulator : MonoBehaviour
{
    public int AccumulatedBiomass { get { return accumulatedBiomass; } }

	[SerializeField]
	private string apiKey = "TOTAL_BIOMASS";

	private int accumulatedBiomass = 0;
	private Achievements achieve;

	public BiomassManager.BiomassChangeEvent onTotalBiomassUpdate = new BiomassManager.BiomassChangeEvent();

	void Awake()
	{
		achieve = Singleton.GetSingletonOfType<Achievements>();

		achieve.onDataLoad.AddListener(() => {
			accumulatedBiomass = achieve.GetIntStat(apiKey);
		});
	}

	public void UpdateTotalBiomass(int _old, int _new)
	{
		// Only gains count: going from 10 to 7 gives -3 and is ignored, while 7 to 10 adds 3.
		int newBiomass = _new - _old;

		if(newBiomass <= 0)
		{
			return;
		}

		int oldBiomassValue = accumulatedBiomass;
		accumulatedBiomass += newBiomass;

		onTotalBiomassUpdate.Invoke(oldBiomassValue, accumulatedBiomass);

		if(achieve != null)
		{
			achieve.UpdateStat(apiKey, accumulatedBiomass);
		}
	}
}
