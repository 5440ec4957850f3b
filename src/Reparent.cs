/*
 * Moves this object up the hierarchy by parentLevels steps, either once in Start or, when
 * triggerOnGameStart is set, each time the initialisation manager's onGameStartEvery event fires.
 */
using UnityEngine;

public class Reparent : MonoBehaviour
{
    /// <summary> The levels to change to the parent by. </summary>
    public int parentLevels;

    [Tooltip("If false, this will happen on regular Start.")]
    [SerializeField]
    private bool triggerOnGameStart;

    void Start()
    {
        if (!triggerOnGameStart)
        {
            ModifyParent();
        } else
        {
            InitialisationManager.Instance.onGameStartEvery += ModifyParent;
        }
    }

    private void ModifyParent()
    {
        for (int i = 0; i < parentLevels; ++i)
        {
            // Once the object reaches the root, the remaining iterations change nothing.
            if (transform.parent != null)
            {
                transform.parent = transform.parent.parent;
            }
        }
    }
}
