/*
 * While a collider is inside the trigger, Space plays the particle effect, clearing and restarting
 * it if it is already playing.
 */
using UnityEngine;

public class effectPlayVolume : MonoBehaviour 
{
	public bool armed = false;
	public ParticleSystem effectToPlay;

	void OnTriggerEnter(Collider other)
	{
		armed = true;
	}
	void OnTriggerExit(Collider other)
	{
		armed = false;
	}

	void Update()
	{
		if(armed && Input.GetKeyDown(KeyCode.Space))
		{
			if(effectToPlay.isPlaying)
			{
				effectToPlay.Clear();
				effectToPlay.Play();
			}
			else
			{
				effectToPlay.Play();
			}
		}
	}
}
