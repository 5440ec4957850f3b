/*
 * Plays clips from an AudioLibrary at this object's position, keeps the resulting source as a
 * child, and each frame eases its volume toward a target chosen from the fog-of-war state of the
 * object's grid tile. Update runs UpdateVolume first, which sets the target and records when the
 * state changed, then PlayNextClipTest, which starts another clip after a wait once no source
 * exists. Blackout targets zero, shroud half the library volume with an optional low-pass filter,
 * and visible the full library volume. The saved isPlaying flag lets OnPostLoad restart playback
 * after a load.
 */
using UnityEngine;
using Solnelix;
using AdvancedInspector;

[RequireComponent(typeof(GridObject))]
[AdvancedInspector(false)]
public class AudioPlayer : GameBehaviour
{
	[Inspect(), DescriptorAttribute("Library", "The library of clips to play."), SerializeField]
	private AudioLibrary		library;

	[Inspect(), DescriptorAttribute("Play On Game Start", "Should the audio play when the game begins?"), SerializeField]
	private bool				playOnGameStart;

	[Inspect(), DescriptorAttribute("Play On Awake", "Should the audio play when this object awakens?"), SerializeField]
	private bool				playOnAwake;

	[Inspect(), DescriptorAttribute("Loop", "Should the audio loop?"), SerializeField]
	private bool				loop;

	/// <summary>
	/// Each string names one of the bool methods at the end of the class, which is the condition
	/// for showing the field; the play-through options depend on loop being off.
	/// </summary>
	[Inspect("NotLoopingAudio"), DescriptorAttribute("Play Through Library", "Should the audio play through all the library clips?"), SerializeField]
	private bool				playThroughLibrary;
	
	[Inspect("PlayThroughLibrary"), DescriptorAttribute("Random Wait Time", "Should there be a random wait time between clips?"), SerializeField]
	private bool				randomWaitTime;

	[Inspect("NotRandomWaitTimes"), DescriptorAttribute("Wait Time", "How long to wait between playing clips?"), SerializeField]
	private float				waitTime;

	[Inspect("RandomWaitTimes"), DescriptorAttribute("Minimum Wait Time", "Lower limit for minimum time between clips, in seconds."), SerializeField]
	private float				minWaitTime;

	[Inspect("RandomWaitTimes"), DescriptorAttribute("Maximum Wait Time", "Upper limit for minimum time between clips, in seconds."), SerializeField]
	private float				maxWaitTime = 1;


	[Inspect(), DescriptorAttribute("Ignore Blackout", "Should the audio play through blackout?"), SerializeField]
	private bool				ignoreBlackout;

	[Inspect(), DescriptorAttribute("Ignore Shroud", "Should the audio play through shroud?"), SerializeField]
	private bool				ignoreShroud;

	[Inspect(), DescriptorAttribute("Use Low Pass", "Should the audio make use of a low-pass filter in shroud?"), SerializeField]
	private bool				useLowPass				= true;

	[Inspect(), DescriptorAttribute("Transition Delay", "Number of seconds to wait before performing a volume transition."), SerializeField]
	private float				transitionDelay			= 0;

	/// <summary>
	/// Target that the volume moves toward; set by the three Settings methods and left as it was
	/// when the current state is ignored.
	/// </summary>
	private float				desiredVolume;
	private GridObject			gridObject;
	private AudioSource			audSource;
	private AudioLowPassFilter	lowPass;

	private float				finalWaitTime;
	private float				timeSinceClipEnd;

	/// <summary>
	/// Timer reading and remaining volume gap taken at the last visibility change; together they
	/// fix when the fade starts and how fast it runs.
	/// </summary>
	private float				markedChangeTime;
	private float				markedVolDiff;

	private TileVisibilityState			lastKnownState;
	private TileVisibilityState			stateThisFrame;

	[Inspect("UseLowPass"), DescriptorAttribute("Low Pass Cutoff Frequency", "What will the low pass frequency be set to when the low pass filter is enabled"), SerializeField]
	private float				lowPassCutOff			= 5000;

	[Inspect(), DescriptorAttribute("Smooth Volume Transition", "When changing volume, should the audio ease between values, or snap?"), SerializeField]
	private bool				smoothVolumeTransition	= true;

