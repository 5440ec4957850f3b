/*
 * Finds the child camera tagged MainCamera and publishes it statically for GraphicsHandler's
 * effect handlers before loading saved options.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Linq;

public class LoadOptions : MonoBehaviour
{
	public static Camera optionsCamera;

	private void Start()
	{
		List<Camera> cams = GetComponentsInChildren<Camera>().ToList();
		optionsCamera = cams.Find(x => x.tag == "MainCamera");
		Solnelix.Options.Options.Load();
	}
}		
