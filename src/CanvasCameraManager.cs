/*
 * Holds a list of canvases and sets their world camera. It pulls the camera from CanvasCamera when
 * that component woke first and found no manager to push to.
 */
using System.Collections.Generic;
using UnityEngine;

public class CanvasCameraManager : MonoBehaviour
{

    #region private/protected properties
    [SerializeField]
    private List<Canvas> canvases;

    private static CanvasCameraManager instance;
    #endregion
    #region unity methods
    // Awake is called when the script instance is being loaded.
    void Awake()
    {
        instance = this;

        // Covers the wake order in which CanvasCamera ran first and had no manager to push to.
        if (CanvasCamera.Instance)
        {
            SetCanvasCamera(CanvasCamera.Instance.Cam);
        }
    }
    #endregion
    #region public methods
    public void SetCanvasCamera(Camera _cam)
    {
        // Every listed canvas gets the same camera; an empty list does nothing.
        for(int i = 0; i < canvases.Count; ++i)
        {
            canvases[i].worldCamera = _cam;
        }
    }
    #endregion
    #region properties
    public static CanvasCameraManager Instance { get { return instance; } }
    #endregion
}
