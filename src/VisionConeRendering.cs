/*
 * A singleton holding the vision cone colours for the calm, suspicious and alert states at normal
 * and low visibility, plus a write-only rendering flag.
 */
using UnityEngine;

public sealed class VisionConeRendering : MonoBehaviour 
{
	bool updateVisionRendering = false;

    public Color calmColour = Color.green;
    public Color suspiciousColour = Color.yellow;
    public Color alertColor = Color.red;
    public Color lowVisCalmColour = Color.green;
    public Color lowVisSuspiciousColour = Color.yellow;
    public Color lowVisAlertColor = Color.red;

    /// <summary>
    /// Each Awake overwrites this, so the instance that woke last is the one returned; it stays
    /// null until an Awake runs.
    /// </summary>
    private static VisionConeRendering instance = null;

    private void Awake()
    {
        instance = this;
    }

    public bool RenderVision 
    {
		set {updateVisionRendering = value;}
	}

    public static VisionConeRendering Instance { get { return instance; } }
}
