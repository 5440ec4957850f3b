/*
 * Serialises objects into JSONObject trees for save files using reflection. ToJSON handles three
 * cases. Enumerables become arrays, and each element is passed through KeyValuePair2JSON so
 * dictionary entries become Key/Value objects. Type values become a TYPE field. Other objects
 * become an OBJECT holding TYPE, the enabled flag for MonoBehaviours, and every member marked with
 * GameSaveAttribute. AddObject decides how each member value is stored: GameObjects and Components
 * become hashes from HashConversion, other reference types recurse into ToJSON, and value types
 * and strings are written with ToString. WillBeSerialized tests a GameObject for saveable scripts,
 * and GetStaticComponent finds a component's data in a loaded save.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using Solnelix;
using Solnelix.Reflection;
using Solnelix.Utils;
using Solnelix.Saving;

/// <summary>
/// Marks a script type whose data still counts in WillBeSerialized when the GameObject is a prefab;
/// on prefabs, scripts without it are skipped.
/// </summary>
public class GameSavePrefabAttribute : Attribute
{
}

namespace Solnelix.Saving
{

public static class GameSaveExtensions
{
	public static float timer = 0f;
	public static int count = 0;
	private const string keyString = "Key";
	private const string valueString = "Value";
	private const string kvpString = "KeyValuePair";
	
	/// <summary>
	/// For a non-enumerable object with no GameSave members, jsonData stays null and null is
	/// returned, so callers get no OBJECT node rather than an empty one.
	/// </summary>
	public static JSONObject ToJSON<T>(this T _object)
	{
		if (_object as JSONObject)
		{
			return _object as JSONObject;
		}
		
		JSONObject jsonData = null;
		// A string passed straight to ToJSON lands here, because strings are enumerable, and
		// becomes an array of characters; AddObject never sends strings here because it writes
		// them as text itself.
		if (_object is System.Collections.IEnumerable)
		{
			jsonData = new JSONObject(JSONObject.Type.ARRAY);
			
			System.Collections.IEnumerator enumerator = (_object as System.Collections.IEnumerable).GetEnumerator();
			object _value = null;
			while(enumerator.MoveNext())
			{
				// Dictionary entries come back as {Key, Value} objects; any other element gives
				// null here and is stored as itself through AddObject.
				_value = KeyValuePair2JSON(enumerator.Current);
				if (_value == null)
				{
					_value = enumerator.Current;
				}
				
				// Array elements carry no field name.
				jsonData.AddObject(string.Empty, _value);
			}
		}
		else if ( _object is Type )
		{
			jsonData = new JSONObject(JSONObject.Type.OBJECT);
			jsonData.AddField("TYPE", _object.ToString());
		}
		else
		{
			Type objectType = _object.GetType();
			if (objectType == null)
			{
				return null;
			}
			
			TypeInfo objectTypeInfo = TypeInfoCache.GetTypeInfo(objectType);
			foreach(var info in objectTypeInfo.Members)
			{
				if (!info.IsSavingAllowed)
				{
					continue;
				}
				
				// The OBJECT node is created lazily on the first saveable member, so TYPE and
				// enabled are only written for types with at least one such member.
				if (jsonData == null)
				{
					jsonData = new JSONObject(JSONObject.Type.OBJECT);
					jsonData.AddField("TYPE", objectType.FullName);
					if (typeof(MonoBehaviour).IsAssignableFrom(objectType))
					{
						jsonData.AddField("enabled", (_object as MonoBehaviour).enabled);
					}
				}
				
				jsonData.AddObject(info.Name, info.GetValue(_object) );
			}
		}

		return jsonData;
	}
	
	public static void AddObject(this JSONObject _this, string _fieldName, object _object)
	{
		// The Equals(null) check also catches destroyed Unity objects, whose overloaded equality
		// reports null while the reference itself is not null. Both cases are saved as the text
		// NULL, which HashConversion.Hash2Object turns back into null.
		if (_object == null || _object.Equals(null)) // Some objects can destroy the operator
		{
			_this.AddFieldIfField(_fieldName, "NULL");
			return;
		}
		
		Type objectType = _object.GetType();
		if (objectType == null)
		{
			_this.AddFieldIfField(_fieldName, string.Empty);
			return;
		}

		// Strings are kept out of the reference branch so they are written as plain text. Value
		// types such as ints, bools or vectors also take the ToString path, so an int 5 is stored
		// as "5".
		if (objectType.IsClass && objectType != typeof(string))
		{
			if (_object is GameObject || _object is Component)
			{
				// Scene objects are stored as references by hash, not by content; a Component is
				// hashed through its GameObject, so the hash does not say which component it was.
				_this.AddFieldIfField(_fieldName, HashConversion.Object2Hash(_object as UnityEngine.Object));
			}
			else if (_object is Type)
			{
				_this.AddFieldIfField(_fieldName, _object.ToString()); // TYPE exists already in ToJSON call
			}
			else
			{
				_this.AddFieldIfField(_fieldName, _object.ToJSON());
			}
		}
		else
		{
			_this.AddFieldIfField(_fieldName, _object.ToString());
		}
	}
	
	/// <summary>
	/// Unlike the cached MemberInfoInfo.IsSavingAllowed, this reads the attribute on every call.
	/// </summary>
	public static bool IsSavingAllowed( this MemberInfo _memberInfo )
	{
		if (_memberInfo.IsDefined(typeof(GameSaveAttribute), true))
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Matches by type name, so any type whose full name contains KeyValuePair qualifies and must
	/// expose Key and Value properties. A pair with both parts null returns null, so ToJSON then
	/// stores the raw element instead.
	/// </summary>
	private static JSONObject KeyValuePair2JSON(object _kvp)
	{
		if (_kvp == null)
		{
			return null;
		}
		
		Type kvpType = _kvp.GetType();
		if (kvpType.FullName.Contains(kvpString))
		{
			object value = kvpType.GetProperty(valueString).GetValue(_kvp, null);
			object key = kvpType.GetProperty(keyString).GetValue(_kvp, null);
			if (key != null || value != null)
			{	
				JSONObject kvpData = new JSONObject(JSONObject.Type.OBJECT);
				
				kvpData.AddObject(keyString, key);
				kvpData.AddObject(valueString, value);
				
				return kvpData;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns true as soon as one qualifying script is found, meaning its type or one of its
	/// members has GameSaveAttribute. GridObjects with saveGridObject off are skipped, and on
	/// prefabs only GameSavePrefab types count.
	/// </summary>
	public static bool WillBeSerialized(this GameObject _go)
	{
		MonoBehaviour[] scripts = _go.GetComponents<MonoBehaviour>();
		for (int i = 0; i < scripts.Length; ++i)
		{
			if (scripts[i] != null)
			{
				if (scripts[i] is GridObject && !(scripts[i] as GridObject).saveGridObject)
				{
					continue;
				}
				
				if (_go.IsPrefab() && scripts[i].GetType().IsDefined(typeof(GameSavePrefabAttribute), true) == false)
				{
					continue;
				}
				
				if (scripts[i].GetType().IsDefined(typeof(GameSaveAttribute), true))
				{
					return true;
				}

				// GetMembers also returns methods and events, so an attribute on any member kind
				// counts here, while TypeInfo reads only properties and fields.
				MemberInfo[] fieldsAndProperties = scripts[i].GetType().GetMembers(ReflectionExtensions.All);
				foreach (MemberInfo info in fieldsAndProperties)
				{
					if (info.IsSavingAllowed())
					{
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Walks LEVELDATA, then the element whose NAME equals the GameObject name, then its element
	/// whose TYPE equals the component name, returning null if any step is missing. The GameObject
	/// name defaults to the component name, so GetStaticComponent("PlayTimer") searches a
	/// GameObject named PlayTimer.
	/// </summary>
	public static JSONObject GetStaticComponent(this JSONObject _this, string _componentName, string _gameObjectName = "")
	{
		if (_gameObjectName == string.Empty)
		{
			_gameObjectName = _componentName;
		}
		
		if (_this == null)
		{
			return null;
		}
		
		JSONObject levelData = _this["LEVELDATA"];
		if (levelData == null)
		{
			return null;
		}
		
		JSONObject gameObjectData = levelData.FindElementWithFieldnameAndValue("NAME", _gameObjectName);
		if (gameObjectData == null)
		{
			return null;
		}
		
		return gameObjectData.FindElementWithFieldnameAndValue("TYPE", _componentName);
	}
}
}
