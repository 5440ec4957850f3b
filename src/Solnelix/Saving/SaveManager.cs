/*
 * Manages save slots stored as JSON text files under the persistent data path. A save writes one
 * object with SLOTINFO first, then LEVELDATA and PREFABDATA. Loading reads the whole file and
 * hands it to GameLoad, while slot listings read only the SLOTINFO head. Slot names are file names
 * without the .txt extension, and the most recent slot is chosen by file write time.
 * IsSavingAllowed gathers the game-state conditions under which a save may start.
 */
using System;
using UnityEngine;
using System.IO;
using System.Xml.Serialization;
using System.Security.Cryptography;
using System.Collections;
using System.Collections.Generic;
using Solnelix.Saving;

namespace Solnelix.Saving
{
public static class SaveManager
{
	public const int maxSaveSlots = 25;
	public const int autosaveLimit = 4;
	/// <summary>
	/// MostRecentCheckpointSlot recognises autosaves by their save name containing this localised
	/// term.
	/// </summary>
	public static string autosavePrefix
	{
		get
		{
			return LocaliseUtil.GetTerm("menus/saving/autosave", false);
		}
	}
	
	public static string folderPath = Application.persistentDataPath + "/Slots";
	public static string slotPath = folderPath + "/";
	
	public static string lastSlotLoaded = string.Empty;
	public static string lastSlotSaved = string.Empty;
	/// <summary>
	/// The whole load runs synchronously before the coroutine ends, so the coroutine form does not
	/// spread it over frames.
	/// </summary>
	public static IEnumerator LoadGameFromSlotCo(string _slotName)
	{
		LoadGameFromSlot(_slotName);
		yield break;
	}
	
	public static JSONObject GetRawSlotData(string _slotName)
	{
		string path = GetSlotPath(_slotName);
		
		if (DoesSlotExist(_slotName))
		{
			// Parses the whole file, unlike GetSlotJSON.
			return new JSONObject(File.ReadAllText(path));
		}
		return null;
	}
	
	public static string GetSlotPath(string _slotName)
	{
		return slotPath + _slotName + ".txt";
	}
	
	public static bool DoesSlotExist(string _slotFileName)
	{
		return File.Exists(GetSlotPath(_slotFileName));
	}
	
	public static void LoadGameFromSlot(string _slotName)
	{
		lastSlotLoaded = _slotName;
		// A missing slot gives null data, which is passed to GameLoad as is.
		JSONObject jsonData = GetRawSlotData(_slotName);	
		GameLoad.JSONToLevel(jsonData);
	}
	public static void SaveGameToSlot(string _filename, string _saveName, bool _isAutosave = false, bool _pretty = true)
	{
		lastSlotSaved = _filename;
		
		PlayTimer playTimer = Singleton.GetSingletonOfType<PlayTimer>();
		string gameTime = string.Empty;
		if (playTimer)
		{
			PlayTime time = playTimer.PlayTime;
			// Pads hours to three characters and minutes to two so the strings line up; 5 hours 3
			// minutes becomes "  5h  3m".
			string preOffsetHours = time.HoursPlayed < 100 ? time.HoursPlayed < 10 ? "  " : " " : string.Empty;
			string preOffsetMinutes = time.HourMinutesPlayed < 10 ? " " : string.Empty;
			gameTime = preOffsetHours + time.HoursPlayed + "h " + preOffsetMinutes + time.HourMinutesPlayed + "m";
		}
		
		JSONObject slotInfo = SlotInfoToJSON(_saveName, DateTime.Now.ToLocalTime(), gameTime, _isAutosave);
		JSONObject output = new JSONObject(JSONObject.Type.OBJECT);
		
		// GetLevelData may reuse the LEVELDATA of the existing file with this name, so it must run
		// before the file is overwritten below.
		JSONObject levelData = GetLevelData(_filename);
		JSONObject prefabData = GameSave.Prefabs2JSON();
		
		// SLOTINFO is added first because GetSlotJSON needs to find it before the LEVELDATA key.
		output.AddField("SLOTINFO", slotInfo);
		output.AddField("LEVELDATA", levelData);
		output.AddField("PREFABDATA", prefabData);
		
		if (string.IsNullOrEmpty(_filename))
		{
			Debug.LogError("Save file name was blank somehow?! Saving anyway");
		}
		
		// Overwrites any existing file; with a blank name the file is just .txt in the slot
		// folder.
		File.WriteAllText(slotPath + _filename + ".txt", output.Print(_pretty));
	}
	
