/*
 * Gives the Image its own blur material and moves _Size from blurStrengthStart to
 * blurStrengthFinal over duration seconds of unscaled time. With alterTimeWithBlur set, it also
 * drives TimeManager's CurrentTime from 1 down to 0 in step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class FadeInBlur : MonoBehaviour
{
    public float duration = 1;
    public float blurStrengthStart;
    public float blurStrengthFinal = 1;
    public Material tempMat;
    public bool alterTimeWithBlur;
    // Use this for initialization
    void Start()
    {
        // A new material per instance keeps other Images from sharing the blur value.
        tempMat = new Material(Shader.Find("Custom/SimpleGrabPassBlur"));
        gameObject.GetComponent<Image>().material = tempMat;
        tempMat.SetFloat("_Size", blurStrengthStart);
        StartCoroutine(LerpBlurStrength(blurStrengthStart, blurStrengthFinal));
    }

    private IEnumerator LerpBlurStrength(float _startStrength, float _endStrength)
    {
        float progress = 0;
        while (progress < 1)
        {
            // With duration 1, progress 0.25 sets time to 0.75. The last step can pass 1 and write
            // a negative time, which the call after the loop replaces with 0.
            progress += Time.unscaledDeltaTime / duration;
            var tempStrength = Mathf.Lerp(_startStrength, _endStrength, progress);
            tempMat.SetFloat("_Size", tempStrength);
            SetCurrentTime(1f - progress);
            yield return null;
        }
        SetCurrentTime(0);
    }

    private void SetCurrentTime(float _val)
    {
        if(alterTimeWithBlur)
        {
            TimeManager.Instance.CurrentTime = _val;
        }
    }
}
