/*
 * Flashes an up or down arrow and hides both arrows two seconds later; enabling or disabling the
 * object also hides them.
 */
using UnityEngine;

public class CounterArrowsUI : MonoBehaviour
{

    [SerializeField]
    private GameObject counterUp;

    [SerializeField]
    private GameObject counterDown;

    private float activeTime = 2f;

    private void OnEnable()
    {
        ResetArrows();
    }

    private void OnDisable()
    {
        ResetArrows();
    }

    public void DoUp()
    {
        counterUp.SetActive(true);
        // Invoke finds the method by its name string, so renaming ResetArrows would stop this
        // timer from finding it; each call schedules its own reset.
        Invoke("ResetArrows", activeTime);
    }

    public void DoDown()
    {
        counterDown.SetActive(true);
        Invoke("ResetArrows", activeTime);
    }

    private void ResetArrows()
    {
        counterUp.SetActive(false);
        counterDown.SetActive(false);
    }
}
