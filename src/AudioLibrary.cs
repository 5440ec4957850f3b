using UnityEngine;
using System.Collections.Generic;
using Solnelix;

/// <summary>
/// Holds a set of clips and the source settings used when playing them; every play creates a new
/// source object.
/// </summary>
public class AudioLibrary : MonoBehaviour {

	//===============================================ENUMS==============================================
	public enum LibraryType
	{
		InOrder,
		Shuffle,
		Randomize
	};
	//The way the clips are played from this library. InOrder plays each clip in order, Shuffle shuffles
	//the order after playing through the library and Randomize plays a different clip each time.

	public enum LoopType
	{
		No,
		Yes
	}
	//Should this clip loop?

	public enum PlayDelay
	{
		Immediate,
		SelectedDelayed,
		SelectedConstant,
		OnScreenVisible
	};
	//Control when to play the audio clip. Immediate plays it when the clip is requested.
	//SelectedDelayed plays it on a random interval. SelectedConstant plays it on a specific interval and
	//OnScreenVisible plays it when the GameObject becomes visible.


	public enum MusicSFX
	{
		SFX,
		Music
	};
	
	//===========================================PROPERTIES=============================================
	//name of this library in the inspector
	public string 							name = "CHANGE ME!!!!";

	public bool 							ignoreFOW		= false;	
	public bool								playDuringPause = false;
	public LibraryType 						libraryType 	= new LibraryType();	//how should clips be selected to be played
	public PlayDelay 						playDelay		        = new PlayDelay();		//delayed or immediate play
	public LoopType 						loopSound		        = new LoopType();

	//whether items in this library are sfx or music
	public MusicSFX							musicSFX		        = new MusicSFX();

	public List<AudioClip>					clips = new List<AudioClip>();			//Type of audio clip, default is AudioClip

	public float 							volume 			= 1.0f;					//How loud should the clip be when played
	public float							pitch 			= 1.0f;					//How fitched should the clip be

	public AudioRolloffMode					rolloffMode 	= AudioRolloffMode.Linear;	//How the clip rolls off with distance from the player when in 3D mode

	public float 							minDistance 	= 3.0f;					//The distance from the player is clip should play at full volume 
	public float 							maxDistance 	= 10.0f;				//The distance away from the player the clip is no longer audible

	public bool 							is3D			= true;					//Is the clip played in 3D or within a 2D space
	

	//premade audio source if you do not want the system to create and destory new ones for this
	//clip every time it is played. This audio source will be used by ALL clips in this library (do not bother with the eh...)
	public AudioSource 						premadeSource;							//optional premade audio source to play clips among

	//used for InOrder or shuffle to check which clip in the library is to be played after this one.
	private int 							clipToPlay		= 0;

	//Tracks whether we have shuffled already. This prevents us from shuffling mutiple times if we tell
	//a 		 clip to 	play 	on 		the 	5th 		pass
	private bool 							hasShuffled			= false;	
	
	
	
	//==========================================PLAY__METHODS===========================================
	public void PlayClipDirect ()
	{
		PlayClip(Vector3.zero);
	}
	
	//plays the clip at a gameobject's location
	public void PlayClipAtGameObject(GameObject _go)
	{
		if(_go)
		{
			PlayClip(_go.transform.position);
		}
	}
	
	//check to find what clip should be played from this library, shuffling or randomizing if necessary.
	//Also creates the audio source for the library to play from.
	public AudioSource PlayClip(Vector3 _position, AudioSource _audSource = null)
	{
		AudioSource returnSrc	= null;

		// If the index falls outside the list, for example because the list is empty, nothing
		// plays and null is returned, but the index still advances.
		if(clipToPlay >= 0 && clipToPlay < clips.Count) //if theclip selected to be played actually exists in the library
		{
			// Shuffles once on the first play; after that AdvanceNextClip reshuffles each time the
			// list wraps around.
			if(libraryType == AudioLibrary.LibraryType.Shuffle && !hasShuffled)
			{
				hasShuffled = true;
				ShuffleClips();
			}
			
			AudioSource _theSource = CreateAndPlay(clips[clipToPlay], _position, _audSource);
			
			if(loopSound == AudioLibrary.LoopType.No)
				_theSource.loop = false;
			else
				_theSource.loop = true;

			// When time is scaled, the new source gets a PitchTimeController.
			if (!Mathf.Approximately(Time.timeScale, 1f))
				_theSource.gameObject.AddComponent<PitchTimeController>();

			AdvanceNextClip();												//add 1 to the clip finder and loop around if needed
			returnSrc			= _theSource;
		}
		else
		{
			// With no clips, Random.Range(0, 0) gives 0, so a Randomize library with no clips
			// keeps returning null.
			AdvanceNextClip();
		}
		
		return returnSrc;
	}

	public void AdvanceNextClip ()
	{
		switch (libraryType)
		{
			case LibraryType.InOrder:
				clipToPlay++;	//add 1 to the clip finder and loop around if needed
				if(clipToPlay >= clips.Count)
				{
					clipToPlay = 0;
				}
				break;

			case LibraryType.Shuffle:
				clipToPlay++;	//add 1 to the clip finder and loop around if needed
				if(clipToPlay >= clips.Count)
				{
					clipToPlay = 0;
					ShuffleClips();
				}
				break;

			case LibraryType.Randomize:
				// Random.Range with ints excludes the upper bound, so the result is always a valid
				// index when the list is not empty.
				clipToPlay = Random.Range(0, clips.Count);	//tell us a random clip to play and wait for next time
				break;
		}
	}

