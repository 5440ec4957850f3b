/*
 * Dims this HUD while its parent entity is not the globally selected object and restores it when
 * selected. Update compares the selection each frame, and two flags make each alpha change run
 * once per transition rather than every frame. SetImagesAlpha then walks all descendant Images and
 * TextMeshPro labels.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using TMPro;

public class FadeHudBasedOnSelection : MonoBehaviour
{
    public Entity entity;
    /// <summary>
    /// Both flags start false, so the first Update applies one of the two alphas whichever state
    /// holds.
    /// </summary>
    bool fadein = false;
    bool fadeOut = false;

    public List<Transform> transList = new List<Transform>();

    void Start()
    {
        // Overwrites any inspector value; stays null when no Entity sits on this object or a
        // parent, and Update then does nothing.
        entity = GetComponentInParent<Entity>();
        foreach (Transform trans in transform)
        {
            transList.Add(trans);
        }
    }

    void Update()
    {
        if (entity != null)
        {
            if (Solnelix.FindInteractableObjects.Instance.Selectable == entity.gameObject)
            {
                if (!fadein)
                {
                    SetImagesAlpha(1f);
                    fadein = true;
                    fadeOut = false;
                }

            }
            else
            {
                if (!fadeOut)
                {
                    // Example: deselecting sets every image and text alpha to 0.6 once;
                    // reselecting sets them back to 1.
                    SetImagesAlpha(0.6f);
                    fadeOut = true;
                    fadein = false;
                }

            }
        }
    }

    void SetImagesAlpha(float _a)
    {
        // Includes this object itself; inactive children are skipped by this overload, so they
        // keep their previous alpha until the next transition.
        Transform[] transChilds = GetComponentsInChildren<Transform>();
        foreach(Transform _child in transChilds)
        {
            if (_child.GetComponent<Image>() != null)
            {
                Color col = _child.GetComponent<Image>().color;
                    col.a = _a;
                _child.GetComponent<Image>().color = col;
            }

            if (_child.GetComponent<TextMeshProUGUI>() != null)
            {
                Color _col = _child.GetComponent<TextMeshProUGUI>().color;
                _col.a = _a;
                _child.GetComponent<TextMeshProUGUI>().color = _col;
            }
        }
    }

}
