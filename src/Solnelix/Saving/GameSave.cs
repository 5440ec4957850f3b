using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Solnelix;
using Solnelix.Utils;

namespace Solnelix.Saving
{
	public static class GameSave 
	{
		static List<MonoBehaviour> componentCache = new List<MonoBehaviour>();
		#region Saving the level
		/// <summary>
		/// A function that converts all savable elements in the level to JSON format. If there are
		/// multiple scene roots, it will include all elements under each scene root.
		/// </summary>
		/// <returns>Returns JSONObject containing all of the Scene data.</returns>
		public static JSONObject LevelToJSON(bool _debug = true)
		{
			Timer.StartTimer ("level2Json", false);
			// Saving needs the instance cache for hashing, so without it nothing is saved and null
			// is returned.
			if (!InstanceCache.IsInstancesCacheReady) 
			{
				Debug.LogWarning ("InstanceCache not found, returning null");
				return null;
			}
			// Prefab instance entries are cleared both before and after saving so that links from
			// an earlier save do not remain.
			if (PrefabCache.Instance != null)
				PrefabCache.Instance.ClearPIs ();
			JSONObject root = new JSONObject (JSONObject.Type.OBJECT);
			// Find all the transforms that I want to save. This method ignores
			// any root named Editor and any child tagged NoSave. Also, it excludes
			// all children of those that are ignored.
			List<Transform> allTransforms = GetAllValidTransforms();
			if (allTransforms == null || allTransforms.Count == 0)
				return root;
			string curMission = string.Empty;
			if (CampaignProgress.Instance != null) 
				curMission = Mission.Mission2Hash (CampaignProgress.Instance.LoadedMission);
			root.AddField ("MISSIONHASH", curMission);
			root.AddField ("PREFABLINKS", GetPrefabLinks (allTransforms));
			// Iterate through all of the validated transforms, convert the 
			// gameObject's data to JSON, and add it into the main JSON object
			foreach (Transform t in allTransforms)
			{
				JSONObject goJson = GameObject2JSON (t.gameObject);
				if (goJson != null)
				{
					// The key "GAMEOBJECT" is repeated on purpose; each object is one more entry
					// under the same key.
					root.AddField ("GAMEOBJECT", goJson);
				}
			}
			if (PrefabCache.Instance != null)
				PrefabCache.Instance.ClearPIs ();
			Timer.OutputTimer ("level2Json", false);
			return root;
		}
		/// <summary>
		/// Saves the gameObject information and all of it's components
		/// </summary>
		/// <returns>JSON of the gameObject, or null if nothing on it is saved.</returns>
		/// <param name="_go">The gameObject passed into the method</param>
		private static JSONObject GameObject2JSON(GameObject _go)
		{
			if (_go == null)
				return null;
			JSONObject go = null;
			// Get all monobehaviours on the gameObject
			componentCache.Clear();
			_go.GetComponents<MonoBehaviour> (componentCache);
			// Components of prefab objects are saved only if their type carries the prefab save
			// attribute.
			bool fromPrefab = _go.IsPrefab ();
			foreach (MonoBehaviour mb in componentCache) 
			{
				if (mb == null)
					continue;
				// If the monobehaviour is a gridobject that shouldn't be saved
				if (mb is GridObject && !(mb as GridObject).saveGridObject)
					continue;
				// check the Type info
				TypeInfo info = TypeInfoCache.GetTypeInfo (mb.GetType());
				// if it's a prefab, it must have the gamesaveprefab attribute
				if (fromPrefab && !info.IsGameSavePrefab)
					continue;
				JSONObject component = mb.ToJSON();
				// if the gameObject hasn't been initialized and the component wants to be saved, create the gameObject
				if (go == null && (component != null || info.IsGameSave))
				{
					go = new JSONObject (JSONObject.Type.OBJECT);
					go.AddField ("NAME", _go.name);
					go.AddField ("HASH", HashConversion.Object2Hash (_go));
					go.AddField ("activeSelf", _go.activeSelf);
					go.AddField ("parent", FindAppropriateParentHash (_go.transform)); 
				}
				// if the component has json data, add it to the gameobject
				if (component != null)
					go.AddField ("COMPONENT", component);
			}
			return go;
		}

		/// <summary>
		/// Walks up through the parents until one has a hash; the result is empty if no parent has
		/// one.
		/// </summary>
		private static string FindAppropriateParentHash(Transform _transform)
		{
			Transform trans = _transform;
			string ret = string.Empty;
			do
			{
				trans = trans.parent;
				ret = HashConversion.Object2Hash(trans);
			} while (trans != null && ret == string.Empty);
			return ret;
		}