	//shuffle the list of clips around
	private void ShuffleClips ()
	{
		clips.Shuffle();
	}
	
	//create a new source and plays the clip using the given parameters
	private AudioSource CreateAndPlay(AudioClip _thisClip, Vector3 _pos, AudioSource _audSource)
	{
		// Order of preference: the source passed in, then the library's premade source, then a new
		// bare GameObject. The first two are always cloned and never played directly.
		AudioSource source 		= null; //we want to assign a source somehow so set it to null as we check if each source type actually exists

		if(_audSource != null)
		{
			source				= Instantiate(_audSource);
			source.transform.position = _pos;

			ParentToAudioGameObject(source.gameObject);

			// Copied sources keep their own rolloff curve; only fresh sources take the library's
			// rolloffMode.
			SetAudioParameters(source, false);
		}
		else if(premadeSource != null)
		{
			source = Instantiate(premadeSource); //create a new game object and lock it into the audio source
			source.transform.position = _pos;

			ParentToAudioGameObject(source.gameObject);

			SetAudioParameters(source, false);
		}
		else
		{
			GameObject go 				= new GameObject("New Sound");
			if(_thisClip != null)
			{
				go.name 				= go.name + " (" + _thisClip.name + ")";
			}
			
			go.transform.position 		= _pos;

			ParentToAudioGameObject(go);

			source						= go.AddComponent<AudioSource>();
			SetAudioParameters(source, true);
		}

		source.clip = _thisClip;

		if(source.clip != null)
		{
			if(SFXAudioManager.Instance != null)
				SFXAudioManager.Instance.AddNewSFX(this, source);
			

			// While the game is paused by a time scale of 0, the clip only plays if the library
			// allows playing during pause.
			if(Mathf.Approximately(Time.timeScale, 0f))
			{
				if(playDuringPause)
				{
					source.Play();
				}
			}
			else
			{
				source.Play();
			}

			// Only non-looping sources are scheduled for removal; looping ones stay until the
			// caller stops or destroys them.
			if(loopSound == LoopType.No)
			{
				ScheduleSourceDestroy(source);
			}
			return source;
		}
		else
		{
			Debug.Log("MISSING AUDIO for "+ gameObject.name);
			return source;
		}
	}

	//destroy the audio source when the clip is finished playing
	private void ScheduleSourceDestroy(AudioSource _source)
	{
		// Real playing time is length divided by pitch. For example, a 4 s clip at pitch 2 ends
		// after 2 s.
		float timeToDestroy		= _source.clip.length / _source.pitch;
		
		if (SFXAudioManager.Instance != null)
			SFXAudioManager.Instance.ScheduleSFXRemoval(name, _source);
		else
			Destroy(_source.gameObject, (timeToDestroy + 0.5f)); //seconds of safety delay
	}
	
	//fill the source component with the audio settings given to this library
	private void SetAudioParameters(AudioSource _source, bool _alterGraph)
	{
		_source.volume 			= volume;
		_source.pitch 			= pitch;
		
		if(_alterGraph) 
			_source.rolloffMode 	= rolloffMode;
		
		//inner and outer radius of audio
		_source.minDistance 	= minDistance;
		_source.maxDistance 	= maxDistance;
		
		//set the clip to 3D
		if(is3D == true)
			_source.spatialBlend 	= 1.0f;
		else
			_source.spatialBlend 	= 0.0f;
		
		//force audio to bypass effects if need be
		_source.bypassEffects 			= false;
		_source.bypassListenerEffects 	= false;
		_source.bypassReverbZones 		= false;
		
		// Setting loop to false here is later overridden by PlayClip from loopSound.
		_source.playOnAwake 	= true; //force the source to be ready to play on awake, not startup
		_source.loop 			= false;//forc eit to stop looping


		if(playDuringPause)
		{
			_source.ignoreListenerPause = true;
		}

	}

	private void ParentToAudioGameObject(GameObject _sourceGO)
	{

		if(SFXAudioManager.Instance != null)
		{
			if(SFXAudioManager.Instance.LevelAudioParent == null)
			{
				GameObject LevelAudioParent = new GameObject("AudioParent");
				// Parenting and then unparenting leaves the new parent at the scene root, which is
				// then reset to the origin.
				LevelAudioParent.transform.parent = _sourceGO.transform;
				LevelAudioParent.transform.parent = null;
				LevelAudioParent.transform.position = Vector3.zero;
				LevelAudioParent.transform.rotation = Quaternion.identity;
				SFXAudioManager.Instance.LevelAudioParent = LevelAudioParent;
			}


			if(SFXAudioManager.Instance.LevelAudioParent != null)
				_sourceGO.transform.parent = SFXAudioManager.Instance.LevelAudioParent.transform;
		}

	}

	public void ResetLib ()
	{
		clipToPlay = 0;
	}
	
}
