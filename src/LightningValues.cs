using UnityEngine;
using Spektr;

public class LightningValues : MonoBehaviour {
    float duration = 1;//sets the default lignting duration to one second

    //used in flash stuffs
    public void SetLightningPower(float _power)
    {
        LightningRenderer lRenderer = GetComponent<LightningRenderer>();
        lRenderer.throttle = _power;
    }

    //used in flash stuffs
    public void DisableLightning(float _timer = 0f)
    {
        // LightningDamage reads this value through LightningDuration. Until this method is called,
        // the duration stays 1 second.
        duration = _timer;
        // Invoke finds the method by its name as a string, so renaming DisableLightningObject
        // stops the object from being deactivated.
        Invoke("DisableLightningObject", _timer);
    }
    void DisableLightningObject()
    {
        gameObject.SetActive(false);
    }
    public float LightningDuration
    {
        get
        {
            return duration;
        }
    }
}
