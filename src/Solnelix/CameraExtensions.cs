/*
 * Toggles a named layer in a camera's culling mask by reading the mask into a LayerMask, applying
 * its Show or Hide extension, and writing the result back.
 */
using UnityEngine;

namespace Solnelix
{	
	public static class CameraExtensions
	{
		/// <summary>
		/// Show a layer
		/// </summary>
		/// <param name="_layer">Layer name.</param>
		public static void ShowLayer(this Camera _camera, string _layer)
		{
			LayerMask _layerMask = _camera.cullingMask;
			_layerMask = _layerMask.Show(_layer);
			_camera.cullingMask = _layerMask;
		}
		
		public static void HideLayer(this Camera _camera, string _layer)
		{
			LayerMask _layerMask = _camera.cullingMask;
			_layerMask = _layerMask.Hide(_layer);
			_camera.cullingMask = _layerMask;
		}
	}
}
