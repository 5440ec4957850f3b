using UnityEngine;
using System.Collections.Generic;
using Solnelix;

namespace Game.Abilities.Effects
{
    /// <summary>
    /// One target's spawned objects and attach settings. They are saved so they can be restored and
    /// cleaned up with their unit.
    /// </summary>
    public class SpawnEffectInstance : EffectInstance
    {
        //spawn effect instances save this, because we expect this effect to go away if the unit is removed.
        [GameSave()]
        protected List<GameObject> objectsSpawned;

        [GameSave()]
        protected GameObject prefab;

        [GameSave()]
        protected int biomassCost;

        [GameSave()]
        RotationMode rotMode;
        [GameSave()]
        GameObject userAttach, targetAttach;
        [GameSave()]
        bool parentToTargetAttach;
        [GameSave()]
        bool clearInstancesOnCancel;
        [GameSave()]
        AttachPointPosition userAPP;
        [GameSave()]
        AttachPointPosition targetAPP;

        /// <summary>
        /// Save constructor.  DO NOT DELETE.
        /// You must generate an empty constructor for every object that needs to be saved.
        /// </summary>
        public SpawnEffectInstance() : base()
        {
        }

        /// <summary>
        /// Initialize the spawn instance, setting up the attach points based on the animation config (if any).
        /// If we find nothing that we are expecting, then assigns to the respective default thing.
        /// Default attach point for user is always gameObject, for target is a usable component (if any) or the targetGO itself.
        /// </summary>
        /// <param name="_effect"></param>
        /// <param name="_target"></param>
        public override void Init(AbilityEffect _effect, Target _target)
        {
            base.Init(_effect, _target);

            SpawnEffect eff = _effect as SpawnEffect;
            prefab = eff.Prefab;
            // The cost is copied onto each spawned Entity later, in ApplyEffect.
            biomassCost = eff.Ability.BiomassCost;
            rotMode = eff.RotationMode;

            userAPP = eff.UserAttach;
            targetAPP = eff.TargetAttach;

            clearInstancesOnCancel = eff.ClearInstancesOnCancel;

            objectsSpawned = new List<GameObject>();

            //initialize the attach points
            if (User.AniConfig != null)
            {
                userAttach = User.AniConfig.GetAttachPoint(userAPP);
            }

            if (userAttach == null)
            {
                //if this didn't find what we were looking for, then initialize the default
                userAttach = User.gameObject;
            }

            // With no attach point found, falls back to the target object itself. The user falls
            // back to the user's GameObject.
            Entity ent = TargetGO.GetComponent<Entity>();
            if (ent != null && ent.AniConfig != null)
            {
                targetAttach = ent.AniConfig.GetAttachPoint(targetAPP);
            }

            if (targetAttach == null)
            {
                targetAttach = TargetGO;
            }

            parentToTargetAttach = eff.ParentToOrigin;
            
        }

        public override void OnTurnStart(TurnManager.TurnType _turn)
        {
            base.OnTurnStart(_turn);
            // if this instance's turn is ended, and it's not halted, then we remove all the references.
            if (tickTurn == _turn && !IsActive)
            {
                //this effect expired and it didn't get cancelled.  Since the spawn effect belongs to this unit, they have no reason to exist anymore.
                ClearObjects();
                Cancel();
            }
        }

        /// <summary>
        /// Does the standard applying stuff, and then checks to see if the duration instance configuration allows it to either run or cancel out.
        /// </summary>
        /// <param name="_target"></param>
        public override void ApplyEffect (GameObject _target)
        {
            base.ApplyEffect(_target);
            
            if (prefab != null)
            {
                // Spawns at the user's attach point when the prefab has tracer components, and at
                // the target's otherwise.
                GameObject spawn_go = Solnelix.InstantiateWrapper.Instantiate(prefab, SpawnPosition, SpawnLocalRotation, string.Empty);
                
                // Must run before the spawn is added and initialised, so that OnSpawn sees its
                // final parent and position.
                SetSpawnGOTransform(spawn_go);                                    //upon setting the transform, the object has been given a parent. 

                objectsSpawned.Add(spawn_go);

                Entity ent = spawn_go.GetComponent<Entity>();
                if (ent)
                {
                    ent.Spawner = User;
                    ent.BiomassCost = biomassCost;
                    ent.OnSpawn();
                }
            }

            //I don't know why this would exist with this effect, but there's a chance that a spawn effect could not be visible, but its instance still lives.
            //by having it cancel, the thing doesn't hang around on the object.
            if (duration < -1)
            {
                ClearObjects();
                Cancel();
            }
        }

        /// <summary>
        /// After this instance is loaded, we need to reestablish the references for this gameobject and it's spawn objects.
        /// </summary>
        public override void OnPostLoad ()
        {
            base.OnPostLoad ();

            // Attach references may not come back from a save, so they are rebuilt the same way as
            // in Init.
            if (!userAttach)
            {
                //initialize the attach points
                if (User.AniConfig != null)
                {
                    userAttach = User.AniConfig.GetAttachPoint(userAPP);
                }

                if (userAttach == null)
                {
                    //if this didn't find what we were looking for, then initialize the default
                    userAttach = User.gameObject;
                }
            }
            
            // As in Init, falls back to TargetGO when no attach point is found.
            if (!targetAttach)
            {
                Entity ent = TargetGO.GetComponent<Entity>();
                if (ent != null && ent.AniConfig != null)
                {
                    targetAttach = ent.AniConfig.GetAttachPoint(targetAPP);
                }

                if (targetAttach == null)
                {
                    targetAttach = TargetGO;
                }
            }

            foreach (var spawn_go in objectsSpawned)
            {
                if (spawn_go)
                {
                    SetSpawnGOTransform(spawn_go);
                }
            }
        }