	public static SlotInfo GetSlotInfo(string _slotFileName)
	{
		SlotInfo slot = new SlotInfo();
		
		if (DoesSlotExist(_slotFileName))
		{
	
			JSONObject slotInfo = GetSlotJSON(_slotFileName);
			if (slotInfo != null)
			{
				slot.FromJSON(slotInfo);
				slot.exists = true;
				return slot;
			}
		}
		
		slot.exists = false;
		return slot;
	}
	
	public static JSONObject GetSlotJSON(string _slotFileName)
	{
		string path = GetSlotPath(_slotFileName);
		
		// Reads only the head of the file, up to 500 characters, so listing slots avoids parsing
		// whole saves. This relies on SLOTINFO being written first, before LEVELDATA.
		using (var streamReader = new StreamReader(path))
		{
			string output = string.Empty;
			// Characters are read one at a time and the search repeats after each, so the 500
			// limit also caps that work. A head longer than that returns null.
			while(!streamReader.EndOfStream && output.Length < 500)
			{
				output += (char)streamReader.Read();
				if (output.Contains("LEVELDATA"))
				{
					// The text now ends in the LEVELDATA key; its last character is replaced by a
					// closing brace, so ..."LEVELDATA becomes ..."LEVELDAT}, and that is parsed to
					// pull out SLOTINFO.
					string prettyPrintHack = output.Substring(0, output.Length-1) + "}";
					JSONObject jsonData = new JSONObject(prettyPrintHack);
					
					if (jsonData.str != string.Empty && jsonData.HasField("SLOTINFO"))
					{
						return jsonData["SLOTINFO"];
					}
				}
			}
		}
			
		return null;
	}
	
	public static JSONObject SlotInfoToJSON(
		string _slotName, DateTime _date, string _gameTime, bool _autosave)
	{
		// Formats hours:minutes, two spaces, then day-month-two-digit-year, bracketed with a space
		// only after the opening bracket.
		string slotDate = " [ " + _date.ToString("HH:mm  dd-MM-yy") + "]";
		
		// The SlotInfo constructor fills missionIndex from the loaded mission.
		SlotInfo saveFile = new SlotInfo(_slotName, slotDate, _gameTime, _autosave);
		saveFile.exists = true;
		return saveFile.ToJSON();
	}
	
	
	/// <summary>
	/// Always returns true. Creates the folder if it is missing, then keeps only .txt files, cut
	/// down to bare names and sorted.
	/// </summary>
	public static bool GetSlotNames(out List<string> _saveNames)
	{
		_saveNames = new List<string>();
		if (!Directory.Exists(folderPath))
		{
			Debug.LogWarning("Save data path not found. Creating it at: " + folderPath);
			Directory.CreateDirectory(folderPath);
		}
		
		_saveNames = Directory.GetFiles(folderPath).ToList();
		for (int i = 0; i < _saveNames.Count; ++i)
		{
			if (Path.GetExtension(_saveNames[i]) != ".txt")
			{
				_saveNames.RemoveAt(i);
				--i;
				continue;
			}
			_saveNames[i] = Path.GetFileNameWithoutExtension(_saveNames[i]);
		}
		_saveNames.Sort();
		return true;
	}
	
	public static void DeleteSlot(string _slotName)
	{
		// Builds the same path as GetSlotPath and also removes a matching .meta file, the kind
		// Unity creates beside assets.
		string path = folderPath + "/" + _slotName + ".txt";
		if (File.Exists(path))
		{
			File.Delete(path);
		}
		
		string metaPath = path + ".meta";
		if (File.Exists(metaPath))
		{
			File.Delete(metaPath);
		}
	}
	
