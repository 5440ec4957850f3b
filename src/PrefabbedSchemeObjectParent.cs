/*
 * Registers this object's per-scheme child roots with SchemeManager on Start, so scheme switches
 * toggle them.
 */
using System.Collections.Generic;
using UnityEngine;

public class PrefabbedSchemeObjectParent : MonoBehaviour
{
    public List<GameObject> schemeParentObjects = new List<GameObject>();

    private void Start()
    {
        SchemeManager.Instance.prefabbedObjects.Add(this);
    }
}
