/*
 * Parses dot-separated commands such as GameObject.Component.member=value and applies them by
 * reflection. Send finds the object with GameObject.Find and the component by name. It converts
 * the text after '=' to the member's field or property type and sets it. Without '=', it only logs
 * the object or component. Inspector-listed startup commands are sent in Start.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using System;
using Solnelix.Utils;

namespace Solnelix
{
	public class Command : MonoBehaviour 
	{
		public enum Test
		{
			Abc,
			test
		}

		public Test test;

		public List<string> startUpCommands = new List<string>();

		/// <summary>
		/// This list is static, so it is shared by all instances, and any Command that wakes later
		/// empties it.
		/// </summary>
		static List<Transform> roots = new List<Transform>();
		
		void Awake()
		{
			roots.Clear();
		}

		void Start()
		{
			// Handle startup commands
			for(int i = 0; i < startUpCommands.Count; i++)
			{
				Debug.Log("Command: " + startUpCommands[i]);
				Send(startUpCommands[i]);
			}
		}

		public void AddRoot(Transform _transform)
		{
			roots.Add(_transform);
		}
		
		public static void Send(string _command)
		{
			string memberName = _command;
			string parameters = string.Empty;
			bool isSetter = false;
			
			//get names of member to set
			int _equalsIndex = (_command).IndexOf("=");
			if(_equalsIndex >= 0)// assume they're trying to set a value
			{
				memberName = _command.Substring(0, _equalsIndex);
				// The substring keeps the '=' itself, and the setter branch later drops it with
				// Substring(1).
				parameters = _command.Substring(_equalsIndex);
				
				isSetter = true;
			}
			
			List<string> _sequence = new List<string>(memberName.Split('.'));
			// Empty segments from doubled or leading dots are dropped, so "Player..Health" becomes
			// two parts, and i-- keeps the index on the element that shifted into place.
			for(int i = 0; i < _sequence.Count; i++)
			{
				if(_sequence[i] == string.Empty)
				{
					_sequence.RemoveAt(i--);
					//since we just deleted a part of the string, we need to iterate back one
				}
			}
			
			GameObject _go = null;// the GameObject we will work with.
			string _goName = string.Empty;
			
			//get the go
			if(_sequence.Count >= 1)
			{
				_goName = _sequence[0];
				_go = GameObject.Find(_goName);
			}
			
			Component _comp = null;// the component we will work with
			string _compName = string.Empty;
			
			//get the component
			if(_sequence.Count >= 2)
			{
				// Spaces are stripped from component and member names but not from the GameObject
				// name.
				_compName = _sequence[1].Replace(" ", string.Empty);
				
				if(_go != null)
				{
					// if compname doesn't work, or isn't found, try uppercasing the first character
					_comp = TryGetComponent(_go, _compName);
				}
			}
			
			//get the member name
			string _memberName = string.Empty;
			if(_sequence.Count >= 3)
			{
				_memberName = _sequence[2].Replace(" ", string.Empty);
			}
			
			
			if(_go != null)
			{
				//set
				if(isSetter == true)
				{
					if(_sequence.Count == 3)
					{
						// For "Cube.Light.intensity=2", the text handed to the space helpers is
						// "2".
						string _cleanData = parameters.Substring(1).RemoveLeading(' ').RemoveEnding(' ');
						Debug.Log("CleanData: " + _cleanData);
						
						// ToObject gets its target type from GetMemberType, which is null when the
						// component or member is missing.
						object _dataObj = _cleanData.ToObject(new[]{' '}, GetMemberType(_comp, _memberName));
						Debug.Log("DataObj: " + _dataObj);
						
						SetMemberValue(_comp, _memberName, _dataObj);
					}
					else
					{
						Debug.LogError("Can't set value; it is not a field/property!");
					}
				}
					//get
				else
				{
					if(_sequence.Count == 1)
					{
						Debug.Log("gameObject: " + _go, _go);
					}
					if(_sequence.Count == 2 && _comp != null)
					{
						Debug.Log("Component: " + _comp, _comp);
					}
				}
			}
			else
			{
				Debug.LogError("Could not find gameObject: " + _goName);
			}
		}
		
		/// <summary>
		/// Only public members found by the default reflection lookups are set, and a null target
		/// does nothing.
		/// </summary>
		public static void SetMemberValue(Component _target, string _memberName, object _data)
		{
			if(_target != null)
			{
				Type _type = _target.GetType();
				FieldInfo _fieldInfo = _type.GetField(_memberName);
				PropertyInfo _propInfo = _type.GetProperty(_memberName);
				
				if(_fieldInfo != null)
				{
					_fieldInfo.SetValue(_target, _data);
					Debug.Log("Set field \"" + _fieldInfo.Name + "\" to " + _data);
				}
				
				if(_propInfo != null)
				{
					_propInfo.SetValue(_target, _data, null);
					Debug.Log("Setting property \"" + _propInfo.Name + "\" to " + _data);
				}
			}
		}
		
		/// <summary>
		/// Fields are checked before properties, and the result is null when neither is found or
		/// the target is null.
		/// </summary>
		public static object GetMemberValue(Component _target, string _memberName)
		{
			if(_target != null)
			{
				Type _type = _target.GetType();
				FieldInfo _fieldInfo = _type.GetField(_memberName);
				PropertyInfo _propInfo = _type.GetProperty(_memberName);
				
				if(_fieldInfo != null)
				{
					return _fieldInfo.GetValue(_target);
				}
				else if(_propInfo != null)
				{
					return _propInfo.GetValue(_target, null);
				}
			}
			return null;
		}
		
		public static Type GetMemberType(Component _target, string _memberName)
		{
			if(_target != null)
			{
				Type _type = _target.GetType();
				FieldInfo _fieldInfo = _type.GetField(_memberName);
				PropertyInfo _propInfo = _type.GetProperty(_memberName);
				
				if(_fieldInfo != null)
				{
					return _fieldInfo.FieldType;
				}
				else if(_propInfo != null)
				{
					return _propInfo.PropertyType;
				}
			}
			return null;
		}
		
		private static string UppercaseFirst(string s)
		{
			if(string.IsNullOrEmpty(s))
			{
				return string.Empty;
			}
			
			return char.ToUpper(s[0]) + s.Substring(1);
		}
		
		/// <summary>
		/// Tries the name as typed and then with its first letter capitalised, so "light" can still
		/// find a Light component.
		/// </summary>
		private static Component TryGetComponent(GameObject _go, string _compName)
		{
			Component _comp = null;
			if(_go != null)
			{
				_comp = _go.GetComponent(_compName);
				if(_comp == null)
				{
					_compName = UppercaseFirst(_compName);
					_comp = _go.GetComponent(_compName);
				}
			}
			return _comp;
		}
	}
}
