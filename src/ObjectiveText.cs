/*
 * Singleton that builds objective UI when an objective is displayed. A top-level objective gets a
 * fresh panel prefab whose ObjectiveObjectManager and ObjectiveUI are bound to it, initialised,
 * and run through the spawn animation. ObjectivesManager's coroutine then moves the panel under
 * this object. An objective with a parent adds a row under the parent panel's sub-objective
 * container, so the parent must have been displayed first. SortChildren reorders panels by
 * ObjectiveUIIndex.
 */
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using Solnelix;

public class ObjectiveText : MonoBehaviour
{
    static ObjectiveText instance;
    public static ObjectiveText Instance { get { return instance; } }
    [SerializeField]
    GameObject objectivePanel;
    [SerializeField]
    GameObject objectiveUIObject;

    public GameObject objectiveToUpdate;

    private void Awake()
    {
        // The first instance wins, and later copies destroy their whole GameObject.
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    public void DisplayObjective(Objective _objective, bool _playAnimation)
    {
        CreateNewObjective(_objective, _playAnimation);
    }

    void CreateNewObjective(Objective _objective, bool _playAnimation)
    {
        Objective parentObjective = _objective.ParentObjective;
        if (parentObjective == null)
        {
            CreateMainObjectUI(_objective, _playAnimation);
        }
        else
        {
            CreateSubObjectiveUI(_objective, parentObjective);
        }
    }

    void CreateMainObjectUI(Objective _objective, bool _playAnimation)
    {
        RectTransform ObjectivePrefab = Solnelix.InstantiateWrapper.Instantiate(objectiveUIObject, Vector3.zero, default(Quaternion), string.Empty).GetComponent<RectTransform>();

        if (ObjectivePrefab != null)
        {
            ObjectiveObjectManager OOM = ObjectivePrefab.GetComponent<ObjectiveObjectManager>();
            // manager and ui are set before any Init call, so sub-objectives created later can
            // find this panel through _objective.manager.
            _objective.manager = OOM;

            _objective.ui = OOM.mainUI;
            _objective.ui.Init(OOM, _objective);
            // During the spawn animation the panel sits beside objectivePanel under its parent.
            // ObjectiveAnimationEnd later reparents it under this object.
            ObjectivePrefab.ResetRectTransform(objectivePanel.transform.parent);

            // Runs after ui.Init because ui.Init subscribes to onUIUpdate, and OOM.Init raises
            // that event at its end, refreshing the row again.
            OOM.Init();
            OOM.spawnTextTMP.text = _objective.FinalUIText;
            DoObjectiveAnimation(_objective, OOM, ObjectivePrefab, _playAnimation);
        }
    }

    void CreateSubObjectiveUI(Objective _objective, Objective _parentObjective)
    {
        ObjectiveObjectManager parentOOM = _parentObjective.manager;
        // If the parent has no panel yet, the sub-objective gets no UI and no manager.
        if (parentOOM == null)
        {
            return;
        }

        // Re-enabled because the manager's onHide listener turns the container off once no
        // sub-objectives remain.
        parentOOM.subObjectiveParent.gameObject.SetActive(true);
        ObjectiveUI subObjectiveInstantiation = Solnelix.InstantiateWrapper.Instantiate(parentOOM.subObjectiveTemplate, Vector3.zero, default(Quaternion), string.Empty).GetComponent<ObjectiveUI>();

        if (subObjectiveInstantiation != null)
        {
            subObjectiveInstantiation.transform.Reset(parentOOM.subObjectiveParent);
            subObjectiveInstantiation.gameObject.SetActive(true);
            subObjectiveInstantiation.connectedObjective = _objective;
            // New rows go last, so sub-objectives appear in the order they are displayed.
            subObjectiveInstantiation.transform.SetAsLastSibling();

            _objective.ui = subObjectiveInstantiation;
            _objective.manager = parentOOM;

            subObjectiveInstantiation.Init(parentOOM, _objective);

            // Fires the finished-displaying event only when it has not been raised yet. Through
            // the manager's listeners this runs OnDisplayed, which shows or hides the row by its
            // text.
            if (!_objective.CalledOnDisplayedEvent)
            {
                _objective.OnFinishedDisplaying.Invoke();
            }
        }
    }

    void DoObjectiveAnimation(Objective _objective, ObjectiveObjectManager _objectivePanel, RectTransform thisrect, bool _playAnimation)
    {
        _objectivePanel.gameObject.SetActive(true);
        objectivePanel.SetActive(true);
        Animation animation = _objectivePanel.SpawnAnimation;
        if (animation != null)
        {
            if (_playAnimation)
            {
                animation.Play();
            }
            else
            {
                // Without animation the clip is jumped to its final time before playing, so the
                // panel lands on its end pose without visible motion.
                animation[animation.clip.name].time = animation.clip.length;
                animation.Play();
            }
            // The coroutine runs on this component but its body lives in ObjectivesManager, so
            // ObjectivesManager.Instance must already be set.
            StartCoroutine(ObjectivesManager.Instance.ObjectiveAnimationEnd(_objective, animation, thisrect));
        }
    }

    public void HideObjective()
    {
        objectivePanel.SetActive(false);
    }

    /// <summary>
    /// Each panel in ascending index order is moved to the front, so the highest index ends up
    /// first. For indices 1, 2, 3 the final order is 3, 2, 1.
    /// </summary>
    public void SortChildren()
    {
        List<ObjectiveObjectManager> childOOM = GetComponentsInChildren<ObjectiveObjectManager>().ToList();
        childOOM = childOOM.OrderBy(x => x.mainUI.connectedObjective.ObjectiveUIIndex).ToList();

        foreach (ObjectiveObjectManager objectiveObject in childOOM)
        {
            objectiveObject.transform.SetAsFirstSibling();
        }
    }
}
