/*
 * Starts this object's AudioSource once, after a random delay between zero and its clip's length.
 */
using UnityEngine;

public class PlayDelayed : MonoBehaviour {
	private AudioSource source;

	// Use this for initialization
	void Awake () {
		source = GetComponent<AudioSource> ();
		source.PlayDelayed (Random.Range (0, source.clip.length));
	}
}
