/*
 * In Awake, hooks FixAberration on the GraphicsHandler singleton onto InitialisationManager's
 * onGameStartEvery event.
 */
using UnityEngine;
using Solnelix;

public class ChromAberFix : MonoBehaviour
{

    void Awake()
    {
        InitialisationManager.Instance.onGameStartEvery += FixIt;
    }

    void FixIt()
    {
        Singleton.GetSingletonOfType<GraphicsHandler>().FixAberration();
    }
}