	/// <summary>
	/// Falls back in order: fresh level data, then the LEVELDATA already saved in this slot, then
	/// an empty object, so a save always has a LEVELDATA field.
	/// </summary>
	private static JSONObject GetLevelData(string _filename)
	{
		JSONObject levelData = GameSave.LevelToJSON(true);
		
		if (levelData == null)
		{
			Debug.Log("Attempting to use previous LEVELDATA");
			JSONObject previousSlotData = SaveManager.GetRawSlotData(_filename);
			if (previousSlotData != null && previousSlotData.HasField("LEVELDATA"))
			{
				Debug.Log("LEVELDATA found; reusing");
				levelData = previousSlotData["LEVELDATA"];
			}
		}
		
		if (levelData == null)
		{
			Debug.Log("LEVELDATA not found, generating new object");
			levelData = new JSONObject(JSONObject.Type.OBJECT);
		}
		
		return levelData;
	}
	
	public static string MostRecentSaveSlot
	{
		get
		{		
			return GetMostRecentSlotIndexWhere(x => true);
		}
	}
	
	public static string MostRecentCheckpointSlot
	{
		get
		{
			if (CampaignProgress.Instance == null || CampaignProgress.Instance.LoadedMission == null)
			{
				return string.Empty;
			}
			// Checkpoints are autosaves made in the mission that is currently loaded.
			return GetMostRecentSlotIndexWhere(x => x.saveName.Contains(autosavePrefix) && CampaignProgress.Instance.LoadedMission.missionIndex == x.missionIndex);
		}
	}
	
	/// <summary>
	/// Compares file write times in ticks, not the saved date text. Slots whose head can't be read
	/// are skipped, and an empty string is returned when nothing matches.
	/// </summary>
	private static string GetMostRecentSlotIndexWhere(Predicate<SlotInfo> _condition)
	{
		List<string> slotNames;
		GetSlotNames(out slotNames);
		
		string mostRecentSlot = string.Empty;
		ulong slotWriteTime = 0;
		ulong newestTime = 0;
		string tempSaveName = string.Empty;
		
		for (int i = 0; i < slotNames.Count; ++i)
		{
			tempSaveName = slotNames[i];
			SlotInfo slot = GetSlotInfo(tempSaveName);
			if (!slot.exists)
			{
				continue;
			}
			
			if (!_condition(slot))
			{
				continue;
			}
			
			string slotPath = GetSlotPath(tempSaveName);
			slotWriteTime = (ulong)File.GetLastWriteTime(slotPath).Ticks;
			
			if (slotWriteTime > newestTime)
			{
				newestTime = slotWriteTime;
				mostRecentSlot = tempSaveName;
			}
		}
		
		return mostRecentSlot;
	}
	
	/// <summary>
	/// Tries up to 1001 GUIDs; if every one already exists, the last is returned anyway.
	/// </summary>
	public static string GenerateSaveFileName()
	{
		int attempts = 0;
		string filename = Guid.NewGuid().ToString();
		while (DoesSlotExist(filename) && attempts < 1000)
		{
			filename = Guid.NewGuid().ToString();
			++attempts;
		}
		return filename;
	}
	
	/// <summary>
	/// Saving needs the Alien turn, no one acting, and no loading, initialisation, cutscene or fade
	/// in progress. A missing FadePanel or TurnManager instance does not block it.
	/// </summary>
	public static bool IsSavingAllowed
	{
		get
		{
			if (LoadLevel.LoadingFromMenu || LoadLevel.LoadingFromSlot)
			{
				return false;	
			}
			if (InitialisationManager.Initialising)
			{
				return false;
			}
			if (TurnManager.IsSomeoneDoingSomething)
			{
				return false;
			}
			if (CutsceneManager.Instance.CutscenePlaying)
			{
				return false;
			}
			if (FadePanel.Instance && FadePanel.Instance.IsFading)
			{
				return false;
			}
			if (TurnManager.Instance && TurnManager.Instance.CurrentTurn != TurnManager.TurnType.Alien)
			{
				return false;
			}
			return true;
		}
	}
}
}
