/*
 * Inspector marker attribute with no settings, used to select a property drawer.
 */
using UnityEngine;


public class SpriteExpandAttribute : PropertyAttribute
{
	public SpriteExpandAttribute()
	{

	}

}
