/*
 * Switches the scene between numbered schemes. One index decides which Scheme's objects are
 * enabled, which element of each per-scheme object list is active, and which lightmaps and probes
 * are loaded. The index is 1-based with -1 for none chosen, so index n selects schemes[n-1] and
 * list element n-1. It is saved with the game and reapplied after loading. ChooseScheme only
 * records it, while StartSchemeChanges and StartSchemeChange apply one through TurnOnSchemeX after
 * a delay; prefabbed objects add themselves to the list Awake creates.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;

[AdvancedInspector(false, false)]
public class SchemeManager : GameBehaviour
{
    private static SchemeManager instance;

    [HideInInspector] public List<PrefabbedSchemeObjectParent> prefabbedObjects;

    [Inspect]
    public List<GameObject> worldSchemeParentObjects = new List<GameObject>();

    [Inspect]
    [SerializeField]
    private List<Scheme> schemes = new List<Scheme>();
    /// <summary>
    /// 1-based; -1 means no scheme has been applied, and OnPostLoad then leaves the scene as it is.
    /// </summary>
    [GameSave]
    private int currentSchemeIndex = -1;

    #region Mono Behaviour
    protected override void Awake()
    {
        base.Awake();

        // The first instance keeps the static; any later one destroys its whole GameObject.
        if (!instance)
        {
            instance = this;
        }
        else
        {
            GameObject.Destroy(this.gameObject);
        }

        prefabbedObjects = new List<PrefabbedSchemeObjectParent>();
    }
    #endregion

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        if (currentSchemeIndex >= 0)
        {
            TurnOnSchemeX(currentSchemeIndex);
        }
    }

    /// <summary>
    /// Change scheme to specific index
    /// </summary>
    public void ChooseScheme(int _x)
    {
        // Nothing changes in the scene until StartSchemeChanges or TurnOnSchemeX runs.
        currentSchemeIndex = _x;
    }

    public void StartSchemeChanges(float _delay = 0f)
    {
        StartCoroutine(SchemeChange(currentSchemeIndex, _delay));
    }
 
    public void StartSchemeChange(int _x, float _delay = 0f )
    {
        StartCoroutine(SchemeChange(_x, _delay));
    }

    private IEnumerator SchemeChange(int _x, float _delayTime)
    {
        //Wait
        yield return new WaitForSeconds(_delayTime);

        // WaitForSeconds counts scaled time, so a time scale of zero holds the change back.
        TurnOnSchemeX(_x);
    }

    /// <summary>
    /// Changes Scheme of Currently Found Prefabbed Entities
    /// </summary>
    public void TurnOnSchemeX(int _x)
    {
        currentSchemeIndex = _x;

        //Change Static Object Shemes
        for (int i = 0; i < schemes.Count; i++)
        {
            if (schemes[i] == null)
            {
                continue;
            }

            // Example: _x = 2 with three schemes enables schemes[1] and disables schemes[0] and
            // schemes[2]; _x = 0 disables all of them.
            if(i == currentSchemeIndex - 1)
            {
                schemes[i].EnableSchemeObjects();
            }
            else
            {
                schemes[i].DisableSchemeObjects();
            }
        }

        SwitchScheme(worldSchemeParentObjects);

        for (int i = 0; i < prefabbedObjects.Count; i++)
        {
            SwitchScheme(prefabbedObjects[i].schemeParentObjects);
        }

        // Loads lighting for schemes[_x - 1]; with _x = 0 this logs an invalid-index warning and
        // keeps the current lighting.
        SwitchLightmapData(currentSchemeIndex - 1);
    }

    public void SwitchScheme(List<GameObject> _schemeObjects)
    {
        for (int i = 0; i < _schemeObjects.Count; i++)
        {
            if (_schemeObjects[i] != null)
            {
                // Example: index 2 with three objects activates element 1 and deactivates 0 and 2;
                // index 4 is above the count, so all three keep their state.
                if (i == currentSchemeIndex - 1)
                {
                    _schemeObjects[i].SetActive(true);
                }
                else if(currentSchemeIndex <= _schemeObjects.Count && _schemeObjects[i] != null)
                {
                    //prevents crash if we've added an extra scheme to overworld but not levels, or vice versa
                    _schemeObjects[i].SetActive(false);
                }

            }
        }
    }

    private void SwitchLightmapData(int _newIndex)
    {
        if (_newIndex >= schemes.Count || _newIndex < 0)
        {
            Debug.LogWarning("Invalid scheme index: " + _newIndex, gameObject);
            return;
        }

        schemes[_newIndex].LoadLightmaps();
        schemes[_newIndex].LoadLightProbes();
    }

    #region Properties
    /// <summary>
    /// Falls back to FindObjectOfType when no instance is stored.
    /// </summary>
    public static SchemeManager Instance { get { if (!instance) instance = FindObjectOfType<SchemeManager>(); return instance; } }
    public List<Scheme> Schemes { get { return schemes; } }
    #endregion
}
