/*
 * Moves an effect from a caster to a target. SetEffectPositions aims it, records the goal and
 * derives the travel time from EffectSettings.MoveSpeed, and Update counts that time down. On
 * arrival it fires the ability event once and spawns an impact effect at the goal, plus optionally
 * one parented to the target. If destroyAfterTime is set, everything it spawned and the effect
 * itself are destroyed timeToDestroy seconds later.
 */
using Solnelix;
using UnityEngine;

public class DartEffect : MonoBehaviour, ITracerEffect
{
    public EffectSettings effectSettings;
    public float distance;
    public float timeToReachGoal;
    public GameObject explodeEffect;
    public GameObject entityEffect;
    private Vector3 goalPos;
    private bool spawned;
    private GameObject spawnedEffect;
    private GameObject spawnedEntityEffect;
    public bool destroyAfterTime;
    public float timeToDestroy;

    private Transform targetTransform;

    public bool attatchEffectToTarget;

    [Tooltip("Name of the the event called when this effect has completed")]
    public string abilityTrigger = "Dart";

    public void SetEffectPositions(Transform _startTransform, Transform _targetTransform)
    {
        targetTransform = _targetTransform;
        // Gives the direction from start to target, which is normalized next and used only to face
        // the effect.
        var targetPositionFormatted = _targetTransform.position - _startTransform.position;
        targetPositionFormatted.Normalize();
        gameObject.transform.position = _startTransform.position;
        gameObject.transform.rotation = Quaternion.LookRotation(targetPositionFormatted, Vector3.up);
        effectSettings.Target = _targetTransform.gameObject;

        distance = Vector3.Distance(_startTransform.position, _targetTransform.position);
        // Distance 10 at MoveSpeed 5 gives 2 seconds. A MoveSpeed of 0 yields infinity, so the
        // arrival branch never runs.
        timeToReachGoal = distance / effectSettings.MoveSpeed;
        goalPos = _targetTransform.position;
        effectSettings.DeactivateTimeDelay = timeToReachGoal;
        effectSettings.MoveDistance = distance;
    }

    private void Update()
    {
        // Keeps decreasing after arrival, so the negative value measures time since arrival for
        // the destroy check below.
        timeToReachGoal -= Time.deltaTime;
        if (timeToReachGoal < 0 && !spawned)
        {
            GlobalEventsManager.Instance.onAbilityEffect.Invoke(abilityTrigger);
            if (explodeEffect != null)
            {
                var spawnExplodeEffect = Instantiate(explodeEffect);
                // Uses the goal recorded when the effect was aimed, not where the target is now.
                spawnExplodeEffect.transform.position = goalPos;
                spawnExplodeEffect.transform.rotation = Quaternion.identity;
                spawnExplodeEffect.transform.localScale = new Vector3(1f, 1f, 1f);
                spawnExplodeEffect.SetActive(true);
                spawnedEffect = spawnExplodeEffect;
            }
            if (attatchEffectToTarget && targetTransform != null && entityEffect != null)
            {
                var entityExplode = Instantiate(entityEffect);
                entityExplode.transform.parent = targetTransform;
                entityExplode.transform.localPosition = Vector3.zero;
                entityExplode.transform.localRotation = Quaternion.identity;
                entityExplode.SetActive(true);
                spawnedEntityEffect = entityExplode;
            }

            spawned = true;
        }
        if (destroyAfterTime)
        {
            // With 2 s of travel and timeToDestroy 1, cleanup happens about 3 s after aiming.
            if (timeToReachGoal < -timeToDestroy)
            {
                if (spawnedEffect != null)
                {
                    Destroy(spawnedEffect);
                }
                if (spawnedEntityEffect != null)
                {
                    Destroy(spawnedEntityEffect);
                }
                Destroy(gameObject);
            }
        }
    }
    public string PlainEnglish(GameObject _prefab, string _aoePlainEnglish)
    {
        // A missing prefab gives an empty name, which still runs through An_Or_A.
        var gameObjectName = _prefab ? _prefab.name : string.Empty;

        return gameObjectName.An_Or_A() + gameObjectName + " will be connected between the user and " + _aoePlainEnglish + ".";
    }
}
