using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

using Solnelix.Reflection;

namespace Solnelix.Saving
{
	public static class GameLoadExtensions
	{
		/// <summary>
		/// Tries to recursively update the reference object with new value from Json
		/// </summary>
		/// <param name="_obj">Original object</param>
		/// <param name="_json">JSONObject with new values in it. Should be an Object type.</param>
		public static void FromJSON(this System.Object _obj, JSONObject _json)
		{
			// Iterates by index because list and keys are parallel arrays: keys[i] names the
			// member that list[i] holds the value for.
			JSONObject originalObject = _json;
			Type type = null;

			// If keys is null the object has no named fields, so every entry is skipped and the
			// target is left unchanged.
			for (int i = 0; i < originalObject.list.Count; ++i)
			{
				// skip everything when there are no keys, and skip the field "TYPE"
				if (originalObject.keys == null || (originalObject.keys [i] != null && originalObject.keys [i] == "TYPE"))
					continue;

				// Objects
				if (originalObject.list[i].type == JSONObject.Type.OBJECT)
				{
					// Nested objects are updated in place on the existing member value; a null
					// member is skipped rather than created, so the JSON for it is dropped.
					System.Object memberObject = _obj.GetMemberValue (originalObject.keys [i]);
					if (memberObject != null) 
						memberObject.FromJSON (originalObject.list [i]);
				}
				// arrays
				else if (originalObject.list[i].type == JSONObject.Type.ARRAY)
					HandleJSONArray (_obj, originalObject.keys [i], originalObject.list [i]);
				//bool
				else if (originalObject.list[i].type == JSONObject.Type.BOOL)
				{
					// The looked-up type is not used for bools; the raw JSON bool is assigned
					// directly.
					MemberInfo boolMemberInfo = _obj.GetMemberInfo (originalObject.keys [i], MemberTypes.All);
					type = boolMemberInfo == null ? null : boolMemberInfo.GetReturnType ();
					if (boolMemberInfo != null)
						_obj.SetMemberValue (originalObject.keys [i], originalObject.list [i].b);
				}
				// everything else is converted from its string
				else
				{
					// The member's declared type decides how the string is parsed, so a key with
					// no matching member on the target is skipped here.
					MemberInfo valueMemberInfo = _obj.GetMemberInfo (originalObject.keys [i], MemberTypes.All);
					type = valueMemberInfo == null ? null : valueMemberInfo.GetReturnType ();
					if (type != null)
						_obj.SetMemberValue (originalObject.keys [i], String2Object (type, originalObject.list [i].str));
				}
			}
		}

		/// <summary>
		/// Sets an array, list or dictionary member of the object from the json data
		/// </summary>
		/// <param name="_objectToModify">Object holding the member</param>
		/// <param name="_jsonKey">Name of the member</param>
		/// <param name="_jsonObject">The json data to pull from</param>
		private static void HandleJSONArray(object _objectToModify, string _jsonKey, JSONObject _jsonObject)
		{
			// Only members whose type is an array, IList or IDictionary are touched; an array
			// value for any other member type is ignored.
			MemberInfo memberInfo = _objectToModify.GetMemberInfo (_jsonKey, MemberTypes.All);
			Type memberType = memberInfo == null ? null : memberInfo.GetReturnType ();
			if (memberType != null)
			{
				if (memberType.IsArray || typeof(IDictionary).IsAssignableFrom (memberType) || typeof(IList).IsAssignableFrom (memberType))
				{
					object currentValue = _objectToModify.GetMemberValue (_jsonKey);
					// The current value is passed in so existing elements and list instances can
					// be reused where the JSON allows it.
					_objectToModify.SetMemberValue (_jsonKey, HandleJSONCollection (currentValue, _jsonObject, memberType));
				}
			}
			else
				Debug.LogError ("UPDATE YOUR REFERENCE CACHE");
		}

		/// <summary>
		/// Converts the json data into an object of the given type, reusing the original object where possible
		/// </summary>
		/// <returns>The converted object</returns>
		/// <param name="_originalObject">The current value, which may be null</param>
		/// <param name="_jsonObject">The json data to pull from</param>
		/// <param name="_objectType">The type to convert to</param>
		private static object HandleJSONCollection(object _originalObject, JSONObject _jsonObject, Type _objectType)
		{
			string typeName = string.Empty;
			// A plain string value wins over everything else and is parsed as a single value of
			// the target type.
			if (_jsonObject.str != null)
				return String2Object (_objectType, _jsonObject.str);
			// A "TYPE" field marks a serialized object; the existing instance is updated in place,
			// and a new one is built only when there is none.
			if (_jsonObject.GetField (out typeName, "TYPE", string.Empty))
			{
				object result = _originalObject;
				if (result == null)
				{
					Type storedType = Type.GetType (typeName);
					// Returns null instead of building an instance whose type is unknown or not
					// assignable to the member type.
					if (storedType == null || !_objectType.IsAssignableFrom (storedType))
						return null;
					result = Activator.CreateInstance (storedType);
				}
				result.FromJSON (_jsonObject);
				return result;
			}
			if (_jsonObject.IsArray)
			{
				if (_objectType.IsArray)
					return CreateOrSetArrayList (_originalObject, _objectType, _objectType.GetElementType (), _jsonObject.list.Count, _jsonObject) as Array;
				if (typeof(IList).IsAssignableFrom (_objectType))
					return CreateOrSetArrayList (_originalObject, _objectType, _objectType.GetGenericArguments () [0], _jsonObject.list.Count, _jsonObject) as IList;
				if (typeof(IDictionary).IsAssignableFrom (_objectType))
				{
					Type[] genericArguments = _objectType.GetGenericArguments ();
					if (genericArguments.Length > 0)
					{
						// A new Dictionary is always built from the member's own generic
						// arguments, so keys missing from the JSON are dropped and any existing
						// dictionary instance is replaced.
						Type dictionaryType = typeof(Dictionary<,>).MakeGenericType (genericArguments);
						IDictionary dictionary = (IDictionary)Activator.CreateInstance (dictionaryType);
						for (int i = 0; i < _jsonObject.list.Count; ++i)
						{
							// Each entry is a two-element array of [key, value]; the key is parsed
							// from its string and the value is converted recursively.
							JSONObject pair = _jsonObject.list [i];
							object key = String2Object (genericArguments [0], pair.list [0].str);
							// Entries whose key cannot be parsed are skipped; a duplicate key
							// makes Add throw.
							if (key != null)
								dictionary.Add (key, HandleJSONCollection (null, pair.list [1], genericArguments [1]));
						}
						return dictionary;
					}
				}
			}
			return null;
		}
			
