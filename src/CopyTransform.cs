/*
 * Every frame, copies another transform's local position and rotation onto this object, keeping
 * the copied values visible in public fields.
 */
using UnityEngine;

public class CopyTransform : MonoBehaviour
{

    public Transform transformToCopy;
    public Vector3 pos;
    public Quaternion quaternion;

	void Start ()
    {

	}
	
	void Update ()
    {
        pos = transformToCopy.localPosition;
        quaternion = transformToCopy.localRotation;

        transform.localPosition = pos;
        transform.localRotation = quaternion;
	}
}
