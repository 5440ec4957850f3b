/*
 * Click handler that cancels the assigned GroupAttack's attack. With nothing assigned, it returns
 * without doing anything.
 */
using UnityEngine;
using Solnelix;

public class GroupAttackCancelButton : MonoBehaviour {
    [SerializeField]
    private GroupAttack groupAttack;

	public void OnClick(){

		if(!groupAttack){
			return;
		}
		
		groupAttack.CancelGroupAttack();
		
	}

}
