/*
 * Coroutine that plays a legacy Animation clip and must be started with StartCoroutine. With
 * useTimeScale false it advances the clip by real elapsed time, so it keeps moving while
 * Time.timeScale is zero, and it calls onComplete once a non-looping clip ends.
 */
using UnityEngine;
using System.Collections;

public static class AnimationExtensions
{
	public static IEnumerator Play(this Animation animation, string clipName, bool useTimeScale, System.Action onComplete)
	{
		if(!useTimeScale)
		{
			AnimationState currAnimState = animation[clipName];
			bool isPlaying = true;
			float startTime = 0f;
			float progressTime = 0f;
			float timeAtLastFrame = 0f;
			float timeAtCurrentFrame = 0f;
			float deltaTime = 0f;

			animation.Play(clipName);
			timeAtLastFrame = Time.realtimeSinceStartup;

			while(isPlaying)
			{
				timeAtCurrentFrame = Time.realtimeSinceStartup;
				deltaTime = timeAtCurrentFrame - timeAtLastFrame;
				timeAtLastFrame = timeAtCurrentFrame;

				progressTime += deltaTime;

				if(currAnimState != null)
				{
					// Progress is turned into a fraction of the clip length and sampled by hand,
					// e.g. 0.5 s into a 2 s clip gives 0.25.
					currAnimState.normalizedTime = (progressTime)/currAnimState.length;
					
					// Animate
					animation.Sample();
					// Finish
					if(progressTime >= currAnimState.length)
					{
						if(currAnimState.wrapMode != WrapMode.Loop)
						{
							isPlaying = false;
						}
						else
						{
							progressTime = 0f;
						}
					}
				}

				yield return new WaitForEndOfFrame();
			}

			yield return null;
			if(onComplete != null)
			{
				onComplete();
			}
		}
		else
		{
			// With time scale in use the clip plays normally and onComplete is never called.
			animation.Play(clipName);
		}
	}
}