        /// <summary>
        /// This sets the spawn go transform.  When the attachpoint variables are empty, then it uses the unit/spaw transform (which is our default position).
        /// </summary>
        void SetSpawnGOTransform(GameObject _go)
        {
            //set this now - otherwise it will unparent from where it is now
            if (parentToTargetAttach)
            {
                _go.transform.position = SpawnPosition;
            }

            //new: parent to the grid.  doodads may have a parent attachment, for example firing slug is the bullet from an AbilityGO.  
            //it's stupid annoying to reparent back to grid after spawning, and reparenting now would cause parentToOrigin to come out wrong.
            _go.transform.SetParent(Solnelix.Grid.Instance.transform);

            //set this now - otherwise the rotation will be wrong by being local to the grid
            //note: doodads with MatchUser as a rotation mode on Effect_Spawn will get a spawn GO with the unit's local rotation
            if (parentToTargetAttach)
            {
                _go.transform.localRotation = SpawnLocalRotation;
            }
		    // Drops the clone suffix that Unity adds to instantiated names.
		    _go.name = prefab.name;

            //grab all the components that are capable of setting the attach points.
            //and assign their start and end positions
            ITracerEffect[] our_ae = _go.GetComponents<ITracerEffect>();
            foreach (var ae in our_ae)
            {
                if (ae != null)
                {
                    // Tracers get the start and end points. These throw if an attach point is
                    // null.
                    ae.SetEffectPositions(userAttach.transform, targetAttach.transform);
                }
            }

            //by liberating this, every doodad spawned off of units becomes a separate entity in the hierarchy.  This fixes positioning problems with props spawning
            //getting dropped to the ground.
            //But this breaks if the user moves around, whic his something we dont have very often.
            //so - if this object has no tracers, we are going to parent it as we expect.  This can be turned off on an Effect_Spawn.
            if (parentToTargetAttach)
            {
                // Without tracers the spawn follows the target attach point; with tracers it
                // follows the user's.
                _go.transform.SetParent(our_ae.Length <= 0 ? targetAttach.transform : userAttach.transform);

                if (User != null)
                    User.Events.onEffectAdded.Invoke ();
            }
        }

        /// <summary>
        /// Returns the position this instance should spawn at.
        /// </summary>
        public Vector3 SpawnPosition
        {
            get
            {
                // Reads components from the prefab, not the instance, so a null prefab throws
                // here.
                ITracerEffect[] our_ae = prefab.GetComponents<ITracerEffect>();

                Vector3 target_pos = targetAttach ? targetAttach.transform.position : TargetGO.transform.position;
                Vector3 user_pos = userAttach ? userAttach.transform.position : User.transform.position;

                return our_ae.Length <= 0 ? target_pos : user_pos;
            }
        }

        public Quaternion SpawnLocalRotation
        {
            get
            {
                Quaternion output = Quaternion.identity;
                //this is confusing.  There are two kinds of rotation mode - on the SpawnEffect, and this one.
                switch (rotMode)
                {
                    case RotationMode.MatchEffectTarget:
                        // Local rotations are copied; they equal world rotations only when the
                        // source has no rotated parent.
                        output = TargetGO.transform.localRotation;
                        break;
                    case RotationMode.MatchUser:
                        output = User.transform.localRotation;
                        break;
                    case RotationMode.RandomY:
                        break;
                    case RotationMode.Identity:
                        //done in initialization; will always be identiy
                        break;
                    case RotationMode.Unmodified:
                        output = prefab.transform.localRotation;
                        break;
                }
                return output;
            }
        }

        /// <summary>
        /// The spawn effect instance must delete all its buddies when it gets cancelled.
        /// </summary>
        public override void Cancel ()
        {
            base.Cancel ();

            //this is useful on effects that spawn enemies that are NOT connected to the menu - so like the faun enemy that split into the pile of fern.

            if(clearInstancesOnCancel)
            {
                ClearObjects();
            }
        }
        
        /// <summary>
        /// clear all the buddies/spawned that this instance has created.  
        /// </summary>
        public void ClearObjects()
        {
            Entity ent = null;
            for (int i = 0; i < objectsSpawned.Count; i++)
            {
                if (objectsSpawned[i] == null)
                    continue;

                ent = objectsSpawned[i].GetComponent<Entity>();

                if (ent != null)
                    ent.Exile();
                else
                    GameObject.Destroy(objectsSpawned[i]);
            }
        }

        /// <summary>
        /// True when no spawn is both active and alive. An empty list counts as expired.
        /// </summary>
        public bool SpawnsExpired
        {
            get
            {
                foreach (var spawned in objectsSpawned)
                {
                    if (spawned == null || !spawned.activeInHierarchy)
                        continue;

                    Entity ent = spawned.GetComponent<Entity>();
                    if (ent != null && !ent.IsAlive) {
                        continue;
                    }

                    return false;
                }

                return true;
            }
        }
    }
}