	[Inspect("ShowTransitionVariables"), DescriptorAttribute("Transition Time", "How long the volume transition will take, in seconds."), SerializeField]
	private float				transitionTime			= 2;


	private float				transitionRatio			= 1;
	private Timer timer = new Timer();
	Coroutine					UpdateVolumeCo;
	/// <summary>
	/// Saved with the game; true from PlaySource until StopSource, and read by OnPostLoad.
	/// </summary>
	[GameSaveAttribute]
	private bool				isPlaying;

	protected override void Awake ()
	{
		base.Awake();

		gridObject				= GetComponent<GridObject>();
		timer.Start(true);

		if(!randomWaitTime)
			finalWaitTime		= waitTime;
		
		if(playOnAwake)
		{
			PlaySource();
		}

		// Subscribes so PlaySource also runs when the initialisation manager raises its game-start
		// event.
		if (playOnGameStart)
			InitialisationManager.Instance.onGameStartEvery	+= PlaySource;
	}

	public override void OnPostLoad()
	{
		base.OnPostLoad();

		// A restored isPlaying with no live, playing source means playback has to be started
		// again.
		if (audSource == null || !audSource.isPlaying)
		{
			if (isPlaying)
				PlaySource();
		}
	}
	
	public void PlaySource()
	{
		// A source still held from an earlier call is removed so it does not keep playing on its own.
		if (audSource != null)
			Destroy(audSource.gameObject);

		// PlayClip returns null when the library has no playable clip, and nothing is played then.
		audSource						= library.PlayClip(transform.position);
		if (audSource == null)
			return;
		audSource.volume				= library.volume;
		// Replaces the loop value that PlayClip set from the library's LoopType with this player's
		// own setting.
		audSource.loop					= loop;
		
		// Reparents away from whatever parent PlayClip chose, so the source moves with this object
		// and is destroyed with it.
		audSource.gameObject.transform.parent	= transform;
		isPlaying = true;

		if (useLowPass)
		{
			// Each new source gets its own filter, which starts disabled; only ShroudSettings
			// enables it.
			lowPass							= audSource.gameObject.AddComponent<AudioLowPassFilter>();
			lowPass.enabled					= false;
			lowPass.cutoffFrequency			= lowPassCutOff;
		}
		
		// Volume is snapped here rather than eased, so a new clip starts at its state's level;
		// with no tile the object is treated as in blackout.
		if (gridObject != null && gridObject.tile != null && gridObject.tile.TileFOW != null)
		{
			switch (gridObject.tile.TileFOW.FOWState)
			{
			case TileVisibilityState.Blackout:
				if (!ignoreBlackout)
					audSource.volume		= 0;
				BlackoutSettings();
				break;
			case TileVisibilityState.Shroud:
				if (!ignoreShroud)
					audSource.volume		= library.volume * 0.5f;
				ShroudSettings();
				break;
			case TileVisibilityState.Visible:
				VisibleSettings();
				break;
			}
		}
		else
		{
			if (!ignoreBlackout)
				audSource.volume			= 0;
			BlackoutSettings();
		}

		if (audSource.isPlaying && Mathf.Approximately(timer.TimeElapsed, 0))
			timer.Start(false);
	}

	public void StopSource()
	{
		if (audSource != null)
		{
			// Clearing isPlaying stops OnPostLoad from restarting it; the source is stopped but
			// kept, so PlayNextClipTest, which needs a null source, does not replay it.
			isPlaying = false;
			audSource.Stop();
		}
	}
	protected void Update ()
	{
		UpdateVolume();
		PlayNextClipTest();
	}

