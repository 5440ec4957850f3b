/*
 * Switches the scene between two lighting schemes by activating one parent object and deactivating
 * the other, then telling every registered PrefabbedLight to do the same.
 */
using System.Collections.Generic;
using UnityEngine;

public class LightManager : MonoBehaviour
{

    static LightManager instance;

    [SerializeField]
    private GameObject scheme1Parent;
    [SerializeField]
    private GameObject scheme2Parent;
    [HideInInspector]
    public List<PrefabbedLight> prefabbedLights;

    // Use this for initialization
    void Awake ()
    {
        instance = this;
        // Created in Awake so PrefabbedLights can register in their Start, which runs after the
        // scene's Awake calls.
        prefabbedLights = new List<PrefabbedLight>();
    }
    void Start()
    {
        instance = this;
        
    }
	
    #region Lighting Control
    /// <summary>
    /// Turns on scheme1
    /// </summary>
	public void InvokeScheme1Change(float _delay = 0)
    {
        // Invoke calls by method name, so renaming TurnOnScheme1 or TurnOnScheme2 breaks these
        // delayed calls without a compile error.
        Invoke("TurnOnScheme1", _delay);
    }
    /// <summary>
    /// turns on schme2
    /// </summary>
    public void InvokeScheme2Change(float _delay = 0)
    {
        Invoke("TurnOnScheme2", _delay);
    }

    public void TurnOnScheme1()
    {
        scheme2Parent.SetActive(false);
        scheme1Parent.SetActive(true);
        for (int i = 0; i < prefabbedLights.Count; i++)
        {
            prefabbedLights[i].TurnOnScheme1();
        }
    }
    public void TurnOnScheme2()
    {
        scheme1Parent.SetActive(false);
        scheme2Parent.SetActive(true);
        for (int i = 0; i < prefabbedLights.Count; i++)
        {
            prefabbedLights[i].TurnOnScheme2();
        }
    }
    #endregion

    public static LightManager Instance
    {
        get
        {
            return instance;
        }
    }
}
