/*
 * Drives the attached lightning renderer's throttle from the mouse each frame: high while pressed,
 * low otherwise.
 */
using UnityEngine;

using Spektr;
public class Tester : MonoBehaviour {
    void Update()
    {
        LightningRenderer lRenderer = GetComponent<LightningRenderer>();
        lRenderer.throttle = Input.GetMouseButton(0) ? 0.4f : 0.045f;
    }

    void OnGUI()
    {
        GUI.Label(new Rect(0f, 0f, 200f, 200f), "Press mouse button to burst.");
    }
}
