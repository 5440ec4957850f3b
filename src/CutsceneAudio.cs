using UnityEngine;
using Solnelix;
using System.Collections;

/// <summary>
/// Plays an audio library clip or background music, parents a clip's source under this object,
/// and can switch the object off once a one-shot clip ends.
/// </summary>
public class CutsceneAudio : MonoBehaviour {
	public AudioLibrary audLib;
	[Tooltip ("How long this sound will take to fade out. Setting to zero (or less!) will stop sound immediately")]
	public float fadeOutTime;
	private AudioSource audiosource;
	public bool playOnAwake = true;
	[Tooltip ("Should the gameobject be disabled when the sound has finished. This will NOT work on a sound that is set to loop.")]
	public bool disableOnCompletion = true;

	void Awake()
	{
		if (playOnAwake)
		{
			Play ();
		}
	}

	public void Play()
	{
		if (audLib != null)
		{
			if(audLib.musicSFX == AudioLibrary.MusicSFX.Music)
			{
				BackgroundMusicManager.Instance.StartBGM (audLib);
				// Music goes through the background music manager, so the source held here is the
				// manager's current music source.
				audiosource = BackgroundMusicManager.Instance.CurrentMusicAudSource;
			}
			else
			{
				audiosource = audLib.PlayClip (transform.position);
			}

			if(audiosource != null)
			{
				// Parenting a clip's source here means disabling this object also takes the sound
				// with it. The manager's shared music source is left where it is.
				if (audLib.musicSFX != AudioLibrary.MusicSFX.Music)
				{
					audiosource.transform.parent = transform;
				}
				if (disableOnCompletion)
				{
					StartCoroutine (DisableOnComplete());
				}
			}
		}
	}

	public void StopImmediately()
	{
		if (audiosource != null)
		{
			audiosource.Stop ();
		}
	}

	public IEnumerator FadeAndStop()
	{
		if (audiosource != null)
		{
			// A fade time of zero or less skips the fade and stops at once.
			if (fadeOutTime > 0f)
			{
				yield return StartCoroutine (FadeOut ());
			}
			audiosource.Stop ();
		}
	}

	IEnumerator FadeOut()
	{
		if (audiosource != null)
		{
			float t = 0;
			// The step is fixed from the first frame's delta time, so later frame rate changes
			// alter the real fade length. With fadeOutTime 2 and deltaTime 0.02 the step is 0.01,
			// about 100 frames.
			float lerpIncrease = 1f / fadeOutTime * Time.deltaTime;
			float startVol = audiosource.volume;

			while (t < 1f)
			{
				t += lerpIncrease;
				audiosource.volume = Mathf.Lerp (startVol, 0, t);
				yield return null;
			}
		}
	}

	// disables a sound when it's finished. This assumes the sound is going to stop
	IEnumerator DisableOnComplete()
	{
		//only disable if the sound isnt set to loop, as that would never happen
		if (audiosource != null && !audiosource.loop)
		{
			// how long is the clip, so we can check when it's finished playing
			float clipLength = audiosource.clip.length;

			float elapsedTime = 0f;

			// Time only counts while the source is playing, plus one second of slack, so a delayed
			// or paused start does not cut the clip short.
			while (elapsedTime < clipLength + 1f && audiosource != null)
			{
				if (audiosource.isPlaying)
				{
					elapsedTime += Time.deltaTime;
				}
				yield return null;
			}
			gameObject.SetActive (false);
		}
	}
}
