/*
 * Slides the object forward by distance over timeToMove seconds. It then shows gloopExplosion,
 * hides gloopSphere half a second later and destroys itself after three more seconds.
 */
using System.Collections;
using UnityEngine;

public class AssimilateEffect : MonoBehaviour
{
    private Vector3 endPosition;

    public GameObject gloopSphere;
    public GameObject gloopExplosion;
    public float distance = 1;
    public float timeToMove = 1;

    // Use this for initialization
    void Start()
    {
        endPosition = transform.position + (transform.forward * distance);
        StartCoroutine(MoveToPosition(transform, endPosition, timeToMove));
    }

    public IEnumerator MoveToPosition(Transform transform, Vector3 position, float timeToMove)
    {
        var currentPos = transform.position;
        var t = 0f;
        while (t < 1)
        {
            // With timeToMove 1 at 60 fps, t grows by about 0.017 a frame, and Lerp clamps any
            // overshoot past 1 to the end position.
            t += Time.deltaTime / timeToMove;
            transform.position = Vector3.Lerp(currentPos, position, t);
            yield return null;
        }
        gloopExplosion.SetActive(true);
        yield return new WaitForSeconds(.5f);
        gloopSphere.SetActive(false);
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }
}
