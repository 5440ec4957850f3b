/*
 * Gives scene-wide access to a parent object holding all roof models, shown or hidden as one unit;
 * the last instance to run Awake becomes Instance.
 */
using UnityEngine;

public class Roof : MonoBehaviour
{
    [Tooltip("Parent object of all roof models.")]
    [SerializeField]
    private GameObject roofRoot;
    private static Roof instance;

    public static Roof Instance
    {
        get
        {
            return Roof.instance;
        }
    }

    private void Awake()
    {
        instance = this;
    }

    public void EnableRoof()
    {
        roofRoot.SetActive(true);
    }

    public void DisableRoof()
    {
        roofRoot.SetActive(false);
    }
}
