/*
 * Concrete serializable UnityEvent subclass whose listeners receive an Objective.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class ObjectiveUnityEvent : UnityEvent<Objective> { }
