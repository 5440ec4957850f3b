using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Uses Unity's deprecated method of setting Movie Textures.
/// </summary>
public class VideoPlayer : MonoBehaviour
{
	private Image imageComponent;
	private CutsceneAudio cutsceneAudio;
	private MovieTexture movieTexture;

	private bool movieStarted;
	private bool moviePaused;
	private bool skippingMovie;
	private bool moviePlaying;
	public bool loopMovie;

	/// Material that holds movie texture
    public List<Material> movieMaterialsList;
	public List<AudioLibrary> audioList;

	public enum MovieLoop
	{
		NoLoop,
		LoopCurrent,
		LoopLast,
		LoopAll
	}

	private int currentIndex;
	private int vSyncCount;

	public MovieLoop movieLoopParam;

	private void Awake()
	{
		movieStarted = false;
		moviePaused = false;
		// The current vSync setting is saved so EndMovie can restore it after playback forces it
		// off.
		vSyncCount = QualitySettings.vSyncCount;
		GetMovie(0);
		GetAudio(0);

		if (TimeManager.Instance != null)
		{
			TimeManager.Instance.onPause.AddListener(PauseMovie);
			TimeManager.Instance.onResume.AddListener(ResumeMovie);
		}
	}

	private IEnumerator MoviePlaying()
	{
		moviePlaying = true;
		skippingMovie = false;
		SetGameCamerasEnabled(false);
		vSyncCount = QualitySettings.vSyncCount;
		// Turned off while the movie plays and restored in EndMovie.
		QualitySettings.vSyncCount = 0;

		// Loops once per frame; when a clip stops and is not paused, NextMovie chooses what
		// follows.
		while (moviePlaying && !skippingMovie)
		{
			if(movieTexture == null)
			{
				moviePlaying = false;
			}
			else 
			{
				if (!movieTexture.isPlaying && !moviePaused)
				{
					NextMovie();
				}
			}

			yield return null;
		}
			
		moviePlaying = false;
		EndMovie();
	}

	private void SetGameCamerasEnabled(bool _enabled)
	{
		CameraManager camMgr = CameraManager.Instance;
		if (camMgr != null)
		{
			camMgr.GameCamerasEnabled = _enabled;
		}
	}

	/// <summary>
	/// Play the current movie and audio based on index.
	/// </summary>
	public void PlayMovie()
	{
		GetMovie(currentIndex);
		GetAudio(currentIndex);
		
		if(movieTexture)
		{
			movieTexture.Stop();
			movieTexture.Play();
		}
		
		if (cutsceneAudio)
		{
			// Music already playing under the same library name is not restarted, so it carries on
			// across clips.
			if (BackgroundMusicManager.Instance.CurrentSongNameRef == null || 
				BackgroundMusicManager.Instance.CurrentSongNameRef != cutsceneAudio.audLib.name)
			{
				cutsceneAudio.Play();
			}
		}

		if(SFXAudioManager.Instance != null)
		{
			SFXAudioManager.Instance.VideoCutsceneTransition(.5f);
		}
		
		// Set to true for Coroutine
		movieStarted = true;
		// A new coroutine starts only when none is running; calls from NextMovie inside a running
		// loop reuse it.
		if (!moviePlaying)
		{
			StartCoroutine(MoviePlaying());
		}
	}

	/// <summary>
	/// Pause the current movie and audio based on index.
	/// </summary>
	public void PauseMovie()
	{
		if (movieTexture && movieStarted)
		{
			movieTexture.Pause();		
		}
		moviePaused = true;
	}

	/// <summary>
	/// Resume the current movie and audio based on index.
	/// </summary>
	public void ResumeMovie()
	{
		if (movieTexture && movieStarted)
		{
			movieTexture.Play();
		}
		moviePaused = false;
	}

	/// <summary>
	/// Skips the current movie and move on to the next one (if any).
	/// </summary>
	public void SkipMovie()
	{
		skippingMovie = true;
	}

