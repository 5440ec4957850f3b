/*
 * Sets this object's scale to the world bounds size of the nearest collider among its ancestors,
 * found once in Start and searched from the parent upward, so its own collider is ignored; with
 * none found the scale is left unchanged.
 */
using UnityEngine;

public class ScaleParticlesFromBound : MonoBehaviour
{
	private Collider targetCollider;
	private void GetMeshFilterParent(Transform t)
	{
		if (t != null && t.parent != null)
		{
			Collider component = t.parent.GetComponent<Collider>();
			if (component == null)
			{
				GetMeshFilterParent(t.parent);
			}
			else
			{
				targetCollider = component;
			}
		}
	}
	private void Start()
	{
		GetMeshFilterParent(base.transform);
		if (targetCollider == null)
		{
			return;
		}
		Vector3 localScale = targetCollider.bounds.size;
		base.transform.localScale = localScale;
	}
	private void Update()
	{
	}
}
