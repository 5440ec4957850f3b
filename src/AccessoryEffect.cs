using UnityEngine;
using UnityEngine.Events;
using System.Collections.Generic;

/// <summary>
/// Simple effect class used to toggle the ON or OFF for accessory (number keys) situations.
/// Attach to all particle systems and objects that need to be toggled ON or OFF. Assign
/// the string in the Entity component to trigger the effect.  
/// </summary>
public class AccessoryEffect : MonoBehaviour 
{
	public string effectName = "EFFECT_NAME";
	public List<GameObject> effectObjects = new List<GameObject>();

	private ParticleSystem particles;
	private Entity ent;

	private bool particlesOn;

	private void OnEnable()
	{
		// Particles stop when the object is disabled, so they are restarted here if the effect was
		// on.
		if (particles != null && particlesOn)
		{
			particles.Play();
		}
	}

	private void Start() 
	{
		particles = GetComponent<ParticleSystem>();
		ent = GetComponentInParent<Entity>();

		if(particles != null)
		{
			// The starting state comes from whether the system is emitting when Start runs.
			particlesOn = particles.isEmitting;
		}

		if(ent != null)
		{
			// Toggles come only through the parent Entity; without one this effect never reacts.
			ent.Events.onToggleAccessory.AddListener(ToggleEffect);
		}
		
		// With the default name or an empty one, the GameObject name becomes the effect key used
		// by ToggleEffect.
		if (effectName == "EFFECT_NAME" || effectName == string.Empty)
		{
			effectName = gameObject.name;
		}
	}

	public void ToggleEffect(string _effect, bool _value)
	{
		if(effectName == _effect)
		{
			ToggleObjects(_value);
			ToggleParticles(_value);
		}
	}

	private void ToggleParticles(bool _value)
	{
		if (particles != null)
		{
			if (_value != true)
			{
				if (_value == false)
				{
					particles.Stop();
				}

			}
			else
			{
				particles.Play();
			}

			particlesOn = _value;
		}
	}

	private void ToggleObjects(bool _value)
	{
		if (effectObjects.Count > 0)
		{
			foreach (GameObject obj in effectObjects)
			{
				obj.SetActive(_value);
			}
		}
	}
}
