/*
 * Each frame casts three rays from marker objects and feeds the absolute world z of each hit, plus
 * a small offset, into three hole vectors on the laser material.
 */
using UnityEngine;

public class ScannerIntersectionRays : MonoBehaviour
{
	private void Start()
	{
	}

	private void Update()
	{
		// Origin is the ray point's world position; a missed ray keeps the last depth.
		if (this.RayPoint1 != null && Physics.Raycast(this.RayPoint1.transform.position, this.RayPoint1.transform.forward, out this.hit1))
		{
			this.z1 = this.hit1.point.z;
			// Abs keeps the depth positive whichever side of the world origin the hit lies; a hit
			// at z = -2.3 gives 2.4.
			this.z1 = Mathf.Abs(this.z1) + 0.1f;
		}
		if (this.RayPoint2 != null && Physics.Raycast(this.RayPoint2.transform.position, this.RayPoint2.transform.forward, out this.hit2))
		{
			this.z2 = this.hit2.point.z;
			// This ray adds 0.5 rather than 0.1, so a hit at z = 2 gives 2.5.
			this.z2 = Mathf.Abs(this.z2) + 0.5f;
		}
		if (this.RayPoint3 != null && Physics.Raycast(this.RayPoint3.transform.position, this.RayPoint3.transform.forward, out this.hit3))
		{
			this.z3 = this.hit3.point.z;
			this.z3 = Mathf.Abs(this.z3) + 0.1f;
		}
		if (this.laserRenderer != null)
		{
			this.laserRenderer.material.SetVector("_Hole1Pos", new Vector4(-0.27f, 0f, this.z1, 0.45f));
			this.laserRenderer.material.SetVector("_Hole2Pos", new Vector4(0f, 0f, this.z2, 0.35f));
			this.laserRenderer.material.SetVector("_Hole3Pos", new Vector4(0.27f, 0f, this.z3, 0.46f));
		}
	}

	public GameObject RayPoint1;

	public GameObject RayPoint2;

	public GameObject RayPoint3;

	private RaycastHit hit1;

	private RaycastHit hit2;

	private RaycastHit hit3;

	private float z1;

	private float z2;

	private float z3;

	public Renderer laserRenderer;
}
