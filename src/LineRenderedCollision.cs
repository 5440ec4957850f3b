using UnityEngine;

/// <summary>
/// Shortens a line's end point to stop at whatever the forward ray hits.
/// </summary>
public class LineRenderedCollision : MonoBehaviour
{
    public LineRenderer lineRenderer;
    float endPosZ;
    RaycastHit hit = new RaycastHit();
    float originalZ;
    // Use this for initialization
    void Start()
    {
        // The line's second point is treated as a local z length and used as the maximum.
        originalZ = lineRenderer.GetPosition(1).z;
    }

    // Update is called once per frame
    void Update()
    {
        Debug.DrawRay(lineRenderer.gameObject.transform.position, lineRenderer.gameObject.transform.forward * 1000, Color.green);
        if (Physics.Raycast(lineRenderer.gameObject.transform.position, lineRenderer.gameObject.transform.forward, out hit))
        {
            var linePos = lineRenderer.GetPosition(1);
            float tempHitZ;
            // Only the world z difference is used, minus a 0.05 gap, so this matches the hit
            // distance only when the ray runs along world z.
            tempHitZ = Mathf.Abs(lineRenderer.gameObject.transform.position.z - hit.point.z) - 0.05f;
            if (tempHitZ < originalZ)
            {
                // The line is shortened to the hit and restored to full length once the hit clears.
                lineRenderer.SetPosition(1, new Vector3(0, 0, tempHitZ));
            }
            else
            {
                lineRenderer.SetPosition(1, new Vector3(0, 0, originalZ));
            }
        }
        else
        {
            lineRenderer.SetPosition(1, new Vector3(0, 0, originalZ));
        }
    }
}
