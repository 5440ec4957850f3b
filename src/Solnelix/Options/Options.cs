/*
 * Keeps the game's option categories as public static fields and stores each one as JSON in
 * PlayerPrefs under "OPTIONS:" plus the category name. Categories finds them by reflection, so any
 * new public static field whose type derives from OptionsCategory is saved and loaded
 * automatically. Loading overwrites each category in place and then reports every field-backed
 * option to the registered listeners. Listeners match on the category instance and the option
 * name.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using Solnelix.Reflection;

using Object = UnityEngine.Object;

namespace Solnelix.Options{
	public class Options{
		private const string keyPrefix = "OPTIONS:";

		public static GraphicsOptions gfx = new GraphicsOptions();
		public static GameplayOptions gameplay = new GameplayOptions();
		public static AudioOptions audio = new AudioOptions();
		public static InputOptions input = new InputOptions();
		public static MiscOptions misc = new MiscOptions();

		public static UnityEvent onLoad = new UnityEvent();
		public static UnityEvent onSave = new UnityEvent();
		public static UnityEvent onRevert = new UnityEvent();

		/// <summary>
		/// Writes every category, then PlayerPrefs.Save flushes them to storage before needsSaved
		/// is cleared and onSave fires.
		/// </summary>
		public static void Save(){
			Categories.ForEach(x => SaveCategoryJSON(x));

			PlayerPrefs.Save();

			GraphicsOptions.needsSaved = false;

			onSave.Invoke();
		}

		public static void Load(){
			Debug.Log("Loaded options");
			Categories.ForEach(x => LoadCategoryJSON(x));

			onLoad.Invoke();
		}

		/// <summary>
		/// Reloads the stored values over any unsaved edits, fires onRevert, then saves the
		/// reloaded values back.
		/// </summary>
		public static void Revert(){
			Debug.Log("Loading options");
			Categories.ForEach(x => LoadCategoryJSON(x));

			onRevert.Invoke();

			Save();
			Debug.Log("Loaded options");
		}

		public static void LoadCategoryJSON(OptionsCategory _category){
			// allowBreakPreset is raised only while this category loads and is lowered afterwards.
			GraphicsOptions.allowBreakPreset++;

			string json = PlayerPrefs.GetString(keyPrefix + _category.CategoryName);
			JsonUtility.FromJsonOverwrite(json, _category);

			// Only options backed by fields notify listeners; property-backed options are skipped.
			foreach(string option in _category.OptionNames)
				if(_category.GetOptionMember(option) is FieldInfo)
					OnOptionChanged(option, _category.GetOptionValue(option), _category);

			GraphicsOptions.allowBreakPreset--;
		}

		public static void SaveCategoryJSON(OptionsCategory _category){
			string json = JsonUtility.ToJson(_category);
			PlayerPrefs.SetString(keyPrefix + _category.CategoryName, json);
		}

		/// <summary>
		/// Rebuilt by reflection on every access, so each call gives a new list.
		/// </summary>
		public static List<OptionsCategory> Categories{
			get{
				List<OptionsCategory> categories = new List<OptionsCategory>();
				FieldInfo[] fields = typeof(Options).GetFields(BindingFlags.Static | BindingFlags.Public);

				fields.ForEach(x => {
					if(x.FieldType.IsSubclassOf(typeof(OptionsCategory)))
						categories.Add(x.GetValue(null) as OptionsCategory);
				});

				return categories;
			}
		}

		/// <summary>
		/// Gives null when no category has that name.
		/// </summary>
		public static OptionsCategory GetCategory(string _categoryName){
			return Categories.Find(x => x.CategoryName == _categoryName);
		}

		private static List<OptionChangedEvent> listeners = new List<OptionChangedEvent>();
		public static void AddListeners(object _listener, MethodInfo[] _methods){
			if(_listener is null)
				return;

			CleanListeners();

			foreach(MethodInfo method in _methods){
				if(method is null)
					continue;
				
				OptionEventAttribute attribute = method.GetCustomAttribute<OptionEventAttribute>(_inherit: true);
				if(attribute is null)
					continue;

				OptionChangedEvent opEvent = new OptionChangedEvent();
				opEvent.listener = _listener;
				opEvent.category = attribute.category;
				opEvent.option = attribute.optionName;
				// The method is invoked by reflection with the new value as its only argument, so
				// a tagged method must take exactly one parameter.
				opEvent.onChanged = o => method.Invoke(_listener, new object[]{o});

				listeners.Add(opEvent);
			}
		}

		public static void AddListeners(object _listener, string _category, string _optionName, Action<object> _onChanged){
			if(listeners is null)
				return;
			
			CleanListeners();

			OptionChangedEvent opEvent = new OptionChangedEvent();
			opEvent.listener = _listener;
			// The category is looked up by name; an unknown name leaves it null, so this listener
			// never matches a loaded category.
			opEvent.category = GetCategory(_category);
			opEvent.option = _optionName;
			opEvent.onChanged = _onChanged;

			listeners.Add(opEvent);
		}

		/// <summary>
		/// Calls every listener registered for this exact category instance and option name,
		/// duplicates included.
		/// </summary>
		public static void OnOptionChanged(string _optionName, object _value, OptionsCategory _category){
			if(listeners is null)
				return;

			CleanListeners();

			listeners.ForEach(listener => {
				if(listener.category != _category)
					return;
				if(listener.option != _optionName)
					return;

				listener.onChanged(_value);
			});

		}

		public static void CleanListeners(){
			if(listeners is null)
				return;

			// Runs before each registration and each dispatch, removing entries whose listener
			// reference is null.
			listeners.RemoveAll(x => x is null || x.listener is null);
		}

	}
}
