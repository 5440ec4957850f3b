/*
 * Singleton that gathers the BlackBar children and starts their show or hide coroutines together;
 * ToggleBar picks the opposite of the direction the bars last reported through lerpDirection.
 */
using UnityEngine;
using System.Collections.Generic;
using Solnelix;


public class BlackBarsController : MonoBehaviour {
    public enum LerpingDirection { In, Out }
    //local vars
    private static BlackBarsController BBC;
    private List<BlackBar> blackbars = new List<BlackBar>();

    public LerpingDirection lerpDirection = LerpingDirection.Out;
    public float percentageOfScreen = 15;
    
    // Awake
    void Awake()
    {
        BBC = this;
        // Only children present at Awake are collected; bars added later are not driven.
        GetComponentsInChildren<BlackBar>(blackbars);
    }

	// Use this for initialization
	void Start () {
        
	}

    void ToggleBar()
    {
        // Halting this controller's coroutines stops any bar animation still running, so two lerps
        // never fight over the same scale.
        StopAllCoroutines();
        switch (lerpDirection)
        {
            case LerpingDirection.In:
                HideBars();
                break;
            case LerpingDirection.Out:
                ShowBars();
                break;
        }
    }

    public void ShowBars()
    {
        foreach (BlackBar i in blackbars)
        {
            StartCoroutine(i.Show());
        }
    }
    public void HideBars()
    {
        foreach (BlackBar i in blackbars)
        {
            StartCoroutine(i.Hide());
        }
    }

    public static BlackBarsController Instance
    {
        get { return BBC; }
    }
}
