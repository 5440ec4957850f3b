/*
 * Turns this object's colliders off while its fog-of-war tile is in Blackout and on otherwise,
 * re-checking whenever the tile raises its update event.
 */
using Solnelix;
using UnityEngine;

/// <summary>
/// Simple script to disable colliders on objects that are behind the fog of war
/// </summary>
public class DisableHiddenCollider : MonoBehaviour
{
    private Collider[] colliders;

    private TileFogOfWar tfow;

    void Start()
    {
        colliders = GetComponents<Collider>();

        if (tfow == null)
        {
            // The tile is looked up from the object's grid position only when SetTile has not
            // already supplied one.
            tfow = Grid.Instance.GetGridObjectsWithComponent<TileFogOfWar>(Grid.Instance.WorldToGridSpace(transform.position)).First();
            if (tfow != null)
                tfow.onTileFOWUpdate += UpdateColliderState;
        }

        UpdateColliderState();
    }

    public void SetTile(Tile _newTile)
    {
        if (tfow != null)
        {
            tfow.onTileFOWUpdate -= UpdateColliderState;
        }
        tfow = _newTile.TileFOW;
        tfow.onTileFOWUpdate += new TileFogOfWar.OnTileFOWUpdate(UpdateColliderState);
        // SetTile can run before Start has cached the colliders; in that case Start does the first
        // update.
        if (colliders != null)
            UpdateColliderState();
    }

    public void UpdateColliderState()
    {
        for (int i = 0; i < colliders.Length; i++)
        {
            // With no tile assigned the colliders keep their current state.
            if (tfow != null)
            {
                if (tfow.FOWState == TileVisibilityState.Blackout)
                {
                    colliders[i].enabled = false;
                }
                else
                {
                    colliders[i].enabled = true;
                }
            }
        }
    }
}
