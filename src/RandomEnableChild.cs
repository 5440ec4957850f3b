/*
 * On Awake, activates one randomly chosen GameObject and deactivates the rest, choosing from
 * specificChildren when it has entries and otherwise from the direct children of this transform.
 */
using System;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using UnityEngine.AI;
using Solnelix;
using UnityEngine;

using System.Linq;
using UnityEngine.UI;



using AdvancedInspector;
using TMPro;


public class RandomEnableChild : MonoBehaviour
{
    public List<GameObject> specificChildren = new List<GameObject>();


    void Awake()
    {
        int enableChild = 0;
        bool enabled = false;
        if(specificChildren.Count > 0)
        {
            // The int overload of Random.Range excludes the upper bound, so the pick lies between
            // 0 and Count - 1. A null entry can still be picked, in which case every listed object
            // ends up inactive.
            enableChild = UnityEngine.Random.Range(0, specificChildren.Count);
            for(int i = 0; i < specificChildren.Count; i++)
            {
                if(specificChildren[i] != null)
                {
                    enabled = false;
                    if(i == enableChild)
                    {
                        enabled = true;
                    }

                    specificChildren[i].gameObject.SetActive(enabled);
                }
                
            }
        }
        else
        {
            enableChild = UnityEngine.Random.Range(0, this.transform.childCount);

		    for (int i = 0; i < this.transform.childCount; i++)
	        {
                enabled = false;
                if(i == enableChild)
                {
                    enabled = true;
                }
			    transform.GetChild(i).gameObject.SetActive(enabled);
		    }
        }
    }
}
