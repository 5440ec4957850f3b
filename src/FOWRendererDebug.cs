/*
 * A debug helper that draws a line each frame from this mesh's bounds centre to every listed tile.
 */
using UnityEngine;
using Game;
using System.Collections.Generic;

public class FOWRendererDebug : MonoBehaviour 
{
	private MeshRenderer render;

	public List<Tile> tiles = new List<Tile>();

	// Use this for initialization
	void Start () 
    {
		render = this.GetComponent<MeshRenderer>();
	}
	
    // Update is called once per frame
	void Update () 
    {
	    // Skips drawing when Start found no MeshRenderer, or the renderer is inactive or disabled.
	    if(this.render != null && this.render.gameObject.activeInHierarchy
	        && this.render.enabled)
        {
	        foreach(Tile t in tiles)
	        {
				Debug.DrawLine(this.render.bounds.center, t.transform.position);
			}
		}
	}
}
