/*
 * Runs action prefabs as coroutines on an entity, tracks the running ones, and reuses instances of
 * persistent actions. DoAction gets a cached or new instance, parents it under an
 * "ActionInstances" child of the user, initialises it, and records it and its prefab in two
 * parallel lists. It then fires the begin events and waits for the action's own coroutine.
 * Afterwards it unregisters the action, fires the finish events and destroys non-persistent
 * instances. Init must set the user first, or DoAction exits at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

using Game.Actions;

using Solnelix;

[RequireComponent(typeof(Entity))]
[Serializable] public class EntityActions : GameBehaviour
{
	Entity user;

	[GameSave] List<BasicAction> activeActions = new List<BasicAction>();
	[GameSave] List<BasicAction> activePrefabs = new List<BasicAction>();

	[GameSave] Dictionary<GameObject, GameObject> persistentActions = new Dictionary<GameObject, GameObject>();

	public void Init(Entity _user)
	{
		user = _user;
	}

	public override void OnPostLoad()
	{
		base.OnPostLoad();

		// After a load, non-persistent actions are removed. The index is decremented after
		// RemoveAt so the element that shifts into slot i is not skipped.
		for(int i = 0; i < activeActions.Count; i++)
		{
			if (activeActions[i] != null)
			{
				if (!activeActions[i].isPersistent)
				{
					activeActions[i].RemoveAction();
					activeActions.RemoveAt(i);
					i--;
				}
			}
		}

		// The entries are prefab components, so persistence is read from each prefab.
		activePrefabs.RemoveAll(x => x == null || !x.GetComponent<BasicAction>().isPersistent);
	}

    public IEnumerator DoAction(GameObject _actionPrefab, object _targetObj = null, Action<ActionResult> _onComplete = null)
    {
        if (user == null) yield break;
        if (_actionPrefab == null) yield break;
        if (_actionPrefab.GetComponent<BasicAction>() == null) yield break;

        bool isPersistent = _actionPrefab.GetComponent<BasicAction>().isPersistent;

        GameObject instance = null;

		// Each persistent prefab maps to one cached instance. If that instance has been destroyed,
		// Unity's null comparison fails and a fresh instance is made below.
		if(isPersistent && persistentActions.ContainsKey(_actionPrefab))
		{
			instance = persistentActions[_actionPrefab];
		}

		if (instance == null)
		{
			instance = InstantiateWrapper.Instantiate(_actionPrefab);
		}

        if (isPersistent)
        {
            persistentActions.AddIfNew(_actionPrefab, instance, true);
        }

	    instance.transform.Reset(user.transform.FindChildOrCreate("ActionInstances"));

	    BasicAction action = instance.GetComponent<BasicAction>();
	    action.Init(user);

	    activeActions.Add(action);
	    // The prefab's component is stored here, not the instance's, so IsActionActive compares
	    // against the prefab GameObject.
	    activePrefabs.Add(_actionPrefab.GetComponent<BasicAction>());

	    action.OnActionPrepare(_targetObj);

	    if (_onComplete != null)
		    action.onComplete += _onComplete;

	    user.Events.onActionBegin.Invoke(_actionPrefab.GetComponent<BasicAction>(), action);
	    GlobalEventsManager.Instance.onActionBegin.Invoke();

	    //Output how long the action took to finish.
	    string timerName = "Owner: " + user.name + "Action: " + _actionPrefab.name + "(" + UnityEngine.Random.value + ")";
	    if (user.EnableProfiling)
	    {
		    Debug.Log(timerName);
		    Timer.StartTimer(timerName);
	    }

	    // Execution resumes here only once the action's coroutine, run on the user, has finished.
	    yield return user.StartCoroutine(action.DoAction(_targetObj));

	    if (user.EnableProfiling)
	    {
			Timer.OutputTimer(timerName);
	    }
		
	    // Remove takes out only the first match, so overlapping runs of one prefab each remove a
	    // single entry.
	    activeActions.Remove(action);
	    activePrefabs.Remove(_actionPrefab.GetComponent<BasicAction>());

	    user.Events.onActionFinish.Invoke(_actionPrefab.GetComponent<BasicAction>(), action);
	    GlobalEventsManager.Instance.onActionFinish.Invoke();

	    if (!isPersistent)
	    {
		    Destroy(action.gameObject);
	    }
    }

	public List<BasicAction> ActiveActions
	{
		get { return activeActions; }
	}

    public List<BasicAction> ActivePrefabs
    {
        get { return activePrefabs; }
    }

	public BasicAction ActionInUse
	{
		// Returns the first active action flagged InUse, or null.
		get { return ActiveActions.Count <= 0 ? null : ActiveActions.Find(x => x.InUse); }
	}

    public bool IsActionActive(GameObject _actionPrefab)
    {
        return activePrefabs.Exists(x => x.gameObject == _actionPrefab);
    }

	/// <summary>
	/// Returns the child named after the prefab inside the named folder, creating the folder or
	/// instance if absent; any existing child with that name is reused.
	/// </summary>
	Transform GetChild(string _folder, GameObject _prefab)
	{
		Transform folder = transform.FindChild(_folder);

		if (folder == null)
		{
			folder = new GameObject(_folder).transform;
			folder.Reset(transform);
		}

		Transform returnVar = folder.transform.FindChild(_prefab.name);

		if (returnVar == null)
		{
			returnVar = InstantiateWrapper.Instantiate(_prefab).transform;
			returnVar.Reset(folder);
			returnVar.name = _prefab.name;
		}

		return returnVar;
	}
}
