/*
 * Keeps allEntities as the list of known entities and builds filtered views of it by faction,
 * movement and visibility. It also picks a random living, visible human as the talking entity,
 * re-picking when none is set or the talk timer passes 30. Access goes through a static instance
 * that is created on demand during play.
 */
using System.Collections.Generic;
using UnityEngine;

public class LifeformManager : MonoBehaviour
{
    [HideInInspector]
    public List<Entity> allEntities = new List<Entity>();

    // An entity that has been noted to be talking
    private Entity talkingEntity;
    public bool UseSuspiciousTiles = false;

    private static LifeformManager lm;

    private Solnelix.Timer talkTimer = new Solnelix.Timer();

    void Awake()
    {
        // The first instance becomes the singleton and later ones destroy their own game object.
        if (lm == null)
        {
            lm = this;
        }
        else
        {
            Destroy(gameObject);
        }
    }

    void Start()
    {
        talkTimer.Start(false);
    }

    public static LifeformManager Instance
    {
        get
        {
            // Outside play mode no object is created, so the getter can return null there.
            if (lm == null && Application.isPlaying)
            {
                // Create a new instance.
                GameObject instanceGO = new GameObject("LifeformManager");
                lm = instanceGO.AddComponent<LifeformManager>();
            }
            return (lm);
        }
    }

    // Update can be used for debugging, as it updates every frame, provided the script is active.
    void Update()
    {
        // With no talker the pick reruns every frame until a human is in view, because
        // ChangeWhoIsTalking restarts the timer but leaves talkingEntity null.
        if (talkingEntity == null || talkTimer.TimeElapsed > 30f)
            ChangeWhoIsTalking();

        // DEV: Cancel moving aliens.
        if (Input.GetKeyDown(KeyCode.End) && MovingEntities.Count > 0)
            foreach (var item in MovingEntities)
                if (item.Faction == Faction.Alien)
                    if (item.Movement != null)
                        item.Movement.CancelMovement();
    }

    private void ChangeWhoIsTalking()
    {
        List<Entity> inVision = HumanEntitiesInVision;

        // Nobody talks once the game state leaves InProgress, even with humans visible.
        if (inVision.Count > 0 && GameStateManager.Instance.CurrentGameState == GameState.InProgress)
        {
            // Random.Range with int arguments excludes the maximum, so with 3 humans in view the
            // index is 0, 1 or 2.
            talkingEntity = inVision[Random.Range(0, inVision.Count)]; // Get a random human in vision.
        }
        else
        {
            talkingEntity = null;
        }

        talkTimer.Start(false);
    }

    #region Accessors

    public Entity TalkingEntity
    {
        get
        {
            return talkingEntity;
        }
    }

    // Alien Entities
    public List<Entity> AlienEntities
    {
        get
        {
            return allEntities.FindAll(x => x.Faction == Faction.Alien);
        }
    }


    // Human Entities
    public List<Entity> HumanEntities
    {
        get
        {
            return allEntities.FindAll(x => x.Faction == Faction.Human);
        }
    }


    /// <summary>
    /// Every list accessor here returns a new list from FindAll, so callers may change the result
    /// without touching allEntities.
    /// </summary>
    public List<Entity> MovingEntities
    {
        get
        {
            return allEntities.FindAll(_ => _.Movement != null && _.Movement.IsMoving);
        }
    }

    #endregion

    public List<Entity> HumanEntitiesInVision { get { return allEntities.FindAll(x => x.IsAlive && x.Faction == Faction.Human && x.IsRendererVisible); } }
    public List<Entity> VisibleAliveEntities { get { return allEntities.FindAll(x => x.IsAlive && x.IsRendererVisible); } }
}
