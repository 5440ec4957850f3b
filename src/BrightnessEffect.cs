using UnityEngine;
using System;
using UnityStandardAssets.ImageEffects;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("Image Effects/Custom/Brightness Effect")]
public class BrightnessEffect : PostEffectsBase
{
	[SerializeField]
	private Shader brightnessShader;

	private Material brightnessMat;

	private Camera cam;

	/// <summary>
	/// Limited to 0–2 in the Inspector; defaults to 1.
	/// </summary>
	[Range(0f, 2f)]
	[SerializeField]
	private float brightness = 1f;

	/// <summary>
	/// Mono method for instantiating before Start
	/// </summary>
	void Awake()
	{
		cam = GetComponent<Camera>();
	}

	/// <summary>
	/// Use this to check for resources and materials and to shaders support
	/// </summary>
	/// <returns></returns>
	public override bool CheckResources() 
	{
		CheckSupport(false);
		brightnessMat = CreateMaterial(brightnessShader, brightnessMat);		
		if(brightnessShader == null)
		{
			return false;
		}

		return isSupported;
	}

	/// <summary>
	/// Render the camera
	/// </summary>
	void OnGUI()
	{
		// OnGUI can run several times per frame, once per GUI event, so the camera may render more
		// than once per frame.
		cam.Render();
	}

	public void OnRenderImage(RenderTexture _source, RenderTexture _destination)
	{
		// Without a usable shader or material, the source is copied unchanged so the camera image
		// still reaches the destination.
		if(CheckResources() == false)
		{
			Graphics.Blit(_source, _destination);
			return;
		}
		
		brightnessMat.SetFloat("_Brightness", brightness);
		Graphics.Blit(_source, _destination, brightnessMat);		
	}

	public float Brightness
	{
		get{return brightness;}
		set{brightness = value;}
	}
}
