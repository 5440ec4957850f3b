/*
 * Polls a scrollbar each frame and fires the trigger once, when its value approximately equals
 * scrollValue, which defaults to 1, the end of the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using AdvancedInspector;

public class ScrollBarValueTrigger : Trigger {

    public Scrollbar scrollBar;
    public float scrollValue = 1.0f;

    void Update()
    {
        if (!Triggered && scrollBar != null)
        {
            if (Mathf.Approximately(scrollBar.value, scrollValue))
            {
                SetOffTrigger();
            }
        }
    }

}
