/*
 * Defines a point that entities use, with a list of animation configs and a set of interaction
 * points. Awake takes the first config's animation type as the default. It then gathers
 * interaction points from this object and its children, and adds one to this object when none
 * exist. Callers ask whether any point is free, receive a random free point, and get an animation
 * index. That index comes from matching the entity's active accessories against each config's
 * model option hash. InterestAniConfig pairs an animation type with the model option hash that
 * enables it.
 */
using System;
using System.Collections.Generic;
using Game;
using Solnelix;
using UnityEngine;
using UnityEngine.Playables;

/// <summary>
/// One animation choice: the animation type, and the model option hash an entity must have active
/// for InterestPoint to offer it.
/// </summary>
[Serializable]
public class InterestAniConfig
{
    /// <summary>
    /// Values are cast to int and returned as animation indices, so their order sets the index each
    /// one yields.
    /// </summary>
    public enum InterestAniTypeEnum
    {
        Typing,
        WaterCooler_GetWater,
        UseMicroWave,
        Welding,
        Binoculars,
        DataScan
        ,
        Scoop
    }

    [SerializeField] private InterestAniTypeEnum interestAniType;
    [SerializeField] private string modelOptionHash = string.Empty;
    [SerializeField] private float animationVariation; 

    public InterestAniTypeEnum InterestAniType { get { return interestAniType; } set { interestAniType = value; } }
    public string ModelOptionHash {  get { return modelOptionHash; } set { modelOptionHash = value; } }
}

[GameSave]
public class InterestPoint : RoomObject
{
    #region Variables
    public List<InterestAniConfig> interestPointAnimations = new();
    /// <summary>
    /// Default animation index, taken from the first config in Awake.
    /// </summary>
    private int interactAnimation;
    public GameObject focusPoint;
    [SerializeField] public float animationVariation;

    [SerializeField] private AudioLibrary onUseSound;
    #endregion

    #region Interact Points
    //List of interaction points (object that align entities to the correct position and rotation) on this interest point
    private List<InteractionPoint> interactPoints = new List<InteractionPoint>();
    #endregion

    #region Unity Functions
    protected override void Awake()
    {
        base.Awake();

        SetUpInterestPoint();
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();
    }
    #endregion

    #region Functions

    public bool HasAvailableInteracts()
    {
        if (AvailableInteractPoints.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks uniformly among the currently free points and returns null when none is free. This
    /// method does not set the occupied or targeted flags.
    /// </summary>
    public InteractionPoint AssignInteractionPoint()
    {
        InteractionPoint interactPoint = null;

        List<InteractionPoint> availableInteractPoints = AvailableInteractPoints;  

        if (availableInteractPoints.Count > 0)
        {
            int slot = UnityEngine.Random.Range(0, availableInteractPoints.Count);
            interactPoint = availableInteractPoints[slot];
        }
        return interactPoint;
    }

    //Gets the available interact points on this interest point
    public List<InteractionPoint> AvailableInteractPoints
    {
        // Builds a new list on every read. It keeps each point whose GameObject is active and
        // whose component is enabled, and that is neither occupied nor targeted.
        get
        {
            List<InteractionPoint> points = new List<InteractionPoint>();

            foreach (InteractionPoint interactPoint in interactPoints)
            {
                if (interactPoint.gameObject.activeSelf && interactPoint.enabled && 
                    !interactPoint.IsOccupied && 
                    !interactPoint.IsTarget)
                {
                    points.Add(interactPoint);
                }
            }

            return points;
        }
    }

    /// <summary>
    /// Returns the default index when the entity has no animation config or only one config exists.
    /// Otherwise each config whose hash matches an active accessory adds its type, and one is
    /// picked at random. If none match, the default is used. Example: with configs Typing (hash a)
    /// and Welding (hash b), an entity wearing only b gets the Welding value.
    /// </summary>
    public float InteractAnimation(Entity _ent)
    {
        if(_ent.AniConfig == null)
        {
            return interactAnimation;
        }

        // A single animation runs the standard anim
        if (interestPointAnimations.Count == 1) 
        {
            return interactAnimation;
        }

        List<int> availableAnimations = new();

        // Get the entities current active clothing and accessories
        List<ModelOption> entityModelOptions = _ent.AniConfig.ActiveAccessories;

        // Loop through all the available animations defined on the interest point
        for (int i = 0; i < interestPointAnimations.Count; i++)
        {
            if(entityModelOptions.Find(x => x.Hash == interestPointAnimations[i].ModelOptionHash))
            {
                availableAnimations.Add((int)interestPointAnimations[i].InterestAniType);
            }
        }

        int result = interactAnimation;
        // Return a random animation index from the available animations
        if (availableAnimations.Count > 0) result = availableAnimations[UnityEngine.Random.Range(0, availableAnimations.Count)];
        return result;
    }

    #region Set Up Functions
    //Sets up the interest point
    private void SetUpInterestPoint()
    {
        // Requires at least one entry in interestPointAnimations, because index 0 is read with no
        // check.
        interactAnimation = (int)interestPointAnimations[0].InterestAniType;

        SetUpInteractPoints();
    }
    //Sets up the interact points for this interest point
    private void SetUpInteractPoints()
    {
        InteractionPoint interactPoint = null;
        GameObject interactObject = gameObject;
        InteractionPoint currentInteractPoint = GetComponent<InteractionPoint>();
        InteractionPoint[] childrenInteractPoints = interactObject.GetComponentsInChildren<InteractionPoint>();
        
        if (currentInteractPoint != null)
        {
            interactPoints.Add(currentInteractPoint);
        }
        if (childrenInteractPoints.Length > 0)
        {
            for (int i = 0; i < childrenInteractPoints.Length; i++)
            {
                interactObject = childrenInteractPoints[i].gameObject;
                interactPoint = interactObject.GetComponent<InteractionPoint>();
                if (interactPoint != null)
                {
                    interactPoints.Add(interactPoint);
                }
            }
        }
        else
        {
            // A point is added here only when neither this object nor any child has one, so every
            // interest point ends up with at least one interaction point.
            if (currentInteractPoint == null)
            {
                interactPoint = interactObject.AddComponent<InteractionPoint>();
                AddInteractToList(interactObject, interactPoint);
            }
        }
    }
    //Adds the interact point to the list of  points an entity can interact from
    private void AddInteractToList(GameObject _gameObj, InteractionPoint _interactPt)
    {
        // Reads the component back from the object and adds one only if it is missing, so the
        // point passed in is replaced by whatever the object holds.
        if (_gameObj != null)
        {
            _interactPt = _gameObj.GetComponent<InteractionPoint>();

            if (_interactPt == null)
            {
                _interactPt = _gameObj.AddComponent<InteractionPoint>();
            }
            if (_interactPt != null)
            {
                interactPoints.Add(_interactPt);
            }
        }
    }

    /// <summary>
    /// Plays the use sound at this object's position when a sound library is assigned.
    /// </summary>
    public void PlayInterestPointAudio()
    {
        if (onUseSound != null)
        {
            onUseSound.PlayClip(transform.position);
        }
    }
    #endregion

    #endregion
}
