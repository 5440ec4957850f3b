/*
 * Click handler that starts the assigned GroupAttack and does nothing if none is set.
 */
using UnityEngine;

public class GroupAttackButton : MonoBehaviour {
    [SerializeField]
    private GroupAttack groupAttack;

    public void OnClick()
    {
        if(!groupAttack)
        { return; }

        groupAttack.StartGroupAttack();
    }
}
