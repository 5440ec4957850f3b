/*
 * Finds loaded scenes whose names contain a substring, and collects their root objects or every
 * object beneath them, including inactive ones.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using System.Linq;

namespace Solnelix.Utils
{
	public class SceneUtil  
	{
		public static Scene GetSceneWithNameContaining(string _sceneNameContains)
		{
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
				Scene s = SceneManager.GetSceneAt(i);
                if (s.name.Contains(_sceneNameContains))
                {
					return s;
                }
            }
			// With no match a default Scene is returned, which IsValid rejects, so GetSceneRoots
			// then yields an empty array.
			return new Scene();
		}
		public static GameObject[] GetSceneRoots(string _sceneNameContains)
		{
			Scene s = GetSceneWithNameContaining(_sceneNameContains);
			if (s.IsValid())
			{
				return s.GetRootGameObjects();
			}
			return new GameObject[0];
		}

		public static List<GameObject> GetAllSceneGameObjects(string _sceneNameContains = "")
		{
			List<Transform> transformResults = new List<Transform>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
			{
				Scene s = SceneManager.GetSceneAt(i);

				// The empty default matches every loaded scene. Otherwise every scene whose name
				// contains the text is gathered, not just the first.
				if (_sceneNameContains == string.Empty || s.name.Contains(_sceneNameContains))
				{
					GameObject[] rootGameObjects = s.GetRootGameObjects();
					foreach (GameObject g in rootGameObjects)
					{
						transformResults.AddRange(g.GetComponentsInChildren<Transform>(true));
					}
				}
			}
			return transformResults.ConvertAll<GameObject>(x => x.gameObject);
		}
	}
}