	/// <summary>
	/// Stops the movie completely.
	/// </summary>
	public void EndMovie()
	{
		SetGameCamerasEnabled(true);
		QualitySettings.vSyncCount = vSyncCount;
		// The game audio transition runs only on a natural end, not after a skip.
		if (!skippingMovie && SFXAudioManager.Instance != null)
		{
			SFXAudioManager.Instance.GameStartTransition(.5f);
		}

		if (cutsceneAudio != null)
		{
			StartCoroutine(cutsceneAudio.FadeAndStop());
		}
	}

	/// <summary>
	/// Move to the next video based on given parameter.
	/// </summary>
	public void NextMovie()
	{
		switch (movieLoopParam)
		{
			case MovieLoop.NoLoop:
				{
					currentIndex++;
					// With three clips, the index reaching 3 ends playback instead of wrapping.
					if (currentIndex >= movieMaterialsList.Count)
					{
						moviePlaying = false;
					}
					else
					{
						PlayMovie();
					}
				}
				break;
			case MovieLoop.LoopAll:
				{
					currentIndex++;
					if (currentIndex >= movieMaterialsList.Count)
					{
						currentIndex = 0;							
					}
					PlayMovie();
				}
				break;
			case MovieLoop.LoopCurrent:
				{
					PlayMovie();
				}
				break;
			case MovieLoop.LoopLast:
				{
					// Moves forward until the last clip, then keeps replaying that one.
					int _index = currentIndex + 1;
					if (_index < movieMaterialsList.Count)
					{
						currentIndex = _index;
					}
					PlayMovie();
				}
				break;
			}
	}

	/// <summary>
	/// Gets and sets a movie. This populates the materials list if set via the inspector OR
	/// if the movie manager component is attached, and the image component has a material so which has
	/// the movie texture.
	/// </summary>
	private void GetMovie(int _index)
	{
		MovieTexture movie = null;
		imageComponent = GetComponent<Image>();
		if (imageComponent != null)
		{
			Material materialHolder = null;

			// If user sets array of movie textures in the inspector, use those materials
			if (movieMaterialsList.Count > 0)
			{
				// An index out of range or a null entry keeps the previous material, and
				// currentIndex is left unchanged.
				if (movieMaterialsList.Count > _index && movieMaterialsList[_index] != null)
				{
					materialHolder = movieMaterialsList[_index];
					currentIndex = _index;
					imageComponent.material = materialHolder;
				}
			}
			else
			{
				// Otherwise, get the material from the component on the image, and save it.
				if(imageComponent.material != null)
				{
					materialHolder = imageComponent.material;
					// With no list set, the image's own material becomes the only entry, so later
					// calls take the list branch.
					movieMaterialsList.Add(materialHolder);
					currentIndex = 0;
				}
			}

			// Create the current movie.
			if (materialHolder != null)
			{
				// The cast throws if the main texture is not a MovieTexture.
				movie = (MovieTexture)materialHolder.mainTexture;
			}
		}

		movieTexture = movie;
	}

	/// <summary> 
	/// This populates the audio list if set via the inspector OR if the cutscene audio component 
	/// is attached, and the image component has a material with a valid audio library assigned.
	/// </summary>
	private void GetAudio(int _index)
	{
		if (cutsceneAudio == null)
		{
			cutsceneAudio = GetComponent<CutsceneAudio>();
		}

		if (cutsceneAudio != null)
		{
			// Get the default audio library from the euqal movie index.
			if (audioList.Count > 0)
			{
				// A missing entry keeps the previous audio library, so the last valid track
				// carries on.
				if (_index < audioList.Count && audioList[_index] != null)
				{
					cutsceneAudio.audLib = audioList[_index];
				}
			}
			else
			{
				if(cutsceneAudio.audLib != null)
				{
					audioList.Add(cutsceneAudio.audLib);
				}
			}
		}
	}
}
