/*
 * Each frame, sets this object's AudioSource pitch to its pitch at Awake times the game's time
 * scale, so a start pitch of 1.2 at half speed plays at 0.6.
 */
using UnityEngine;

/// <summary>
/// Adjust the pitch of an AudioSource based on Time.timeScale.
/// </summary>
public class PitchTimeController : MonoBehaviour {
	AudioSource source;
	float startPitch = 1;

	void Awake()
	{
		source = GetComponent<AudioSource>();
		if (source != null)
		{
			startPitch = source.pitch;
		}
	}

	void Update()
	{
		if (source != null)
		{
			source.pitch = startPitch * TimeScale;
		}
	}

	public float TimeScale
	{
		get
		{
			// A paused game returns 1, which keeps the start pitch rather than dropping it to
			// zero.
			if (Mathf.Approximately (Time.timeScale, 0))
			{
				return 1;
			}
			
			if (Cutscene.current != null && Cutscene.current.Skipping)
			{
				return 1;
			}
			
			return Time.timeScale;
		}
	}
}
