/*
 * Holds a single scene-wide list of HighlighterController objects through a static Instance. If no
 * manager exists yet, Instance creates one on a new GameObject.
 */
using UnityEngine;
using System.Collections.Generic;

// Highlighter controller manager.
//
// Manages the highlight controllers that are active in the scene.
//
public sealed class HighlighterControllerManager : MonoBehaviour {
    private static HighlighterControllerManager hcm;

	public List<HighlighterController> highlighters = new List<HighlighterController>();

    void Awake()
    {
        // Any second manager destroys its own GameObject, so only the first list stays in use.
        if (!hcm)
        {
            hcm = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public List<HighlighterController> HighlightControllers { get { return highlighters; } }

    public static HighlighterControllerManager Instance
    {
        get
        {
            if (!hcm)
            {
                // Awake runs inside AddComponent and registers this same component, so nothing is
                // destroyed and callers never get null.
                hcm = new GameObject().AddComponent<HighlighterControllerManager>();
                hcm.name = "HighlightControllerManager";
            }
            return hcm;
        }
    }
}
