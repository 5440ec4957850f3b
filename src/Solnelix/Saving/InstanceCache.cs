/*
 * Keeps lists pairing Unity objects with hash strings so that saved references can be rebuilt.
 * ReferenceCache holds HashKey pairs, searches them linearly, and assigns unique hashes on demand.
 * InstanceCache adds a static registry of live caches. The static lookups walk that registry in
 * order and return the first match. Clean drops entries whose object is gone or whose GameObject
 * would no longer be saved.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Solnelix;
using Solnelix.Utils;
using Solnelix.Saving;
using Object = UnityEngine.Object;

namespace Solnelix.Saving
{	
/// <summary>
/// Serializable, so Unity stores the references list with the component.
/// </summary>
[System.Serializable]
public class HashKey
{
	public Object reference;
	public string hash = string.Empty;
}

public class ReferenceCache : MonoBehaviour
{
	public List<HashKey> references = new List<HashKey>();
	public ReferenceCache() {}
	
	public virtual string Object2Hash(Object _gameObject)
	{
		if (_gameObject == null)
		{
			return string.Empty;
		}
		
		// Linear search; if an object has several entries, the first one wins.
		HashKey foundKey = references.Find(x => x.reference == _gameObject);
		if (foundKey != null)
		{
			return foundKey.hash;
		}
		return string.Empty;
	}
	
	public virtual Object Hash2Object(string _hash)
	{
		HashKey foundKey = references.Find(x => x.hash == _hash);
		if (foundKey != null)
		{
			return foundKey.reference;
		}
		return null;
	}
	
	public virtual void Clean()
	{
	}
	
	/// <summary>
	/// Does nothing when the object already has a key, so an existing hash is never replaced, even
	/// when a different override is passed. A new hash is the prefix plus a fresh GUID unless an
	/// override is given.
	/// </summary>
	public void UpdateReference(Object _object, string _prefix, string _hashOverride = "")
	{
		HashKey key = references.Find(x => x.reference == _object);
		if (key == null)
		{
			key = new HashKey();
			
			bool hashExists = true; // Technically unlikely, but put a lil' check anyway to prevent potential duplication 
			while (hashExists)
			{
				hashExists = false;
				
				if (_hashOverride == string.Empty)
				{
					key.hash = _prefix + Guid.NewGuid().ToString();
				}
				else
				{
					key.hash = _hashOverride;
				}
				
				// With a fixed override that already exists, the next pass falls back to a
				// generated hash instead of retrying the same one.
				if (references.Exists(x => x != key && x.hash == key.hash))
				{
					hashExists = true;
					_hashOverride = string.Empty;
				}
			}

			key.reference = _object;
			references.Add(key);
		}
	}
}

public class InstanceCache : ReferenceCache
{
	/// <summary>
	/// Shared by all caches; it stays null until the first Awake or EnsureInstanceCacheExists,
	/// which is what IsInstancesCacheReady reports.
	/// </summary>
	private static List<InstanceCache> instances;
	
	public InstanceCache() {}
	
	private void Awake()
	{
		// Destroyed caches compare equal to null under Unity's operator, so stale entries are
		// dropped before this one registers.
		RemoveNullInstances();
		instances.Add(this);
	}
	
	private static void RemoveNullInstances()
	{
		if (instances == null)
		{
			instances = new List<InstanceCache>();
		}
		// Stepping i back after RemoveAt keeps the element that slid into slot i from being
		// skipped.
		for (int i = 0; i < instances.Count; ++i)
		{
			if (instances[i] == null)
			{
				instances.RemoveAt(i);
				i--;
			}
		}
	}
	
	public static void EnsureInstanceCacheExists()
	{
		RemoveNullInstances();
		
		// Replaces the registry with the caches found in the scene and creates one if there are
		// none, so afterwards at least one cache is registered.
		instances = FindObjectsOfType<InstanceCache>().ToList();
		if (instances.Count == 0)
		{
			GameObject go = new GameObject("InstanceCache");
			instances.Add(go.AddComponent<InstanceCache>());
		}
	}
	
	public static Object InstanceHash2Object(string _hash)
	{
		Object hashObject = null;
		for (int i = 0; i < instances.Count; ++i)
		{
			hashObject = instances[i].Hash2Object(_hash);
			if (hashObject != null)
			{
				return hashObject;
			}
		}
		return hashObject;
	}
	
	public static string InstanceObject2Hash(GameObject _go)
	{
		string foundHash = string.Empty;
		for (int i = 0; i < instances.Count; ++i)
		{
			foundHash = instances[i].Object2Hash(_go);
			if (foundHash != string.Empty)
			{
				return foundHash;
			}
		}
		return foundHash;
	}
	
	public static bool IsInstancesCacheReady
	{
		get
		{
			return instances != null;
		}
	}
	
	/// <summary>
	/// Every registered cache gets the object and makes its own key. Without an override each cache
	/// draws its own GUID, so the hashes can differ between caches.
	/// </summary>
	public static void UpdateInstanceReference(Object _object, string _prefix, string _hashOverride = "")
	{
		instances.ForEach(x => x.UpdateReference(_object, _prefix, _hashOverride));
	}
	
	public static void CleanCaches()
	{
		instances.ForEach(x => x.Clean());
	}
	
	/// <summary>
	/// Entries are also dropped when their object, read as a GameObject, no longer has any script
	/// that WillBeSerialized accepts.
	/// </summary>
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
			else if (!(references[i].reference as GameObject).WillBeSerialized())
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
