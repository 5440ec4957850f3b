/*
 * Empty MonoBehaviour whose explicit parameterless constructor does nothing.
 */
using UnityEngine;

public class Gag1 : MonoBehaviour {
	public Gag1()
    {
    }
}
