/*
 * Each frame, places this object at the local pose that OVRInput reports for the selected
 * controller.
 */
using UnityEngine;

public class TouchController : MonoBehaviour {

    public OVRInput.Controller controller;

    void Update()
    {
        transform.localPosition = OVRInput.GetLocalControllerPosition(controller);
        transform.localRotation = OVRInput.GetLocalControllerRotation(controller);
    }
}
