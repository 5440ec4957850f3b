/*
 * Tracks achievement flags and integer stats declared in the inspector, keeping them in
 * dictionaries that are saved to PlayerPrefs, and also to Steam when SteamManager reports
 * initialized. Start builds the dictionaries from the setup arrays and then loads. Without Steam
 * it applies PlayerPrefs, rewrites them and fires onDataLoad at once. With Steam it applies
 * PlayerPrefs and requests current stats, and OnUserStatsReceived then overlays the Steam values,
 * saves locally and fires onDataLoad. Each public setter changes one entry, pushes it to Steam and
 * rewrites all local data.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;
using System.Text;
using Steamworks;
using Solnelix;


public class Achievements : MonoBehaviour {
	/// <summary>
	/// Set by the first Awake only and exposed through Instance.
	/// </summary>
	private static Achievements instance;

	[System.Serializable]
	public struct Achieve
	{
		public string identifier;
		public bool completed;
	}

	[System.Serializable]
	public struct IntStat
	{
		public string identifier;
		public int value;
	}

	/// <summary>
	/// Defines which identifiers exist; they must be unique and non-null, because each is added as
	/// a dictionary key.
	/// </summary>
	public Achieve[] achievementSetup;
	/// <summary>
	/// Holds copies of the structs, so any change must be written back into the dictionary to
	/// stick.
	/// </summary>
	private Dictionary<string, Achieve> achievements;

	public IntStat[] intStatSetup;
	private Dictionary<string, IntStat> intStats;

	[HideInInspector]
	public UnityEvent onDataLoad = new UnityEvent();

	/// <summary>
	/// Kept in a field so the Steam callback object stays referenced while the request is pending.
	/// </summary>
	private Callback<UserStatsReceived_t> onUserStatsReceived;
	private string playerPrefIdentifier = "ACHIEVEMENTS";
	private string intStatPPID = "INTSTAT";

	private void Awake() {
		if (!instance) {
			instance = this;
		}
	}

	private void Start() {
		// The dictionaries must exist before LoadUserData, since LoadFromLocal and the Steam
		// handler read and clear them.
		SetUpAchievements();
		SetUpStats();
		LoadUserData();
	}

	//Load data from either Steam or PlayerPrefs
	private void LoadUserData() {
		if (IsSteamValid) {
			LoadFromSteam();
		} else {
			LoadFromLocal();
			// Saving right after loading rewrites the stored text and drops entries whose
			// identifiers are no longer set up.
			SaveToLocal();
			onDataLoad.Invoke();
		}
	}

	//Load the data that is on the users steam account
	private void LoadFromSteam() {
		if (IsSteamValid) {
			//create a callback to the received response
			onUserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
			// Saved values are applied first, so the dictionaries hold local progress while the
			// request is pending or if no response arrives; onDataLoad fires only from the
			// handler.
			LoadFromLocal();

			bool success = SteamUserStats.RequestCurrentStats();
			if (success) {
				Debug.Log("Loaded Stats and Achievements from Steam");
			}
		}
	}

	//Set the achievements and stats dictionaries to the steam data and 
	//save that data to local
	public void OnUserStatsReceived(UserStatsReceived_t _received) {
		// Steam values replace local ones when the request succeeded. An achievement or stat whose
		// read fails keeps its local value.
		achievements.Clear();
		// Rebuilds from achievementSetup, which LoadFromLocal already filled with saved values, so
		// each entry ends up with either the Steam value or the local one.
		for (int i = 0; i < achievementSetup.Length; i++) {
			bool completed = false;
			if (_received.m_eResult == EResult.k_EResultOK && SteamUserStats.GetAchievement(achievementSetup[i].identifier, out completed)) {
				achievementSetup[i].completed = completed;
			}
			achievements.Add(achievementSetup[i].identifier, achievementSetup[i]);
		}

		intStats.Clear();
		int intstat = 0;
		for (int i = 0; i < intStatSetup.Length; i++) {
			bool success = SteamUserStats.GetStat(intStatSetup[i].identifier, out intstat);
			if (success) {
				intStatSetup[i].value = intstat;
			}
			intStats.Add(intStatSetup[i].identifier, intStatSetup[i]);
		}
		SaveToLocal();
		onDataLoad.Invoke();
	}

	//Check the callback to see if it was succefully stored
	private void OnUserStatsStored(UserStatsStored_t _callback) {
		if (_callback.m_eResult != EResult.k_EResultOK) {
			Debug.Log("CALLBACK RESULT: " + _callback.m_eResult);
		}
	}

	//Get the achievements from the PlayerPrefs system
	private Dictionary<string, bool> GetAchievementsData() {
		Dictionary<string, bool> ach = new Dictionary<string, bool>();
		if (PlayerPrefs.HasKey(playerPrefIdentifier)) {
			string data = PlayerPrefs.GetString(playerPrefIdentifier);
			// The stored text is one identifier:value pair per line. The trailing newline leaves
			// an empty last entry, which fails the two-part check and is skipped; for example
			// "a:True\nb:False\n" yields a=true and b=false.
			string[] entries = data.Split("\n"[0]);
			for (int i = 0; i < entries.Length; i++) {
				string[] values = entries[i].Split(":"[0]);
				// Lines for identifiers not in achievementSetup are dropped, as are lines that do
				// not contain exactly one colon.
				if (values.Length == 2 && IsValidIdentifier(values[0])) {
					bool completed = false;
					// SaveToLocal writes True or False, which TryParse accepts; an unparseable
					// value leaves that achievement at its current value.
					if (bool.TryParse(values[1], out completed)) {	
						ach.Add(values[0], completed);
					}
				}
			}
		}
		return ach;
	}

	//Get the statistics from the PlayerPrefs system
	private Dictionary<string, int> GetStatsData() {
		Dictionary<string, int> stats = new Dictionary<string, int>();
		if (PlayerPrefs.HasKey(intStatPPID)) {
			string data = PlayerPrefs.GetString(intStatPPID);
			string[] entries = data.Split("\n"[0]);
			for (int i = 0; i < entries.Length; i++) {
				string[] values = entries[i].Split(":"[0]);
				// Uses the same line format as achievements, with the value parsed as a signed
				// integer; for example "kills:-3" yields -3.
				if (values.Length == 2 && IsValidStatIdentifier(values[0])) {
					int value = 0;
					if (int.TryParse(values[1], out value)) {	
						stats.Add(values[0], value);
					}
				}
			}
		}
		return stats;
	}

	/// <summary>
	/// Returns the live dictionary, so callers see later updates; changes made through it are not
	/// saved to Steam or PlayerPrefs.
	/// </summary>
	public Dictionary<string, IntStat> IntStats
	{
		get {return this.intStats;}
	}

	private bool IsValidIdentifier(string _identifier) {
		for (int i = 0; i < achievementSetup.Length; i++) {
			if (achievementSetup[i].identifier == _identifier) {
				return true;
			}
		}
		return false;
	}

	private bool IsValidStatIdentifier(string _id) {
		for (int i = 0; i < intStatSetup.Length; i++) {
			if (intStatSetup[i].identifier == _id) {
				return true;
			}
		}
		return false;
	}
	
	//Load the achievements and stats from the PlayerPrefs
	private void LoadFromLocal() {
		Dictionary<string, bool> ach = GetAchievementsData();
		for (int i = 0; i < achievementSetup.Length; i++) {
			// A saved value overrides the setup default, and identifiers missing from storage keep
			// what the array already holds.
			if (ach.ContainsKey(achievementSetup[i].identifier)) {
				achievementSetup[i].completed = ach[achievementSetup[i].identifier];
			}
			// The add-or-replace step lets this run after SetUp and on repeated loads without a
			// duplicate-key exception.
			if (!achievements.ContainsKey(achievementSetup[i].identifier)) {
				achievements.Add(achievementSetup[i].identifier,achievementSetup[i]);
			} else {
				achievements[achievementSetup[i].identifier] = achievementSetup[i];
			}
		}

		Dictionary<string, int> iStats = GetStatsData();
		for (int i = 0; i < intStatSetup.Length; i++) {
			if (iStats.ContainsKey(intStatSetup[i].identifier)) {
				intStatSetup[i].value = iStats[intStatSetup[i].identifier];
			}
			if (!intStats.ContainsKey(intStatSetup[i].identifier)) {
				intStats.Add(intStatSetup[i].identifier,intStatSetup[i]);
			} else {
				intStats[intStatSetup[i].identifier] = intStatSetup[i];
			}
		}
	}

	private void SetUpAchievements() {
		achievements = new Dictionary<string, Achieve>();
		for (int i = 0; i < achievementSetup.Length; i++) {
			achievements.Add(achievementSetup[i].identifier, achievementSetup[i]);
		}
	}

	private void SetUpStats() {
		intStats = new Dictionary<string, IntStat>();
		for (int i = 0; i < intStatSetup.Length; i++) {
			intStats.Add(intStatSetup[i].identifier, intStatSetup[i]);
		}
	}

	//Save the completed status of an achievement to steam
	private void SaveAchieveToSteam(string _identifier, bool _completed) {
		if (IsSteamValid) {
			if (_completed) {
				SteamUserStats.SetAchievement(_identifier);
			} else {
				SteamUserStats.ClearAchievement(_identifier);
			}
			
			// Each change is uploaded right away with its own StoreStats call.
			SteamUserStats.StoreStats();	
		}
	}

	//Save a int value to steam stat
	private void SaveStatToSteam(string _id, int _value) {
		if (IsSteamValid) {
			bool success = SteamUserStats.SetStat(_id, _value);
			SteamUserStats.StoreStats();	
		}
	}

	//Save the achievements and statistics to the player prefs system
	private void SaveToLocal() {
		StringBuilder saveData = new StringBuilder();
		foreach (KeyValuePair<string, Achieve> entry in achievements)
		{
			// Booleans concatenate as True or False, which matches what GetAchievementsData parses
			// back.
			saveData.Append(entry.Key + ":" + entry.Value.completed + "\n");
		}
		PlayerPrefs.SetString(playerPrefIdentifier, saveData.ToString());

		saveData = new StringBuilder();
		foreach (KeyValuePair<string, IntStat> entry in intStats)
		{
			saveData.Append(entry.Key + ":" + entry.Value.value + "\n");
		}
		PlayerPrefs.SetString(intStatPPID, saveData.ToString());		

		PlayerPrefs.Save();
	}

	//Sets an achievement to completed
	public void CompleteAchievement(string _identifier) {
		// An unknown identifier is only logged, and nothing is saved.
		if (achievements.ContainsKey(_identifier)) {
			// The entry is copied, changed and reassigned, because indexing a dictionary of
			// structs returns a copy.
			Achieve ach = achievements[_identifier];
			ach.completed = true;
			achievements[_identifier] = ach;
			SaveAchieveToSteam(_identifier, true);
			SaveToLocal();
		} else {
			Debug.Log("Achievement: " + _identifier + " does not exist!");
		}
	}

	//Clears and sets an achievement to not completed
	public void ClearAchievement(string _identifier) {
		if (achievements.ContainsKey(_identifier)) {
			Achieve ach = achievements[_identifier];
			ach.completed = false;
			achievements[_identifier] = ach;
			SaveAchieveToSteam(_identifier, false);
			SaveToLocal();
		} else {
			Debug.Log("Achievement: " + _identifier + " does not exist!");
		}
	}

	public static Achievements Instance
	{
		get {return instance;}
	}

	//Clear all achievements
	public void ClearAchievements() {
		// The keys are copied first, so ClearAchievement can write into the dictionary without
		// altering the collection being enumerated.
		List<string> ids = new List<string>(achievements.Keys);
		foreach (string i in ids) {
			this.ClearAchievement(i);
		}
	}

	//Clear a single statistic
	public void ClearStat(string _identifier) {
		if (intStats.ContainsKey(_identifier)) {
			IntStat ach = intStats[_identifier];
			ach.value = 0;
			intStats[_identifier] = ach;
			SaveStatToSteam(_identifier, 0);
			SaveToLocal();
		} else {
			Debug.Log("Stat: " + _identifier + " does not exist!");
		}
	}

	//Clear all statistics
	public void ClearStats() {
		List<string> ids = new List<string>(intStats.Keys);
		foreach (string i in ids) {
			this.ClearStat(i);
		}
	}

	//update a boolean stat
	public void UpdateBoolStat(string _id, bool _value) {
		// Only true has an effect: it writes 1, while false returns without writing, so a set flag
		// stays at 1 until ClearStat.
		int value = (_value) ? 1 : 0;
		if (value > 0) {
			this.UpdateStat(_id, value);
		}
	}

	//Set an intstat to a actual amount
	public void UpdateStat(string _id, int _value) {
		// Sets an absolute value, not an increment; calling with 5 on a stat at 3 leaves it at 5.
		if (intStats.ContainsKey(_id)) {
			IntStat stat = intStats[_id];
			stat.value = _value;
			intStats[_id] = stat;
			SaveStatToSteam(_id, _value);
			SaveToLocal();
		} else {
			Debug.Log("Int Stat: " + _id + " does not exist!");
		}
	}

	public int GetIntStat(string _id) {
		if (intStats.ContainsKey(_id)) {
			return intStats[_id].value;
		}

		// An unknown identifier reads as 0, the same as a stat stored at 0.
		return 0;
	}

	private bool IsSteamValid {
		// When this is false, data is kept only in PlayerPrefs.
		get {return SteamManager.Initialized;}
	}
}
