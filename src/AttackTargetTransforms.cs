/*
 * Gives attackers an aim point: the transform in the serialized list that lies nearest to a
 * reference transform, or this object's own transform when the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;
using Game;
using Game.Actions;

public class AttackTargetTransforms : MonoBehaviour
{
	[SerializeField]
	private List<Transform> attackTargetTransforms = new List<Transform>();

	public List<Transform> TargetTransforms{
		get{
			return attackTargetTransforms;
		}
	}

	public Transform ClosestTransform(Transform _referenceTrans){
		Transform closest = null;
		for(int i = 0; i < attackTargetTransforms.Count; i++){
			if(closest == null || Vector3.Distance(attackTargetTransforms[i].transform.position, _referenceTrans.position) < Vector3.Distance(closest.position, _referenceTrans.position)){
				closest = attackTargetTransforms[i];
			}
		}
		// Falls back to this object when the list has no entries, so callers always get a
		// transform back.
		if(closest == null){
			closest = this.transform;
		}
		return closest;
	}
	
}
