/*
 * Base component that gives derived room objects a Grid found in their parents and cached; its
 * post-load hook does nothing.
 */
using Game;
using Solnelix;
using UnityEngine;

public class RoomObject : GameBehaviour {

    private Solnelix.Grid gri;

    public override void OnPostLoad()
    {
        
    }

    public Solnelix.Grid grid
    {
        get
        {
            if (gri == null)
            {
                gri = GetComponentInParent<Solnelix.Grid>();
            }
            return gri;
        }
    }
}
