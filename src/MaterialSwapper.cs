using System.Collections.Generic;

using UnityEngine.SceneManagement;
using UnityEngine.AI;
using Solnelix;
using UnityEngine;

using UnityEngine.UI;



using AdvancedInspector;
using TMPro;



/// <summary>
/// Applies the material swaps listed in texturesToSwap and re-registers the renderer with fog of
/// war on the affected tiles.
/// </summary>
public class MaterialSwapper: GameBehaviour
{
	[SerializeField]
	public List<TextureSwapParams> texturesToSwap = new List<TextureSwapParams>();

	/// <summary>
	/// Saved so that an object swapped before saving gets the same swap again after loading.
	/// </summary>
	[GameSave]
	private bool allowSwap = false; // if true, the graphical updates will be saved (useful for objects that are immobile to make the changes consistent)
	


	public override void OnPostLoad()
	{
		base.OnPostLoad();

		// Only reapplies after loading when a swap already happened, since DoSwap is what sets
		// this flag.
		if(allowSwap == true)
			SwapMaterials();
	}


	public void SwapMaterials()
	{
		if(texturesToSwap.Count > 0)
        {
			Renderer rend = GetComponent<Renderer>();
			if(rend != null)
				DoSwap(rend);
        }
	}

	private void DoSwap(Renderer _renderer)
    {
		// Tiles at this object's position, replaced below when the renderer is registered as a
		// large renderer.
		List<Tile> tiles = Solnelix.Grid.Instance.GetGridObjectsWithComponent<Tile>(this.gameObject.transform.position);

		if(_renderer != null)
        {
			allowSwap = true;

			if(FogOfWarManager.Instance.LargeRenderers.ContainsKey(_renderer.gameObject))
				tiles = FogOfWarManager.Instance.LargeRenderers[_renderer.gameObject]; // override the tile list with the associated renderer-tile list

			foreach(TextureSwapParams texture in texturesToSwap) // loop through the textures that need swapping
            {
				// The renderer returns an array, so the edited array must be assigned back for the
				// swap to take effect.
				Material[] mats = _renderer.materials; // copy the current materials on this renderer

				// An index past the end of the materials array is skipped silently instead of
				// throwing.
				if(mats.Length > texture.elementToAlter)
                {
					mats[texture.elementToAlter] = texture.newTexture; // swap the desired texture 
					_renderer.materials = mats; // apply the new materials to the renderer
				}

				foreach(Tile tile in tiles)
                {
					if(tile.TileFOW != null)
                    {
						// Removed then added so the fog of war tile picks up the renderer's new
						// materials without holding it twice.
						tile.TileFOW.RemoveFOWRenderer(_renderer);
						tile.TileFOW.AddFOWRenderer(_renderer);
					}
						
                }
            }

        }
    }
}
