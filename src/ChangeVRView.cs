/*
 * Each frame, snaps this object to one of two reference transforms, based on whether VRManager
 * reports VR enabled and CutsceneManager reports a cutscene playing. Each snap happens only when
 * that state changes, guarded by boolean latches, so other code can move the object in between.
 */
using UnityEngine;

public class ChangeVRView : MonoBehaviour
{
    public Transform tempTransform;
    public Transform originalTransform;

    private Vector3 originalPos;
    private Quaternion originalRot;

    private bool change;
    private bool once, once2, once3;

    private Transform objTransform;

	void Start ()
    {
        originalPos = transform.position;
        originalRot = transform.rotation;

        objTransform = transform;
	}
	
	void Update ()
    {
	    if (VRManager.Instance.vrEnabled)
        {
            // Cleared on every VR frame so that leaving VR applies tempTransform again, while once
            // and once2 are left as they were outside VR.
            once3 = false;

            if (CutsceneManager.Instance.CutscenePlaying)
            {
                if (!once)
                {
                    transform.position = originalTransform.position;
                    transform.rotation = originalTransform.rotation;
                    once = true;
                    once2 = false;
                }
            }
            else
            {
                if (!once2)
                {
                    transform.position = tempTransform.position;
                    transform.rotation = tempTransform.rotation;
                    once = false;
                    once2 = true;
                }
            }
        }
        else
        {
            if (!once3)
            {
                transform.position = tempTransform.position;
                transform.rotation = tempTransform.rotation;
                once3 = true;
            }
        }
        
	}
}
