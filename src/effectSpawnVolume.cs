/*
 * While a collider is inside the trigger, each Space press spawns a copy of effectToSpawn, offset
 * by spawnPosition and rotated by the spawnRotation Euler angles.
 */
using UnityEngine;

public class effectSpawnVolume : MonoBehaviour 
{
	public bool armed = false;
	public Transform effectToSpawn;
	public Vector3 spawnPosition = Vector3.zero;
	public Vector3 spawnRotation = Vector3.zero;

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
			Instantiate(effectToSpawn, transform.position + spawnPosition, Quaternion.Euler(spawnRotation));
		}
	}
}
