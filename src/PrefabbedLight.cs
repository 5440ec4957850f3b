/*
 * Holds one child root per lighting scheme, registers with LightManager in Start and flips those
 * roots when LightManager switches schemes.
 */
using UnityEngine;

public class PrefabbedLight : MonoBehaviour {

    public GameObject scheme1Parent;
    public GameObject scheme2Parent;

    // Use this for initialization
    void Start ()
    {
        // With no LightManager, this light never follows scheme changes.
        if(LightManager.Instance != null && LightManager.Instance.prefabbedLights != null)
        LightManager.Instance.prefabbedLights.Add(this);
       
    }
	
	// Update is called once per frame
	void Update ()
    {
		
	}

    public void TurnOnScheme1()
    {
        scheme2Parent.SetActive(false);
        scheme1Parent.SetActive(true);
    }
    public void TurnOnScheme2()
    {
        scheme1Parent.SetActive(false);
        scheme2Parent.SetActive(true);
    }
}
