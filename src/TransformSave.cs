/*
 * Saves a transform's local position, rotation and scale by copying them into GameSave fields
 * every frame. After a slot load, OnPostLoad applies the saved values back and refreshes child
 * entities' grid objects. Only then may Update resume copying, so the loaded values are not
 * overwritten before they are applied.
 */
using UnityEngine;
using Solnelix;
using Solnelix.Saving;

public class TransformSave : GameBehaviour
{
	[GameSave, HideInInspector, SerializeField]
	protected Vector3 localPosition;
	[GameSave, HideInInspector, SerializeField]
	protected Vector3 localEulerRotation;
	[GameSave, HideInInspector, SerializeField]
	protected Vector3 localScale;
	
	private bool allowUpdating = false;
	
	public override void OnPostLoad ()
	{
		base.OnPostLoad();
		
		if (LoadLevel.LoadingFromSlot)
		{
			transform.localScale = localScale;
			transform.localPosition = localPosition;
			transform.localRotation = Quaternion.Euler(localEulerRotation);
			
			// This should correct all the refs, and gridObject positions ect.
			Entity[] entities = GetComponentsInChildren<Entity>();
			foreach( Entity entity in entities )
			{
				entity.UpdateGridObjects();
			}
		}
		
		allowUpdating = true;
	}
	
	protected void Update()
	{
		UpdateTransformVariables();
	}
	
	private void UpdateTransformVariables()
	{
		if (allowUpdating)
		{
			localPosition = transform.localPosition;
			localEulerRotation = transform.localRotation.eulerAngles;
			localScale = transform.localScale;
		}
	}
}
