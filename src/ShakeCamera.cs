/*
 * Shakes a transform by offsetting its local X and Z for a set time, leaving Y unchanged, then
 * puts it back where it started. CrazyShake jumps to a fresh random point each frame, while
 * PerlinShake follows smooth noise that fades out. The setters change the tuning values, and
 * ResetToOriginals restores the ones cached in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//https://answers.unity.com/questions/1180363/2d-camera-perlin-shake.html

public class ShakeCamera : MonoBehaviour
{
    public Transform transformToShake;
    public float radius = 1;
    public float duration = 10;
    public float magnitude = 0.1f;
    public float speed = 5;

    public float shakeAmount;

    public float shakeTimer;

    float startDuration;
    float startMagnitude;
    float StartSpeed;


    void Start()
    {

        // Cached so ResetToOriginals can undo changes made through the setters.
        startDuration = duration;
        startMagnitude = magnitude;
        StartSpeed = speed;
    }

    IEnumerator CrazyShake(float _radius, float _duration)
    {
        float elapsed = 0.0f;

        // Captured when the shake begins, so a shake started while another is running records the
        // already offset position as its origin.
        Vector3 originalPos = transformToShake.localPosition;

        while (elapsed < _duration)
        {

            elapsed += Time.deltaTime;

            // A random point inside a circle of the given radius, whose x moves local X and whose
            // y moves local Z.
            Vector2 shakePos = Random.insideUnitCircle * _radius;

            transformToShake.localPosition = new Vector3(originalPos.x + shakePos.x, originalPos.y,
                originalPos.z + shakePos.y);
            yield return null;
        }

        transformToShake.localPosition = originalPos;
    }

    public void StartPerlinShake()
    {
        StartCoroutine(PerlinShake(this.duration));

    }

    public void StartCrazyShake()
    {
        StartCoroutine(CrazyShake(this.radius, this.duration));

    }



    /// <summary>
    /// ShakeCam function with Perlin Noise
    /// Concept: https://answers.unity.com/questions/1180363/2d-camera-perlin-shake.html
    /// </summary>
    /// <param name="_duration"></param>
    /// <returns></returns>
    public IEnumerator PerlinShake(float _duration)
    {


        float elapsed = 0.0f;
        Vector3 originalPos = transformToShake.localPosition;
        // A random offset into the noise, so each shake samples a different stretch.
        float randomStart = Random.Range(-1000.0f, 1000.0f);


        while (elapsed < _duration)
        {

            elapsed += Time.deltaTime;

            // Divides by the duration field, which matches _duration when the shake is started
            // through StartPerlinShake. At 0.25 through the damper is 1, at 0.75 it is 0.5, and at
            // the end it is 0.
            float percentComplete = elapsed / duration;

            // We want to reduce the shake from full power to 0 starting half way through
            float damper = 1.0f - Mathf.Clamp(2.0f * percentComplete - 1.0f, 0.0f, 1.0f);

            // Calculate the noise parameter starting randomly and going as fast as speed allows
            float alpha = randomStart + speed * percentComplete;

            // map noise to [-1, 1]
            float x = Mathf.PerlinNoise(alpha, 0.0f) * 2.0f - 1.0f;
            // Sampling along separate axes gives X and Z two independent curves.
            float y = Mathf.PerlinNoise(0.0f, alpha) * 2.0f - 1.0f;

            x *= magnitude * damper;
            y *= magnitude * damper;

            transformToShake.localPosition = new Vector3(originalPos.x + x, originalPos.y, originalPos.z + y);

            yield return null;
        }

        transformToShake.localPosition = originalPos;

    }

    #region SETTERS

    public void SetDuration(float _duration)
    {
        duration = _duration;
    }

    public void SetMagnitude(float _mag)
    {
        magnitude = _mag;
    }

    public void SetSpeed(float _speed)
    {
        speed = _speed;
    }

    #endregion

    public void ResetToOriginals()
    {
        speed = StartSpeed;
        magnitude = startMagnitude;
        duration = startDuration;
    }

}
