/*
 * Holds one material swap: which material slot of a renderer to replace, and the replacement
 * material.
 */
using System;
using Solnelix;
using UnityEngine;
using UnityEngine.SceneManagement;


using UnityEngine.UI;



using AdvancedInspector;
using TMPro;

[System.Serializable]
[AdvancedInspector.AdvancedInspector(false, false)]
public class TextureSwapParams
{
	[SerializeField]
	public int elementToAlter;

	[SerializeField]
	public Material newTexture;

}
