/*
 * Base condition component: CheckConditions reads the overridable IsValidCondition and invokes the
 * success or failure UnityEvent set in the inspector.
 */
using UnityEngine;
using AdvancedInspector;
using UnityEngine.Events;

[AdvancedInspector(false, false)]
public class Condition : MonoBehaviour
{
    [Space(10f)]
    [Inspect(100), SerializeField]
    private UnityEvent onConditionSuccessful;

    [Inspect(100), SerializeField]
    private UnityEvent onConditionFailure;

    public void CheckConditions()
    {
        if(IsValidCondition)
        {
            onConditionSuccessful.Invoke();
        }
        else
        {
            onConditionFailure.Invoke();
        }
    }

    /// <summary>
    /// Subclasses return this base value once their own test passes, and it is true here.
    /// </summary>
    protected virtual bool IsValidCondition
    {
        get { return true; }
    }
}
