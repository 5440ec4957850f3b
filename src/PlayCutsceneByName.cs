using UnityEngine;

/// <summary>
/// Play cutscene via name instead of index. Manager must be initialized before   
/// calling functions tied to this class.
/// </summary>
public class PlayCutsceneByName : MonoBehaviour
{
    void Start () 
	{
		
	}
	
	void Update () 
	{
		
	}

	/// <summary>
	/// Play cutscene via name, called from events
	/// </summary>
	public void PlayCutscene(string _CutsceneName)
	{
		// Every cutscene with a matching name is queued, not only the first.
		if(CutsceneManager.Instance != null && CutsceneManager.Instance.AllLevelCutscenes.Count > 0)
		{
			foreach(Cutscene _cutscene in CutsceneManager.Instance.AllLevelCutscenes)
			{
				if(_cutscene.CutsceneName == _CutsceneName)
				{
					_cutscene.QueueCutscene();
				}
			}
		}
	}
}
