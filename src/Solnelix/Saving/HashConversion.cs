/*
 * Converts between scene or prefab objects and the hash strings saved in their place. Both
 * directions try the instance caches first, once the registry exists, then the PrefabCache. Grid
 * tiles are the fallback; they are encoded by grid position rather than stored in a cache. The
 * text NULL is the saved form of a null reference.
 */
using UnityEngine;
using Solnelix;
using Solnelix.Saving;
using Solnelix.Utils;

namespace Solnelix.Saving
{
public class HashConversion
{
	private const string tilePrefix = "TILE_";
	public HashConversion() {}
	
	/// <summary>
	/// A tile hash resolves to the Tile's GameObject, matching how Object2Hash hashes a Component
	/// through its GameObject.
	/// </summary>
	public static Object Hash2Object(string _hash)
	{
		Object foundObject = null;
		
		if (_hash == "NULL")
		{
			return null;
		}
		
		if (InstanceCache.IsInstancesCacheReady)
		{
			foundObject = InstanceCache.InstanceHash2Object(_hash);
			if (foundObject != null)
			{
				return foundObject;
			}
		}
		
		foundObject = PrefabCache.Instance.Hash2Object(_hash);
		if (foundObject != null)
		{
			return foundObject;
		}
		
		foundObject = Hash2Tile(_hash);
		if (foundObject != null)
		{
			return (foundObject as Tile).gameObject;
		}
		
		return null;
	}
	
	/// <summary>
	/// Returns an empty string when no source knows the object, and AddObject writes that empty
	/// value as the reference.
	/// </summary>
	public static string Object2Hash(Object _object)
	{
		string hash = string.Empty;
		
		GameObject go = null;
		Component component = _object as Component;
		if (component != null)
		{
			go = component.gameObject;
		}
		else
		{
			go = _object as GameObject;
		}
		
		if (InstanceCache.IsInstancesCacheReady)
		{
			hash = InstanceCache.InstanceObject2Hash(go);
			if (hash != string.Empty)
			{
				return hash;
			}
		}
		
		if (PrefabCache.Instance != null)
		{
			hash = PrefabCache.Instance.Object2Hash(go);
			if (hash != string.Empty)
			{
				return hash;
			}
		}
		
		if (go != null)
		{
			Tile tile = go.GetComponent<Tile>();
			if (tile != null)
			{
				return Tile2Hash(tile);
			}
		}
		
		return string.Empty;
	}
	
	/// <summary>
	/// The text after the prefix is the IntVector2's ToString output, which Hash2Tile parses back
	/// as comma-separated values.
	/// </summary>
	public static string Tile2Hash(Tile _tile)
	{
		return tilePrefix + _tile.gridObject.position.ToString();
	}
	
	public static Tile Hash2Tile(string _hash)
	{
		if (_hash == string.Empty)
		{
			return null;
		}
		
		if (Grid.Instance == null)
		{
			return null;
		}
		
		// Removing the prefix leaves only the position text, which is split on commas into an
		// IntVector2.
		object intVectorObject = StringParse.ToObject(_hash.Replace(tilePrefix, string.Empty), new char[] {','}, typeof(IntVector2));
		
		if (intVectorObject == null)
		{
			return null;
		}
		
		IntVector2 intVector = (IntVector2)intVectorObject;
		return Grid.Instance.GetGridObjectWithComponent<Tile>(intVector, null);
	}
}
}
