/*
 * Registers itself with the fog manager during fog setup, so its associated renderers share its
 * multi-tile list.
 */
using UnityEngine;
using System.Collections.Generic;

public class LargeRenderer : MonoBehaviour
{
    #region Variables

    public List<Renderer>           associatedRends;

    #endregion

    #region Monobehaviour calls
    void Awake() {
        GlobalEventsManager.Instance.onPreLargeRenderers.AddListener(delegate() {
            FogOfWarManager.Instance.largeRenderers.Add(this);
        });
    }

    #endregion
}
