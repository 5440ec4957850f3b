/*
 * Registers its own GameObject as a runtime effect with the AniConfig of the nearest Entity.
 */
using UnityEngine;

public class RuntimeEntityEffect : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
		Entity e = gameObject.GetComponentInParent<Entity>();
		if (e != null && e.AniConfig != null)
		{
			e.AniConfig.AddRuntimeEffect(this.gameObject);
		}
	}
}
