using UnityEngine;

public class TurnOffParticleEffect : MonoBehaviour 
{
	public ParticleSystem particleSystem;
	public float particleSystemLifetime;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Once the countdown passes zero, Stop is called again every frame.
		particleSystemLifetime = particleSystemLifetime - Time.deltaTime; 
		
		if(particleSystemLifetime < 0)
		{
			particleSystem.Stop();
		}
	}
}
