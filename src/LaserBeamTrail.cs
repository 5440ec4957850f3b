/*
 * Draws a beam along this object's local z axis on LineRenderers[0], and each frame Update picks
 * one of three modes: with rayFiring it raycasts forward up to 100 units, with effectRayFiring it
 * aims from startPoint at publicEndPoint, and otherwise it retracts the beam. The tip (tempPos.z)
 * grows at 20 units per second toward endPointObjectPosition.z, which is the local depth of the
 * last spawned hit effect. The flag resetRay makes ResetRay run once when firing starts and
 * StopRay clears it. SetEffectPositions starts a timed shot that stops itself and then destroys
 * the object.
 */
using System.Collections.Generic;
using Solnelix;
using UnityEngine;

public class LaserBeamTrail : MonoBehaviour, ITracerEffect
{
	public LineRenderer[] LineRenderers;
	public LayerMask layerMask;
	public GameObject EffectOnHitObject;
	public GameObject startPointEffect;
	public GameObject trail;
	public Transform lightningStartPoint;
	public Transform lightningEndPoint;
	private Vector3 tempPos = Vector3.zero;
	public float duration = 2f;
	private RaycastHit hit;
	private RaycastHit oldRaycastHit;
	private Vector3 oldPosition = Vector3.zero;
	private Vector3 endPoint;
	private Vector3 endPointObjectPosition;
	private bool finished;
	private bool isColliding;
	private bool resetRay;
	private bool rotated;
	private bool rayFinished;
	private Transform startPoint;
	public Transform publicEndPoint;
	public bool rayFiring;
	public bool effectRayFiring;
	public List<GameObject> effectObjects = new List<GameObject>();
	private void Start()
	{
	}
	private void Update()
	{
		if (rayFiring)
		{
			ShootRayForward();
		}
		else if (effectRayFiring)
		{
			ShootRayAtPoint(startPoint, publicEndPoint);
		}
		else
		{
			StopRay();
		}
	}
	/// <summary>
	/// Zeroes both beam ends and the growth state so the next shot grows out from the origin again.
	/// </summary>
	private void ResetRay()
	{
		LineRenderers[0].SetPosition(0, Vector3.zero);
		LineRenderers[0].SetPosition(1, Vector3.zero);
		lightningStartPoint.localPosition = Vector3.zero;
		lightningEndPoint.localPosition = Vector3.zero;
		tempPos = Vector3.zero;
		endPoint = Vector3.zero;
		finished = false;
		rotated = false;
		rayFinished = false;
		trail.SetActive(true);
		isColliding = false;
		resetRay = true;
	}
	/// <summary>
	/// With the default duration of 2, retraction starts at 2 seconds and the object is destroyed
	/// at 2.2 seconds.
	/// </summary>
	public void SetEffectPositions(Transform _startTransform, Transform _targetTransform)
	{
		startPoint = _startTransform;
		publicEndPoint = _targetTransform;
		ShootRayAtPoint(_startTransform, _targetTransform);
		effectRayFiring = true;
		Invoke("StopRayAndDelete", duration);
		Invoke("DestroyRay", duration + 0.2f);
	}
	public string PlainEnglish(GameObject _prefab, string _aoePlainEnglish)
	{
		// A missing prefab gives an empty name, so the sentence is still built.
		string name		= (!_prefab) ? string.Empty : _prefab.name;
		string article	= Solnelix.StringExtensions.An_Or_A(name);

		return article + name + " will be connected between the user and " + _aoePlainEnglish + ".";
	}
	private void StopRayAndDelete()
	{
		ClearObjectList();
		effectRayFiring = false;
		StopRay();
	}
	private void DestroyRay()
	{
		Object.Destroy(base.gameObject);
	}
	private void ShootRayAtPoint(Transform _startPoint, Transform _endPoint)
	{
		if (!resetRay)
		{
			ResetRay();
		}
		if (_endPoint != null)
		{
			base.transform.position = _startPoint.position;
			Vector3 vector = _endPoint.position - _startPoint.position;
			// A turn limit of 1000 radians covers any angle, so this is the whole direction to the
			// target at forward's length, and the beam then lies on local z.
			Vector3 to = Vector3.RotateTowards(base.transform.forward, vector, 1000f, 0f);
			base.transform.rotation = Quaternion.LookRotation(to);
			endPoint = _endPoint.position;
		}
		startPointEffect.SetActive(value: true);
		// Hit effects are spawned again only after the origin has moved.
		if (oldPosition != base.transform.position)
		{
			SpawnObjectsAtPoint();
			oldPosition = base.transform.position;
		}
		ShootLaser();
		UpdateSpawnedObjectsPoints();
	}
	private void ShootRayForward()
	{
		if (!resetRay)
		{
			ResetRay();
		}
		startPointEffect.SetActive(value: true);
		RaycastHit info;
		if (Physics.Raycast(base.transform.position, base.transform.forward, out info, 100f, layerMask))
		{
			hit = info;
			endPoint = info.point;
			// A new hit effect is made when the ray hits another collider, hits again after
			// missing, or the origin has moved; clearing first keeps one effect, and resetting
			// finished lets the tip grow toward the new depth.
			if (oldRaycastHit.collider != hit.collider || !isColliding || oldPosition != base.transform.position)
			{
				ClearObjectList();
				isColliding = true;
				oldRaycastHit = hit;
				SpawnObjectsAtPoint();
				finished = false;
				oldPosition = base.transform.position;
			}
		}
		else
		{
			isColliding = false;
			// On a miss the target depth moves out at 20 units per second, so the tip keeps
			// extending.
			endPointObjectPosition.z += Time.deltaTime * 20f;
			ClearObjectList();
		}
		ShootLaser();
		UpdateSpawnedObjectsPoints();
	}
	private void StopRay()
	{
		if (!rayFinished)
		{
			startPointEffect.SetActive(value: false);
			Vector3 tailPos = LineRenderers[0].GetPosition(1);
			Vector3 tipPos = LineRenderers[0].GetPosition(0);
			// The tail moves toward the tip at 20 units per second only while the tip is ahead of
			// the origin and the tail has not passed it.
			if (tipPos.z > 0f && tailPos.z <= tempPos.z)
			{
				tailPos.z += Time.deltaTime * 20f;
				LineRenderers[0].SetPosition(1, tailPos);
				lightningStartPoint.localPosition = tailPos;
			}
			// Once the tail is within half a unit of the end, the beam collapses, the trail hides
			// and rayFinished halts retraction until ResetRay.
			if (lightningEndPoint.localPosition.z - 0.5 < lightningStartPoint.localPosition.z)
			{
				lightningStartPoint.localPosition = lightningEndPoint.localPosition;
				trail.SetActive(value: false);
				ClearObjectList();
				rayFinished = true;
			}
			resetRay = false;
		}
	}
	private void ClearObjectList()
	{
		for (int i = 0; i < effectObjects.Count; i++)
		{
			Object.Destroy(effectObjects[i]);
		}
		effectObjects.Clear();
	}
	private void ShootLaser()
	{
		// Within one unit of the target the tip snaps onto it: with a target of 10, a tip at 9.2
		// marks finished and is set to 10. Until then it grows by about 0.33 per frame at 60 fps.
		if (tempPos.z >= endPointObjectPosition.z - 1f)
		{
			finished = true;
		}
		if (!finished)
		{
			if (tempPos.z <= endPointObjectPosition.z)
			{
				tempPos.z += Time.deltaTime * 20f;
			}
		}
		else
		{
			tempPos.z = endPointObjectPosition.z;
		}
		lightningEndPoint.localPosition = tempPos;
		LineRenderers[0].SetPosition(0, tempPos);
	}
	private void SpawnObjectsAtPoint()
	{
		// The effect is placed at the world end point and parented to this object so that its
		// local z gives the beam length, then it is moved to tempPos.
		GameObject hitEffect = Object.Instantiate(EffectOnHitObject);
		if (hitEffect != null)
		{
			hitEffect.transform.position = endPoint;
			hitEffect.transform.parent = base.transform;
			endPointObjectPosition.z = hitEffect.transform.localPosition.z;
			hitEffect.transform.position = tempPos;
			hitEffect.SetActive(value: true);
		}
		effectObjects.Add(hitEffect);
	}
	private void UpdateSpawnedObjectsPoints()
	{
		for (int i = 0; i < effectObjects.Count; i++)
		{
			// Spawned effects are kept on the beam tip as it grows.
			effectObjects[i].transform.localPosition = tempPos;
		}
	}
	private void StartFiringRay()
	{
		rayFiring = true;
	}
	private void StopFiringRay()
	{
		rayFiring = false;
	}
}
