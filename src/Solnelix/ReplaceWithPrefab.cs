namespace Solnelix
{
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// Allows you to replace a GameObject in editor with a prefab version at a later time.
    /// </summary>
    [SelectionBase]
    public class ReplaceWithPrefab : MonoBehaviour
    {
        /// <summary>
        /// The prefab to replace this GameObject with.
        /// </summary>
        public GameObject prefab;

        /// <summary>
        /// When to instantiate the prefab.
        /// </summary>
        public SpawnTime spawnTime = SpawnTime.OnAwake;

        /// <summary>
        /// The values to set.
        /// </summary>
        public List<ComponentSettings> setData = new List<ComponentSettings>();

        /// <summary>
        /// OnSpawned delegate.
        /// </summary>
        public delegate void OnSpawned(GameObject instance);

        /// <summary>
        /// Called once with the new instance after setData is applied and before children are moved
        /// across.
        /// </summary>
        public event OnSpawned onSpawn;

        /// <summary>
        /// When to instantiate the prefab.
        /// </summary>
        public enum SpawnTime
        {
            /// <summary>When this component's GameObject is enabled.</summary>
            OnEnable,

            /// <summary>When Awake is called.</summary>
            OnAwake,

            /// <summary>When Start is called.</summary>
            OnStart
        }

        private bool spawned;

        private void OnEnable()
        {
            if (spawnTime == SpawnTime.OnEnable)
            {
                Spawn();
            }
        }

        private void Awake()
        {
            if (spawnTime == SpawnTime.OnAwake)
            {
                Spawn();
            }
        }

        private void Start()
        {
            if (spawnTime == SpawnTime.OnStart)
            {
                Spawn();
            }
        }

        /// <summary>
        /// Runs at most once even if several spawn hooks fire, and only while this component is
        /// enabled.
        /// </summary>
        private void Spawn()
        {
            if (this.enabled)
            {
                if (spawned) { return; }
                spawned = true;


                // Temporary holder so the children are not destroyed along with this GameObject.
                GameObject empty = new GameObject();

                List<Transform> children = new List<Transform>();

                foreach (Transform child in transform)
                {
                    children.Add(child);
                }

                foreach (Transform child in children)
                {
                    child.parent = empty.transform;
                }

                GameObject instance = Instantiate(prefab);
                Transform instTrans = instance.transform;
                // Passing false keeps the local values, which are then copied from this object.
                instTrans.SetParent(transform.parent, false);

                instTrans.localPosition = transform.localPosition;
                instTrans.localRotation = transform.localRotation;
                instTrans.localScale = transform.localScale;
                instance.name = this.name;

                foreach (ComponentSettings cs in setData)
                {
                    //Set the data.
                    cs.SetData(instance);
                }

                // Trigger event.
                if (onSpawn != null)
                {
                    onSpawn(instance);
                }

                for (int i = 0; i < children.Count; i++)
                {
                    // Children move over after onSpawn handlers have run, so the handlers see the
                    // instance without them.
                    children[i].parent = instTrans;
                }

                // Destroy is deferred to the end of the frame, so this object stays usable until
                // then.
                Destroy(empty);
                Destroy(this.gameObject);
            }
        }

        void OnDrawGizmos()
        {
            if (this.enabled)
            {
                Preview.DrawPreviews(prefab, transform);
            }
        }
    }
}
