/*
 * Sets an Animator trigger named after whichever of Q, W, E, R, T, Y, A, S, D, F, G, H, Z, X or C
 * went down this frame.
 */
using UnityEngine;

public class SeahorseScript : MonoBehaviour 
{
	private Animator seahorseAnimator;
	// Use this for initialization
	void Start () 
	{
		// The Animator is fetched from this same GameObject.
		seahorseAnimator = GetComponent<Animator>();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The else-if chain sets at most one trigger per frame. If several listed keys go down
		// together, the first in this order wins, so Q beats W.
		if(Input.GetKeyDown(KeyCode.Q))
		{
			seahorseAnimator.SetTrigger("Q");
		}
		else if(Input.GetKeyDown(KeyCode.W))
		{
			seahorseAnimator.SetTrigger("W");
		}
		else if(Input.GetKeyDown(KeyCode.E))
		{
			seahorseAnimator.SetTrigger("E");
		}
		else if(Input.GetKeyDown(KeyCode.R))
		{
			seahorseAnimator.SetTrigger("R");
		}
		else if(Input.GetKeyDown(KeyCode.T))
		{
			seahorseAnimator.SetTrigger("T");
		}
		else if(Input.GetKeyDown(KeyCode.Y))
		{
			seahorseAnimator.SetTrigger("Y");
		}
		else if(Input.GetKeyDown(KeyCode.A))
		{
			seahorseAnimator.SetTrigger("A");
		}
		else if(Input.GetKeyDown(KeyCode.S))
		{
			seahorseAnimator.SetTrigger("S");
		}
		else if(Input.GetKeyDown(KeyCode.D))
		{
			seahorseAnimator.SetTrigger("D");
		}
		else if(Input.GetKeyDown(KeyCode.F))
		{
			seahorseAnimator.SetTrigger("F");
		}
		else if(Input.GetKeyDown(KeyCode.G))
		{
			seahorseAnimator.SetTrigger("G");
		}
		else if(Input.GetKeyDown(KeyCode.H))
		{
			seahorseAnimator.SetTrigger("H");
		}
		else if(Input.GetKeyDown(KeyCode.Z))
		{
			seahorseAnimator.SetTrigger("Z");
		}
		else if(Input.GetKeyDown(KeyCode.X))
		{
			seahorseAnimator.SetTrigger("X");
		}
		else if(Input.GetKeyDown(KeyCode.C))
		{
			seahorseAnimator.SetTrigger("C");
		}
	}
}
