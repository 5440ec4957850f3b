/*
 * Keeps one background music track playing from an AudioLibrary, fades sources in and out with
 * coroutines, and holds a queue of libraries to play next. Awake publishes this instance through
 * the static Instance. When a track is already current, starting another goes through CoChangeBGM,
 * which fades the current source out over a second, stops and destroys it, then starts the new
 * library and fades it in. The current library and the queue are saved, and OnPostLoad resumes one
 * of them when loading from a slot.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solnelix.Saving;
using Game;

public class BackgroundMusicManager : GameBehaviour
{
	[GameSaveAttribute]
	private AudioLibrary	currentAudLib;
	private AudioLibrary	queuedAudLib;
	private AudioSource		prevAudioSource;
	private AudioSource		currentAudioSource;
	private LevelAudio		currentLevelAudio;

	[GameSaveAttribute]
	private List<AudioLibrary>	musicQueue				= new List<AudioLibrary>();

	private static BackgroundMusicManager bgm;

	protected override void Awake ()
	{
		base.Awake();

		AudioListener.pause = false;
		bgm = this;
	}


	public override void OnPostLoad()
	{
		base.OnPostLoad();

		// The source is not saved, so a restored currentAudLib with a null source sends StartBGM
		// down the change path; its fade-out and stop then do nothing before the new track starts.
		if (currentAudLib != null && LoadLevel.LoadingFromSlot)
		{
			if (musicQueue != null && musicQueue.Count > 0)
			{
				PlayNextInQueue(0.5f);
			}
			else if(currentAudLib != null)
			{
				StartBGM(currentAudLib);
			}
		}
		
	}

	#region Background Music
	public void StartBGM(AudioLibrary _audLib)
	{
		StartBGM(_audLib, 5.0f, 0);	
	}
	/// <summary>
	/// With a track already current and a positive _fadeTime, CoChangeBGM's fixed one-second fades
	/// are used instead; with 0, the old track stops at once and the new one jumps straight to
	/// library volume because FadeBGMIn skips its loop.
	/// </summary>
	public void StartBGM(AudioLibrary _AudLib, float _fadeTime = 5.0f, float _startVol = 0.0f)
	{
		if (currentAudLib == null)
			FadeBGMIn(_AudLib, _fadeTime, _startVol);
		else
		{
			if (_fadeTime > 0)
				StartCoroutine(CoChangeBGM(_AudLib, 1.0f));
			else
			{
				StopBGM();
				FadeBGMIn(_AudLib, _fadeTime, _startVol);
			}
				
		}
	}

	public void ChangeBGM(AudioLibrary _audLib, float _fadeTime = 5.0f, float _startVol = 0f)
	{
		if (_audLib != null)
		{
			if (musicQueue != null)
				musicQueue.Clear();
			// Clearing the queue first keeps queued tracks from following this change.
			StartCoroutine(CoChangeBGM(_audLib, 1.0f));
		}
	}

	public void Crossfade(AudioLibrary _audLib, float _time)
	{
		float currentClipPosition	= currentAudioSource != null ? currentAudioSource.time : 0f;
		// StartCoroutine runs each coroutine up to its first yield, so FadeBGMOut captures the old
		// source before StartAndFade replaces currentAudioSource, and the time set below lands on
		// the new source.
		StartCoroutine(FadeBGMOut(_time));

		FadeBGMIn(_audLib, _time, 0);

		currentAudioSource.time		= currentClipPosition;	//effectively syncs the background music
	}

	public void FadeBGMIn(AudioLibrary _audLib, float _time, float _startVolume)
	{
		if (_audLib != null)
		{
			StartCoroutine(StartAndFade(_audLib, _time, _startVolume));
		}
	}

	IEnumerator StartAndFade(AudioLibrary _audLib, float _fadeTime = 1.0f, float _initialVolume = 1)
	{
		// Kept so that FadeBGMIn can restore currentAudLib if StopBGM clears it during the fade.
		queuedAudLib			= _audLib;
		currentAudioSource		= queuedAudLib.PlayClip(transform.position);
		currentAudioSource.transform.parent = transform;

		currentAudLib			= queuedAudLib;
		yield return StartCoroutine(FadeBGMIn(_fadeTime, _initialVolume));
		queuedAudLib			= null;
	}

	IEnumerator CoChangeBGM(AudioLibrary _audLib, float _fadeInTime = 1.0f)
	{
		yield return StartCoroutine(FadeAndStop(true));

		if (_audLib != null)
		{
			yield return StartCoroutine(StartAndFade(_audLib, _fadeInTime, 0));
		}
	}

	public void StopBGM(bool _destroySource = true)
	{
		if(currentAudioSource != null)
		{
			currentAudioSource.Stop();

			if(_destroySource)
				Destroy(currentAudioSource.gameObject);
			// Clearing currentAudLib makes the next StartBGM a first start that uses its own fade
			// time.
			currentAudioSource		= null;
			currentAudLib			= null;
		}
	}
	
	public void FadeOutBGM(bool _stopBGM = false)
	{
		StartCoroutine(FadeAndStop(_stopBGM));
	}

	public void FadeOutBGM(float fadeTime)
	{
		StartCoroutine(FadeBGMOut(fadeTime));
	}

	IEnumerator FadeAndStop(bool _stopBGM)
	{
		yield return StartCoroutine(FadeBGMOut(1));

		if(_stopBGM)
			StopBGM(true);
	}


	IEnumerator FadeBGMOut(float _time = 1.0f)
	{
		if(currentAudioSource != null)
		{
			// Fading the captured source keeps the fade on it even if currentAudioSource is
			// replaced mid-fade; the source is silenced, not stopped.
			AudioSource sourceToFade	= currentAudioSource;

			float t						= 0;
			float speed					= 1 / _time;
			float startingVolume		= currentAudioSource.volume;

			while(t < 1)
			{
				t						+= Time.deltaTime * speed;

				if(sourceToFade == null)	//while we are lerping this is less likely to occur
					break;

				sourceToFade.volume		= Mathf.Lerp(startingVolume, 0, t);
				yield return null;
			}

			if(sourceToFade != null)		//we still should make sure it ends at the correct value
				sourceToFade.volume		= 0;
		}
	}
	
	IEnumerator FadeBGMIn(float _time = 1.0f, float _initialVolume = 1)
	{
		float t 				= 0;
		float startingVolume 	= _initialVolume;
		float speed 			= 1 / _time;

		if(currentAudioSource == null || currentAudLib == null)
			yield break;

		currentAudioSource.volume = startingVolume;

		if (_time > 0)
		{
			while (t < 1)
			{
				t					+= Time.deltaTime * speed;

				if(currentAudioSource == null)
					break;

				if (currentAudLib == null)
					currentAudLib = queuedAudLib;

				if(currentAudLib != null)
					currentAudioSource.volume = Mathf.Lerp(startingVolume, currentAudLib.volume, t);
				yield return null;
			}
		}


		if (currentAudioSource != null && currentAudLib != null)	//make sure we end in the correct position, bypassing any script execution ordering
		{
			currentAudioSource.volume = currentAudLib.volume;

			if (CurrentLevelAudio != null)
			{
				CurrentLevelAudio.backgroundMusicLibrary		= currentAudLib;
			}
		}

	}
	#endregion

	#region Background Music Queue
	void JumpToFrontOfQueue(AudioLibrary _audLib)
	{
		if (musicQueue != null)
			musicQueue.Insert(0, _audLib);
	}

	void MoveQueueUp()
	{
		if (musicQueue != null && musicQueue.Count > 0)
			musicQueue.RemoveAt(0);
	}

	public void AddMusicToQueue(AudioLibrary _audioLibrary)
	{
		musicQueue.Add(_audioLibrary);
	}

	public void PlayNextInQueue(float _fadeTime, float _startVol = 0.0f)
	{
		if (NextInQueue != null)
		{
			StartBGM(NextInQueue, _fadeTime, _startVol);
			// The head is removed at once, even when StartBGM has only scheduled the change.
			MoveQueueUp();
		}
		else
		{
			Debug.LogError("No audio library found in music queue");
		}
	}

	public AudioLibrary NextInQueue
	{
		get
		{
			if (musicQueue == null)
				return null;
			else
			{
				if (musicQueue.Count < 1)
					return null;
				else
					return musicQueue[0];
			}
		}
	}

	#endregion

	public static BackgroundMusicManager Instance
	{
		get
		{
			return bgm;
		}
	}

	public AudioLibrary CurrentSong
	{
		get
		{
			return currentAudLib;
		}
	}

	/// <summary>
	/// CurrentSong.name is AudioLibrary's own inspector name field, which hides the component's
	/// object name.
	/// </summary>
	public string CurrentSongNameRef
	{
		get
		{
			if (CurrentSong == null)
				return string.Empty;

			return CurrentSong.name;
		}
	}

	public LevelAudio CurrentLevelAudio
	{
		get
		{
			return currentLevelAudio;
		}
		set
		{
			currentLevelAudio = value;
		}
	}

	public AudioSource CurrentMusicAudSource
	{
		get
		{
			return currentAudioSource;
		}
	}
}
