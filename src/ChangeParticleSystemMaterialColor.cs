/*
 * Once at start, tints every listed particle renderer by setting both its material color and its
 * _TintColor shader property to one color.
 */
using UnityEngine;
using System.Collections.Generic;

public class ChangeParticleSystemMaterialColor : MonoBehaviour 
{
	public List<ParticleSystemRenderer> particleSystemRenderers;
	public Color swarmerBloodColor;

	void Start () 
	{
		for(int i = 0; i < particleSystemRenderers.Count; i++)
		{
			particleSystemRenderers[i].material.color = swarmerBloodColor;
			particleSystemRenderers[i].material.SetColor("_TintColor", swarmerBloodColor);
		}
	}

	void Update () 
	{
	
	}
}
