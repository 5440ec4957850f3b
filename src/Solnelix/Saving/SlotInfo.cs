/*
 * Holds the metadata shown for a save slot. The GameSave fields are written into SLOTINFO, while
 * exists is not saved and is set by whoever builds the object.
 */
using UnityEngine;
using Solnelix.Saving;

namespace Solnelix.Saving
{
public class SlotInfo
{
	[GameSave]
	public int missionIndex;
	[GameSave]
	public bool isAutosave;
	public bool exists;
	[GameSave]
	public string saveName = string.Empty;
	[GameSave]
	public string saveDate = string.Empty;
	[GameSave]
	public string gameTime = string.Empty;
	
	public SlotInfo() {}
	
	public SlotInfo(string _saveName, string _saveDate, string _gameTime, bool _autoSave)
	{
		saveName = _saveName;
		saveDate = _saveDate;
		gameTime = _gameTime;
		isAutosave = _autoSave;
		// -1 marks a save made with no loaded mission.
		missionIndex = -1;
		
		if (CampaignProgress.Instance != null)
		{
			Mission mission = CampaignProgress.Instance.LoadedMission;
			if (mission != null)
			{
				missionIndex = mission.missionIndex;
			}
		}
		
		exists = false;
	}
}
}
