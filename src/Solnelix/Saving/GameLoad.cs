/*
 * Restores a level's state from a saved JSONObject onto objects already in the scene. JSONToLevel
 * handles the LEVELDATA section first, which installs prefab links in PrefabCache and loads each
 * GAMEOBJECT entry. It then handles the PREFAB entries of PREFABDATA and finally calls
 * PrefabCache.ClearPIs. Each saved object is matched to a live GameObject by its HASH through
 * HashConversion, and each COMPONENT entry goes to the matching component's FromJSON. Entries are
 * read by walking the parallel keys and list collections, which picks up every entry under a
 * repeated key rather than only the first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Solnelix.Saving
{
    public static class GameLoad
    {
        /// <summary>
        /// Set level data using json.
        /// </summary>
        public static void JSONToLevel(JSONObject _jsonSave)
        {
            // Load level data
            if (_jsonSave.HasField("LEVELDATA")) { LoadLevelData(_jsonSave["LEVELDATA"]); }

            // Load prefab data
            if (_jsonSave.HasField("PREFABDATA")) { LoadPrefabData(_jsonSave["PREFABDATA"]); }

            // Clear up any prefabs that didn't link for some reason.
            PrefabCache.Instance.ClearPIs();
        }

        /// <summary>
        /// Prefab links are applied before any GAMEOBJECT entry in this section is loaded.
        /// </summary>
        static void LoadLevelData(JSONObject _levelData)
        {
            // Load prefab links
            if (_levelData.HasField("PREFABLINKS")) { PrefabCache.Instance.SetJSONPrefabLinks(_levelData["PREFABLINKS"]); }

            // Find all gameobjects and load.
            for (int i = 0; i < _levelData.list.Count; i++)
            {
                // keys[i] and list[i] describe the same entry, so every GAMEOBJECT entry is loaded
                // in saved order.
                if (_levelData.keys[i] == "GAMEOBJECT") { LoadGameObjectFromJSON(_levelData.list[i]); }
            }
        }

        static void LoadPrefabData(JSONObject _jsonPrefabs)
        {
            for (int i = 0; i < _jsonPrefabs.list.Count; i++)
            {
                if (_jsonPrefabs.keys[i] == "PREFAB")
                {
                    // Prefab entries skip re-parenting and active-state restore; only their
                    // components are loaded.
                    LoadGameObjectFromJSON(_jsonPrefabs.list[i], true);
                }
            }
        }

        static void LoadGameObjectFromJSON(JSONObject _jsonGameObject, bool _isPrefab = false)
        {
            // Set name
            string gameObjectHash = string.Empty;
            // An entry without a HASH, or whose hash matches no live GameObject, is skipped
            // entirely.
            if (_jsonGameObject.GetField(out gameObjectHash, "HASH", gameObjectHash))
            {
                // Attempt to find this.
                GameObject target = HashConversion.Hash2Object(gameObjectHash) as GameObject;
                if (target == null)
                {
                    return;
                }
                
                // Resetting parent is not required for prefabs.
                if (!_isPrefab)
                {
                    // If this is a prefab instance, set parent immediately
                    if (target.GetComponent<PrefabInstance>() != null)
                    {
                        // Only objects with a PrefabInstance component are re-parented, to the
                        // saved parent or the fallback chosen by GetAppropriateParent.
                        target.transform.SetParent(GetAppropriateParent(_jsonGameObject));
                    }

                    bool goActiveState = false;
                    // The active state is restored only when activeSelf is present; false is just
                    // the fallback for the out value.
                    if (_jsonGameObject.GetField(out goActiveState, "activeSelf", false))
                    {
                        target.SetActive(goActiveState);
                    }
                }

                // Find all JSONObjects
                for (int i = 0; i < _jsonGameObject.list.Count; i++)
                {
                    if (_jsonGameObject.keys[i] == "COMPONENT")
                    {
                        JSONObject jsonComponent = _jsonGameObject.list[i];
                        // Get type and name
                        string typeString = string.Empty;
                        if (jsonComponent.GetField(out typeString, "TYPE", typeString))
                        {
                                List<Component> components = target.GetComponents<Component>().ToList();
                                // GetComponent by type name returns the first match. For a
                                // SolnelixBehaviour entry with BEHAVIOUR_INDEX, the search below
                                // replaces it with the instance of that exact type whose
                                // BehaviourIndex as text equals the saved string, so "1" matches
                                // BehaviourIndex 1.
                                Component component = target.GetComponent(typeString);

                                // If this is a solnelixbehaviour, make sure we get the right version.
                                if (component is SolnelixBehaviour && jsonComponent.keys.Contains("BEHAVIOUR_INDEX"))
                                {
                                int index = jsonComponent.keys.IndexOf("BEHAVIOUR_INDEX");
                                    // The saved index is compared through its str field, so it
                                    // must be stored as a string for the match below to succeed.
                                    JSONObject behaviourIndexJSON = jsonComponent.list[index];
                                    Type type = Type.GetType(typeString);
                                    component = components.Find(x => x is SolnelixBehaviour && x.GetType() == type && (x as SolnelixBehaviour).BehaviourIndex.ToString() == behaviourIndexJSON.str);
                                }

                                component.FromJSON(jsonComponent);
                        }
                    }
                }
            }
        }

        static Transform GetAppropriateParent(JSONObject _json)
        {
            // Get parent if one exists.
            string parentHash = string.Empty;
            // A saved parent hash that resolves to a live GameObject makes that object's transform
            // the parent.
            if (_json.GetField(out parentHash, "parent", parentHash))
            {
                GameObject result = HashConversion.Hash2Object(parentHash) as GameObject;
                // A hash that doesn't resolve falls through to the same fallback as no hash:
                // FindChildOrCreate("Orphans") under Grid.Instance, or null when no Grid exists,
                // which SetParent treats as the scene root.
                if (result != null)
                {
                    return result.transform;
                }
            }

            // Spawn at root object
            return (Grid.Instance) ? Grid.Instance.transform.FindChildOrCreate("Orphans") : null;
        }
    }
}
