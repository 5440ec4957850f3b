using UnityEngine;

public class LightningBolt : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		Material mat = GetComponent<Renderer>().material;
		// A random seed from 0 to 1000 makes each bolt instance look different.
		mat.SetFloat("_StartSeed",Random.value*1000);
		GetComponent<Renderer>().material=mat;
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
	
}
