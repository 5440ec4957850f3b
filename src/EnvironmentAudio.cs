using UnityEngine;
using Solnelix;

/// <summary>
/// Ambient sound whose volume and muffling follow the fog of war state of its parent object's tile.
/// </summary>
public class EnvironmentAudio : GameBehaviour {
	enum State {BlackOut, Shroud, Visible, Destroyed};
	private State state = State.BlackOut;

	public bool useCustomEditor;
	public AudioLibrary audioLib;

    public AudioLibrary destroyedSound;

	AudioLowPassFilter lowPass;

	public GameObject parentObject;
	GridObject gridObj;
	Tile objTile;

	// restart the audio clip once it has finished
	public bool shouldLoop;
	// Play on level start/after initialising
	public bool playOnAwake;
	// should this a particular case of a sound method, where it can play sound after another has finished, with delays in between clips
	public bool playThroughLibrary;
	// the amount of time to wait before playing the next sound in the audio library
	public float minWaitTime;
	public float maxWaitTime = 1;

	private bool initialized = false;

	private AudioSource audSource;

	// is the sound going to fade when under fog of war
	public bool fadeSound;
	public bool ignoreShroud;

	// how long should the sound wait to start fading and how long will the fade take
	public float timeBeforeFading = 10f;
	public float fadingTime = 10f;
	private float fadeRatio = 1;

	private float timeSinceClipEnd;
	private float randomTimeToWait;

	/// <summary>
	/// Saved so OnPostLoad can restart the sound after a save is loaded.
	/// </summary>
	[GameSave]
	private bool isPlaying;

    protected override void Awake()
    {
        base.Awake();

        // While level initialisation is running, setup waits for the environment initialise event;
        // otherwise it runs at once.
        if (InitialisationManager.Initialising)
        {
			InitialisationManager.Instance.onEnviroInitialise += OnEnviroInitialise;
        }
        else
        {
            OnEnviroInitialise();
        }
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        if (isPlaying)
        {
            PlaySource();
        }
    }

    private void OnEnviroInitialise()
	{
		initialized = true;

		// get the tile this sound is located in, if a environment object is assigned
		if (parentObject != null)
		{
			gridObj = parentObject.GetComponent<GridObject> ();

			if (gridObj != null)
			{
				// The tile under the parent's grid object at zero offset. Without it the sound is
				// always treated as visible.
				objTile = gridObj.GetRelativeGridObjectsWithComponent<Tile> (IntVector2.zero, null).First<Tile> ();
			}
		}

        state = State.BlackOut;

        if (playOnAwake)
        {
            PlaySource();
        }
	}

	void Update () 
	{
		if (!initialized)
		{
            // When loading from a save slot, setup runs here because the initialise event may not
            // fire.
            if (LoadLevel.LoadingFromSlot)
            {
                OnEnviroInitialise();
            }
		}

		else
		{
			VisionCheck ();

			VolumeControl ();
		}

		// if the sound is part of an audio library, and no sound has been started, then wait until the wait time has passed and start a new sound
		if (playThroughLibrary && state != State.Destroyed && audSource == null)
		{
			if (timeSinceClipEnd > randomTimeToWait)
			{
				PlaySource ();
				timeSinceClipEnd = 0;
			}

			else
			{
				if (timeSinceClipEnd == 0)
				{
					randomTimeToWait = Random.Range (minWaitTime, maxWaitTime);  
				}
				timeSinceClipEnd += Time.deltaTime;
			}
		}
	}

	private void VisionCheck()
	{
		if (state != State.Destroyed)
		{
			if (objTile != null)
			{
				switch (objTile.TileFOW.FOWState)
				{
				case TileVisibilityState.Blackout:
					state = State.BlackOut;
					break;
				
				case TileVisibilityState.Shroud:
					state = State.Shroud;
					break;
				
				case TileVisibilityState.Visible:
					state = State.Visible;
					break;
				}
			}

			else
			{
				state = State.Visible;
			}
		}
	}

	// control the volume of the sound depending on the tile's vision state and the parent object's state
	private void VolumeControl()
	{
		if (audioLib != null && audSource != null)
		{
			// The fade ratio lowers the target volume for sounds that have been heard for a long
			// time.
			float maxVolume = audioLib.volume * fadeRatio;
			if (state != State.Destroyed)
			{
				switch (state)
				{
				case State.BlackOut:
					// Volume moves by at most 0.3 per second, so a change from 1 to 0 takes about
					// 3.3 seconds.
					audSource.volume = Mathf.MoveTowards (audSource.volume, 0, Time.deltaTime * 0.3f);
					// disable the low pass filter if it's no longer heard
					if (lowPass != null)
					{
						lowPass.enabled = false;
					}
					break;
				
				case State.Shroud:
					// if you ignore the shroud, then don't go through any of the shroud only vision code
					if (!ignoreShroud)
					{
						// Shroud halves the target volume and adds a low pass filter, created on
						// first use.
						audSource.volume = Mathf.MoveTowards (audSource.volume, (maxVolume * 0.5f), Time.deltaTime * 0.3f);
						if (lowPass == null)
						{
							lowPass = audSource.gameObject.AddComponent<AudioLowPassFilter> ();
							lowPass.enabled = true;
						}
						
						else
						{
							lowPass.enabled = true;
						}
					}
					break;
				
				case State.Visible:
					// once the sound can be heard again, start a timer so it can fade back in
					if (audSource.isPlaying && Timer.ReadTimer (name + " Timer") == 0)
					{
						Timer.StartTimer (name + " Timer");
					}

					audSource.volume = Mathf.MoveTowards (audSource.volume, maxVolume, Time.deltaTime * 0.3f);
					// disable the low pass filter if it's no longer heard
					if (lowPass != null)
					{
						lowPass.enabled = false;
					}
					break;
				}
			}

			// if the unit has been destroyed stop playing sounds
			else
			{
				audSource.volume = 0f;
				audSource.Stop ();
			}
		}

		// if this sound is setup to disappear the longer it's heard
		if (fadeSound)
		{
			float timeVisible = Timer.ReadTimer (name + " Timer");
			if (timeVisible > timeBeforeFading)
			{
				// Lowers the volume from full to a quarter over fadingTime. With timeBeforeFading
				// 10 and fadingTime 10, a timer of 15 gives a ratio of 0.625.
				fadeRatio = Mathf.Lerp (1f, 0.25f, (timeVisible - timeBeforeFading) / fadingTime);
			}
		}
	}

	public void PlaySource()
	{
		if (state != State.Destroyed)
		{
			if (audioLib)
			{
				this.isPlaying = true;
				audSource = audioLib.PlayClip (transform.position);
				audSource.volume = audioLib.volume;
				// The source is parented here so it moves and is removed along with this object.
				audSource.gameObject.transform.parent = transform;
			}
		}
	}

	public void StopSource()
	{
		if (audSource != null)
		{
			this.isPlaying = false;
			audSource.Stop ();
		}
	}
}
