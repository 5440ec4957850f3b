/*
 * While a collider is inside the trigger, Space resumes the Animator by setting its speed to 1.
 * StopPlaying freezes it at speed 0.
 */
using UnityEngine;

public class startPlaying_stopPlaying : MonoBehaviour 
{
	public bool armed;
	public Animator anim;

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
			StartPlaying();
		}
	}
	void StartPlaying()
	{
		anim.speed = 1.0f;
	}
	void StopPlaying()
	{
		anim.speed = 0.0f;
	}
}
