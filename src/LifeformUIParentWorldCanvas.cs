/*
 * Toggles and fades parts of an entity's world-space HUD: the stats bar through its serialized
 * reference, and the AP counter, which is found lazily among the direct children.
 */
using UnityEngine;
using UnityEngine.UI;

public class LifeformUIParentWorldCanvas : MonoBehaviour
{
    public DisplayLifeformStatsBar statsBar;
    GameObject apCounterObject;
    public CanvasGroup canvasGroup;

    public void EnableStatsBar(bool _enable)
    {
        if (statsBar != null)
            statsBar.gameObject.SetActive(_enable);
    }

    public void EnableAPCounterBar(bool _enable)
    {
        GetAPCounter().SetActive(_enable);
    }

    public void SetStatsBarAlpha(float _alpha)
    {
        if (statsBar != null)
            statsBar.SetAlpha(_alpha);
    }

    /// <summary>
    /// Caches the result; the loop has no break, so with several APCounter children the last one
    /// wins. A null result is not cached, so the search repeats on later calls.
    /// </summary>
    public GameObject GetAPCounter()
    {
        if (apCounterObject == null)
        {
            foreach (Transform child in transform)
            {
                if (child.GetComponent<APCounter>() != null)
                {
                    apCounterObject = child.gameObject;
                }
            }
        }
        return apCounterObject;
    }
}
