/*
 * A test component with one GameSave field of each kind the serializer handles: a component, a
 * GameObject, arrays, lists and a dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix;
using Solnelix.Saving;
using Solnelix.Saving.Testing;

namespace Solnelix.Saving.Testing
{
[GameSave]
public class SerializationTesting : MonoBehaviour
{
	[GameSave]
	public Tile tile;
	[GameSave]
	public GameObject testGameObject;
	[GameSave]
	public GameObject[] gameObjectArray;
	[GameSave]
	public int[] intArray;
	[GameSave]
	public List<GameObject> listOfGameObjects = new List<GameObject>();
	[GameSave]
	public List<int> listOfInts = new List<int>();
	[GameSave]
	public Dictionary<int, GameObject> testDict = new Dictionary<int, GameObject>();
	
	void Start()
	{
		for (int i = 0; i < listOfGameObjects.Count; ++i)
		{
			// Keys are even numbers, so the third list entry is stored under 4.
			testDict.Add(i*2, listOfGameObjects[i]);
		}
	}
}
}
