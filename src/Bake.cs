/*
 * Holds camera, render texture and timing settings, and invokes stop once at Start.
 */
using UnityEngine;
using UnityEngine.Events;

public class Bake : MonoBehaviour {
	public Camera sceneCam;
	public RenderTexture debugTexture;

	public UnityEvent start;
	public UnityEvent stop;

	public float time = 1.0f;
	public int framerate = 30;

	private void Start() {
		stop.Invoke();
	}

}
