/*
 * Moves an object back and forth along a direction vector on a sine curve, and can play a sound
 * once per cycle. Update lerps between the start position and start plus direction. It uses a
 * phase t that advances speed full cycles per second while the saved movement flag allows it. The
 * MakeNoise coroutine watches the same phase and plays an environment audio source found under
 * rootGO.
 */
using UnityEngine;
using System.Collections;

public class SinTranslate : MonoBehaviour {

    public Vector3 direction;
    [Tooltip("\"Up + down\"s per second")]
    public float speed = 1f;
    public float soundOffset;
    public AudioLibrary audioLib;
    private EnvironmentAudio envAudio;
    public GameObject rootGO;

    [SerializeField] private bool randomStartOffset = true;

    private Vector3 start;
    private Vector3 end;
    private float t;
    private float randomOffset;
    private float nextSound = -1f;

    [GameSave] public bool allowMovement = true;
	
	void Awake () {
        if (randomStartOffset) {
            // A random phase in [0, 2π) starts each instance at a different point of the cycle.
            randomOffset = Random.Range(0f, (Mathf.PI * 2));
        }
        start = transform.position;
        t = randomOffset;
        if (rootGO != null) {
            envAudio = rootGO.GetComponentInChildren<EnvironmentAudio>();
        }
        if (audioLib != null && audioLib.clips.Count > 0) {
            StartCoroutine(MakeNoise());
        }
    }
	
	void Update () {
        end = start + direction;
        if (allowMovement)
        {
            transform.position = Vector3.Lerp(start, end, NormalizedSin(t));
            t += Time.deltaTime * speed * 2 * Mathf.PI;
        }
    }

    private IEnumerator MakeNoise() {
        while (audioLib != null && audioLib.clips.Count > 0) {

            if (nextSound < t) {
                if (nextSound > 0) {
                    if (envAudio != null) {
                        envAudio.PlaySource();
                    } else if (rootGO != null) {
                        envAudio = rootGO.GetComponentInChildren<EnvironmentAudio>();
                    }
                }
                // Schedules the next sound at the start of the current cycle plus soundOffset+1
                // cycles. Example: t = 7.0 and soundOffset 0 give 7.0 − 0.717 + 6.283 ≈ 12.566.
                // The first pass only schedules, because nextSound starts at −1.
                nextSound = t - (t % (Mathf.PI * 2)) + (soundOffset + 1) * Mathf.PI * 2;
            }
            // The coroutine stops for good once no audio source is found.
            if (envAudio == null) {
                break;
            }

            yield return null;
        }
    }

    private float NormalizedSin(float _t) {
        // The 1.5π shift makes the curve 0 at t = 0 and 1 at t = π, so motion begins at the start
        // position.
        return Mathf.Sin(_t + (1.5f * Mathf.PI)) * 0.5f + 0.5f;
    }
    private float NormalizedToRad(float _t) {
        return _t * 2 * Mathf.PI;
    }

    public void AllowMovement(bool _val)
    {
        allowMovement = _val;
    }
}
