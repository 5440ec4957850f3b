/*
 * Singleton, set in Awake, holding a saved list of objects marked as shimmering.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIEffects : MonoBehaviour
{
	public static UIEffects Instance
	{
		get
		{
			return UIEffects.instance;
		}
	}

	private void Awake()
	{
		UIEffects.instance = this;
	}

	public void StartShimmer(GameObject _upgrade)
	{
		// Duplicates are kept and Remove takes one occurrence, so two starts need two stops before
		// IsGameObjectShimmering returns false.
		this.shimmeringPrefabs.Add(_upgrade);
	}

	public void StopShimmer(GameObject _upgrade)
	{
		this.shimmeringPrefabs.Remove(_upgrade);
	}

	public bool IsGameObjectShimmering(GameObject _upgrade)
	{
		return this.shimmeringPrefabs.Contains(_upgrade);
	}

	private static UIEffects instance;

	[GameSave]
	private List<GameObject> shimmeringPrefabs = new List<GameObject>();
}