	public void UpdateVolume()
	{	
		// Defaults to Blackout each frame, and an ignored blackout or shroud leaves it there, so
		// ignored states count as Blackout for change detection.
		stateThisFrame		= TileVisibilityState.Blackout;
		
		if (library != null && audSource != null)
		{	
			if(gridObject != null && gridObject.tile != null && gridObject.tile.TileFOW != null)
			{
				switch (gridObject.tile.TileFOW.FOWState)
				{
					case TileVisibilityState.Blackout:
						BlackoutSettings();
						break;
					case TileVisibilityState.Shroud:
						ShroudSettings();
						break;
					case TileVisibilityState.Visible:
						VisibleSettings();
						break;
				}
			}
			else
			{
				if (!ignoreBlackout)
					audSource.volume = 0;
				BlackoutSettings();
			}
		}
		
		if(audSource)
		{
			// A state change restarts the fade, e.g. going from visible at 1.0 to shroud at 0.5
			// marks the current time and a gap of 0.5.
			if(stateThisFrame != lastKnownState)
			{
				markedChangeTime	= timer.TimeElapsed;
				markedVolDiff		= Mathf.Abs(audSource.volume - desiredVolume);
			}

			AudSourceVolumeUpdate(desiredVolume);
		}

		lastKnownState			= stateThisFrame;
	}

	private void AudSourceVolumeUpdate (float _desiredVolume, float _speedMod = 0.3f)
	{
		if (smoothVolumeTransition)
		{
			float currentTime		= timer.TimeElapsed;
			float frac				= currentTime - markedChangeTime;

			if (frac > transitionDelay)
			{
				// The rate closes the whole marked gap in transitionTime seconds: gap 0.5,
				// transitionTime 2 and deltaTime 0.02 give 0.005 per frame, so 100 frames.
				float speed				= (markedVolDiff * Time.deltaTime) / transitionTime;

				audSource.volume		= Mathf.MoveTowards(audSource.volume, _desiredVolume, speed);
			}
		}
		else
		{
			audSource.volume = _desiredVolume;
		}

	}

	private void PlayNextClipTest()
	{
		// Runs only while no source exists, that is before the first play or after the previous
		// source object has been destroyed.
		if(playThroughLibrary && audSource == null)
		{
			if(timeSinceClipEnd > finalWaitTime)
			{
				// If the library has no playable clip, audSource stays null and the cycle repeats
				// after another wait.
				PlaySource();
				timeSinceClipEnd = 0;
			}
			else
			{
				// A zero counter marks the start of a gap, so the wait is picked once per gap; a
				// minimum of 1 and a maximum of 3 might give 2.2 seconds.
				if(audSource == null && Mathf.Approximately(timeSinceClipEnd, 0f))
				{
					if(randomWaitTime)
						finalWaitTime = Random.Range(minWaitTime, maxWaitTime);
					else
						finalWaitTime = waitTime;
				}
				timeSinceClipEnd += Time.deltaTime;
			}
		}
	}

	/// <summary>
	/// With ignoreBlackout the target and filter stay as they were, so the sound keeps its last
	/// level.
	/// </summary>
	private void BlackoutSettings()
	{
		if (!ignoreBlackout)
		{
			stateThisFrame				= TileVisibilityState.Blackout;
			desiredVolume				= 0;
			if(lowPass != null)
				lowPass.enabled				= false;
		}
	}

	/// <summary>
	/// Shroud halves the library volume, e.g. 0.8 becomes 0.4; ignoreShroud leaves the target and
	/// filter untouched.
	/// </summary>
	private void ShroudSettings()
	{
		if (!ignoreShroud)
		{
			stateThisFrame				= TileVisibilityState.Shroud;
			desiredVolume				= library.volume * 0.5f;

			if (lowPass != null)
				lowPass.enabled				= true;
		}
	}

	/// <summary>
	/// Visible cannot be ignored; it always restores the full library volume and turns the filter
	/// off.
	/// </summary>
	private void VisibleSettings()
	{
		stateThisFrame					= TileVisibilityState.Visible;
		desiredVolume						= library.volume;

		if(lowPass != null)
			lowPass.enabled					= false;
	}

	private bool NotLoopingAudio()
	{
		return !loop;
	}

	private bool PlayThroughLibrary()
	{
		return playThroughLibrary && NotLoopingAudio();
	}

	private bool RandomWaitTimes()
	{
		return randomWaitTime && PlayThroughLibrary();
	}

	private bool NotRandomWaitTimes()
	{
		return !randomWaitTime && PlayThroughLibrary();
	}

	private bool ShowTransitionVariables ()
	{
		return smoothVolumeTransition;
	}

	private bool UseLowPass ()
	{
		return useLowPass;
	}
}
