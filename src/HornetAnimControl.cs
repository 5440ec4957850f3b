using UnityEngine;

public class HornetAnimControl : MonoBehaviour {

	private Animator anim;
	private bool fly;
	private float rotSpeed = 150.0f;
	private float walkSpeed = 2.0f;
	public bool canFly;
	private float randomFlyTime;
	private float flyingTimer;
	private float animationFlairTimer;
	private float randomFlairTime;
	
	// Use this for initialization
	void Start () 
	{
		anim = GetComponent<Animator>();
		// The integer overload of Random.Range excludes the maximum, so flying toggles after a
		// whole number of seconds from 5 to 29.
		randomFlyTime = Random.Range(5, 30);
		// Flair animations wait a whole number of seconds from 10 to 44.
		randomFlairTime = Random.Range(10, 45);
	}
	
	// Update is called once per frame
	void Update () 
	{
		//if we are able to fly
		if(canFly)
		{
			//if the fly time has exceeded the animation time
			flyingTimer = flyingTimer + Time.deltaTime;
			if(flyingTimer > randomFlyTime)
			{
				//get the next value
				fly = !fly;
				//set the bool in the animator to this next value
				anim.SetBool("fly_up/down", fly);
				//get another random time for time till we should fly or land again
				randomFlyTime = Random.Range(5, 30);
				// Resetting to zero drops any overshoot past the target time.
				flyingTimer = 0;
			}
		}
		//if the time for the animations has exceeded the animation time
		animationFlairTimer = animationFlairTimer + Time.deltaTime;
		if(animationFlairTimer > randomFlairTime)
		{
			//if the hornet is flying
			if(fly)
			{
				//fly in a small circle sting the air.
				anim.SetTrigger("fly_sting");
			}
			else
			{
				//if not get a random animation from the ground animation set, eat or bite the ground.
				int rand = Random.Range(0,2);
				switch(rand)
				{
				case 0:
					anim.SetTrigger("eating");
					break;
				case 1:
					anim.SetTrigger("bite");
					break;
				}
			}
			//get some more random values for how long till we should fly etc
			randomFlairTime = Random.Range(10, 45);
			animationFlairTimer = 0;
		}
	}

}
