/*
 * On entering the state, it finds the Entity above the animator and spawns each listed prefab that
 * has a GridObject at the entity's position and rotation. A prefab is skipped if an active grid
 * object on the entity's current tile already has a name containing the prefab's name. Renderers
 * of each spawned copy are added to the tile's fog-of-war, and its animation is started. A missing
 * entity, a null prefab or a prefab without a GridObject is only logged.
 */
using System.Collections.Generic;
using UnityEngine;

public class Mec_SpawnBehaviour : StateMachineBehaviour
{
    public List<GameObject> spawnObjects;
    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        Entity ent = animator.GetComponentInParent<Entity>();
        if(ent != null)
        {
            foreach (GameObject obj in spawnObjects)
            {
                if (obj != null)
                {
                    Solnelix.GridObject grOb = obj.GetComponent<Solnelix.GridObject>();
                    if(grOb != null)
                    {
                        // The zero relative offset limits the query to the entity's own tile.
                        List<Solnelix.GridObject> tileObjects = ent.CurrentTile.gridObject.GetRelativeGridObjectsWithComponent<Solnelix.GridObject>(Solnelix.IntVector2.zero);

                        bool canSpawn = true;
                        foreach(Solnelix.GridObject relObj in tileObjects)
                        {
                            // Unity names instances "Name(Clone)", so an earlier spawn of this
                            // prefab matches by containment. Inactive objects are ignored, so they
                            // do not block spawning.
                            if(relObj.gameObject.activeInHierarchy && relObj.name.Contains(grOb.name))
                            {
                                canSpawn = false;
                            }
                        }    
                        if(canSpawn)
                        {
                            // Passing the entity's parent makes the spawned object a sibling of
                            // the entity.
                            GameObject spawnObj = Instantiate(obj, ent.transform.position, ent.transform.rotation, ent.transform.parent);
                            if (spawnObj != null)
                            {
                                // GetComponentsInChildren skips inactive children by default, so
                                // their renderers are not added to the fog-of-war.
                                Renderer[] rends = spawnObj.GetComponentsInChildren<Renderer>();
                                foreach (Renderer rend in rends)
                                {
                                    ent.CurrentTile.TileFOW.AddFOWRenderer(rend);

                                }
                                // Only the first Animation found in the hierarchy is played.
                                Animation anim = spawnObj.GetComponentInChildren<Animation>();
                                if (anim != null)
                                {
                                    anim.Play();

                                }
                            }
                        }
                        else
                        {
                            Debug.Log("Already occupied");
                        }
                        
                        
                    }
                    else
                    {
                        Debug.Log("No grid Obj");
                    }
                }
                else
                {
                    Debug.Log("No Spawn Obj");
                }
            }
        }
        else
        {
            Debug.Log("No ent");
        }
    }
}