		/// <summary>
		/// Creates the ArrayList and converts the data from the json object into it
		/// </summary>
		/// <returns>The ArrayList based on the json data</returns>
		/// <param name="_oldList">Copies data from old list, which may be null </param>
		/// <param name="_listType">The type of the created ArrayList</param>
		/// <param name="_elementType">The type for the individual objects of the list</param>
		/// <param name="_count">Length of the ArrayList</param>
		/// <param name="_data">The json data to pull from</param>
		private static object CreateOrSetArrayList(object _oldList, Type _listType, Type _elementType, int _count, JSONObject _data)
		{
			// The new collection is sized to _count, and old elements are copied over only up to
			// the shorter length. Example: an old length of 5 and a count of 3 keep elements 0 to
			// 2.
			object newList = CreateArrayList (_listType, _elementType, _count);
			IList oldIList = _oldList as IList;
			Array oldArray = _oldList as Array;
			IList newIList = newList as IList;
			Array newArray = newList as Array;
			if (oldIList != null && newIList != null)
			{
				for(int i = 0; i < oldIList.Count && i < newIList.Count; ++i)
					newIList [i] = oldIList[i];
			}
			if (oldArray != null && newArray != null)
			{
				for(int i = 0; i < oldArray.Length && i < newArray.Length; ++i)
					newArray.SetValue(oldArray.GetValue(i), i);
			}
			// Every slot is then overwritten from the JSON, but the old element is passed in first
			// so nested objects can be updated rather than rebuilt.
			if (newIList != null)
				for(int i = 0; i < _data.list.Count; ++i)
					newIList[i] = HandleJSONCollection (newIList[i] ,_data.list[i], _elementType);
			if (newArray != null)
				for (int i = 0; i < _data.list.Count; ++i) 
				{
					object oldElement = newArray.GetValue (i);
					oldElement = HandleJSONCollection (oldElement, _data.list [i], _elementType);
					newArray.SetValue (oldElement, i);
				}
			return newList;
		}

		private static object CreateArrayList(Type _listType, Type _elementType, int _count)
		{
			if (_listType.IsArray)
				return Array.CreateInstance(_elementType, _count);
			else if (typeof(IList).IsAssignableFrom(_listType))
			{
				// A list is padded with default values (null for reference types) so that index
				// assignment works up to _count.
				IList newIList = (IList)Activator.CreateInstance (_listType);
				while (newIList.Count < _count) 
				{
					if (_elementType.IsValueType)
						newIList.Add (Activator.CreateInstance (_elementType));
					else
						newIList.Add(null);
				}
				return newIList;
			}
			return null;
		}

		/// <summary>
		/// Converts a string to an object
		/// </summary>
		/// <param name="_type">Type to convert the string to</param>
		/// <param name="_data">data to convert</param>
		private static System.Object String2Object(Type _type, string _data)
		{
			// GameObjects and Components are stored as hash strings and resolved through
			// HashConversion; a component comes from the resolved GameObject.
			if (_type == typeof(GameObject))
				return HashConversion.Hash2Object(_data);
			if (typeof(Component).IsAssignableFrom(_type))
			{
				GameObject go = HashConversion.Hash2Object(_data) as GameObject;
				if(go != null)
					return go.GetComponent(_type);
				return null;
			}
			// A string naming a type is returned as that Type only for Type members or for
			// subclasses of the member type.
			Type t = null; try { t = Type.GetType(_data); } catch (System.IO.FileLoadException) { }
			if (t != null && (t.IsSubclassOf(_type) || _type == typeof(Type)))
				return t;
			const char openParen = '(';
			const char closedParen = ')';
			const char comma = ',';
			const char space = ' ';
			// Anything else is parsed by StringParse using space, comma and parentheses as
			// separators, as in vector-like values such as "(1, 2, 3)".
			char[] charArray = new char[] { space, comma, openParen, closedParen };
			return Utils.StringParse.ToObject (_data, charArray, _type);
		}
	}
}
