/*
 * Keeps one MonoBehaviour per exact runtime type in a static registry shared by every Singleton
 * component, and lets any code look it up by type. Each Singleton's Awake registers the component
 * it references. On a clash, KeepNew destroys the old holder's GameObject and takes its place,
 * while KeepOld leaves the registry untouched. The holder whose component ends up registered
 * persists across scene loads, and any other holder is destroyed.
 */
using Solnelix;
using UnityEngine;
using System;
using System.Collections.Generic;

public class Singleton : MonoBehaviour
{

    public enum OverwriteMode { KeepOld, KeepNew };


    private static Dictionary<Type, MonoBehaviour> singletons = new Dictionary<Type, MonoBehaviour>();

    [SerializeField]
    private MonoBehaviour singletonType;

    [SerializeField]
    private OverwriteMode overwriteMode = OverwriteMode.KeepNew;

    void Awake()
    {
        if (singletonType == null)
        {
            return;
        }

        Type type = singletonType.GetType();

        if (singletons.ContainsKey(type))
        {
            if (overwriteMode == OverwriteMode.KeepNew)
            {
                if (singletons[type] != null)
                {
                    Destroy(singletons[type].gameObject);
                }

                singletons[type] = singletonType;
            }
        }
        else
        {
            singletons.Add(type, singletonType);
        }

        // With KeepOld and an existing entry, this component was never stored, so this GameObject
        // is destroyed.
        if (singletons.ContainsValue(singletonType))
        {
            DontDestroyOnLoad(gameObject);
        }
        else
        {
            Destroy(gameObject);
        }
    }


    /// <summary>
    /// The key is the exact runtime type, so asking for a base class does not find a derived
    /// component; unknown types give null.
    /// </summary>
    public static T GetSingletonOfType<T>() where T : MonoBehaviour
    {
        Type type = typeof(T);
        if (singletons.ContainsKey(type))
        {
            return (T)singletons[type];
        }

        return null;
    }

}