		/// <summary>
		/// Save the key to object mapping of prefab links so we can recreate the prefab instances
		/// </summary>
		/// <returns>JSONObject of the all the prefab links</returns>
		private static JSONObject GetPrefabLinks(List<Transform> _allTransforms)
		{
			Timer.StartTimer ("PREFABLINKSS", false);

			JSONObject root = new JSONObject (JSONObject.Type.OBJECT);
			foreach(PrefabInstance pi in PrefabInstance.Instances)
			{
				if (pi == null || PrefabCache.Instance == null)
					continue;
				JSONObject json = new JSONObject (JSONObject.Type.OBJECT); 
				json.AddField (pi.hash, PrefabCache.Instance.Object2Hash(pi.prefab));
				// Each link is keyed by the prefab's name in upper case, so two instances of the
				// same prefab produce two entries under one key.
				root.AddField (pi.prefab.name.ToUpper(), json);
				PrefabCache.Instance.UpdateReference(pi.gameObject, "PI_", pi.hash);
			}
			Timer.OutputTimer ("PREFABLINKSS", false);
			return root;
		}

		/// <summary>
		/// Collects all transforms that will be saved - ensuring that we don't bother wasting time on 
		/// children that won't be saved...
		/// </summary>
		/// <returns>A bunch of children that are guaranteed to be validated for saving</returns>
		private static List<Transform> GetAllValidTransforms()
		{
			Timer.StartTimer ("VALIDTRANSFORMS", false);
			List<GameObject> roots = SceneRootObjects ();
			if (roots == null)
				return null;
			List<Transform> returnedTransforms = new List<Transform> ();
			foreach (GameObject go in roots)
			{
				if (go.name.Contains ("Editor"))
					continue;
				returnedTransforms.Add (go.transform);
			}
			// The list grows while it is iterated, giving a breadth-first walk; a NoSave child is
			// never added, so its whole subtree is skipped too.
			for (int i = 0; i < returnedTransforms.Count; ++i) 
			{
				foreach (Transform t in returnedTransforms[i]) 
				{
					if (!t.CompareTag ("NoSave"))
						returnedTransforms.Add (t);
				}
			}
			Timer.OutputTimer ("VALIDTRANSFORMS", false);
			return returnedTransforms;
		}
		#endregion
		#region prefab json
		public static JSONObject Prefabs2JSON()
		{
			Timer.StartTimer ("PREFABSJSON", false);
			JSONObject ret = new JSONObject (JSONObject.Type.OBJECT);
			for (int i = 0; PrefabCache.Instance != null && i < PrefabCache.Instance.references.Count; ++i) 
			{
				HashKey key = PrefabCache.Instance.references [i];
				if (key != null 
					&& key.reference != null 
					&& key.reference as GameObject != null) 
				{
					GameObject go = key.reference as GameObject;
					JSONObject goJson = GameObject2JSON (go);
					if(goJson != null)
						ret.AddField ("PREFAB", goJson);
				}
			}
			Timer.OutputTimer ("PREFABSJSON", false);
			return ret;
		}
		#endregion
		/// <summary>
		/// Cache all of the instance references for ease of lookup when we get to the loading step.
		/// </summary>
		public static void CacheInstances()
		{
			InstanceCache.EnsureInstanceCacheExists ();
			InstanceCache.CleanCaches ();
			List<GameObject> roots = SceneRootObjects ();
			string instanceCachePrefix = "I_";
			// The prefix depends on the scene name; "Campaign" is checked last, so it wins if the
			// name contains both words.
			if (SceneManager.GetActiveScene ().name.Contains ("Master"))
				instanceCachePrefix = "MI_";
			if (SceneManager.GetActiveScene ().name.Contains ("Campaign"))
				instanceCachePrefix = "C_";
			if (roots != null) 
			{
				foreach (GameObject go in roots) 
				{
					if (go.name.Contains ("Editor"))
						continue;
					List<Transform> transforms = new List<Transform> ();
					go.GetComponentsInChildren<Transform> (true, transforms);
					foreach (Transform t in transforms) 
					{
						// Tile objects and objects that will not be serialized are left out of the
						// instance cache.
						if (t.gameObject.CompareTag("Tile"))
							continue;
						if (!t.gameObject.WillBeSerialized())
							continue;
						InstanceCache.UpdateInstanceReference(t.gameObject, instanceCachePrefix, string.Empty);
					}
				}
			}

		}

		private static List<GameObject> SceneRootObjects()
		{
			List<GameObject> sceneObjects = new List<GameObject>();
			sceneObjects.AddRange(SceneUtil.GetSceneRoots("Level_"));
			sceneObjects.AddRange(SceneUtil.GetSceneRoots("Master"));
			sceneObjects.AddRange(SceneUtil.GetSceneRoots("Campaign"));
			return sceneObjects;
		}
	}

}
