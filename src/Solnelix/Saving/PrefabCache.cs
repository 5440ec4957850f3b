/*
 * A ReferenceCache for prefabs, reached through a static Instance that Awake sets or that is found
 * in the scene on first access. Besides direct lookups, it can map a saved instance hash to its
 * prefab hash through the links given to SetJSONPrefabLinks. It then instantiates that prefab and
 * records the new object under the instance hash.
 */
using UnityEngine;
using Solnelix;
using Solnelix.Saving;

namespace Solnelix.Saving
{
public class PrefabCache : ReferenceCache
{
	private static PrefabCache instance;
	/// <summary>
	/// Static, so the links stay set when another PrefabCache takes over Instance.
	/// </summary>
	private static JSONObject jsonPrefabLinks;
	
	public PrefabCache() {}
	private void Awake()
	{
		instance = this;
	}
	
	public override Object Hash2Object(string _hash)
	{
		Object foundObject = base.Hash2Object(_hash);
		if (foundObject != null)
		{
			return foundObject;
		}
		
		string prefabHash = InstanceHash2PrefabHash(_hash);
		if (prefabHash != string.Empty)
		{
			Object o = base.Hash2Object(prefabHash);
			if (o is GameObject)
			{
				GameObject originalGO = o as GameObject;
				
				GameObject newGO = InstantiateWrapper.Instantiate(
					originalGO, Vector3.zero, Quaternion.identity, _hash);
				// The new object is keyed by the requested hash, so a second lookup returns it
				// directly instead of instantiating again.
				HashKey key = new HashKey();
				key.hash = _hash;
				key.reference = newGO;
				references.Add(key);
				return newGO;
				
			}
		}
		return null;
	}
	
	public string InstanceHash2PrefabHash(string _hash)
	{
		if (jsonPrefabLinks != null)
		{
			// Each link is a JSON object whose field name is the instance hash and whose value is
			// the prefab hash.
			JSONObject prefabHashKey = jsonPrefabLinks.list.Find(x => x.keys.Contains(_hash));
			if (prefabHashKey != null)
			{
				return prefabHashKey[_hash].str;
			}
		}
		return "- PREFAB LINK FOR HASH \"" + _hash + "\" WAS NOT FOUND -";
	}
	
	public void SetJSONPrefabLinks(JSONObject _links)
	{
		jsonPrefabLinks = _links;
	}
	
	/// <summary>
	/// Removes every entry whose hash contains PI_ anywhere in the string.
	/// </summary>
	public void ClearPIs()
	{
		for (int i = 0; i < references.Count; ++i)
		{
			if (references[i].hash.Contains("PI_"))
			{
				references.RemoveAt(i);
				i--;
			}
		}
	}
	
	public static PrefabCache Instance
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<PrefabCache>();
			}
			return instance;
		}
	}
	
	public override void Clean()
	{
		base.Clean();
		
		for (int i = 0; i < references.Count; ++i)
		{
			bool mustDelete = false;
			
			if (references[i] == null || references[i].reference == null)
			{
				mustDelete = true;
			}
			
			if (mustDelete)
			{
				references.RemoveAt(i);
				i--;
			}
		}
	}
}
}
