/*
 * In Awake, instantiates each listed prefab and, through Transform.Reset, parents it to this
 * object with zero local position, identity rotation and unit scale.
 */
namespace Solnelix
{
    using System.Collections.Generic;
    using UnityEngine;

    public class InstantiatePrefabs : MonoBehaviour
    {
        public List<GameObject> prefabs = new List<GameObject>();

        private void Awake()
        {
            for (int i = 0; i < prefabs.Count; i++)
            {
                GameObject prefab = Instantiate(prefabs[i]);

                prefab.transform.Reset(transform);
            }
        }
    }
}
