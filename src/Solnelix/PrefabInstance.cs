namespace Solnelix
{
    using AdvancedInspector;
    using System.Collections.Generic;
    using UnityEngine;

    /// <summary>
    /// A prefab instance.
    /// </summary>
    [AdvancedInspector(true)]
    public class PrefabInstance : MonoBehaviour
    {
        /// <summary>
        /// The prefab.
        /// </summary>
        [ReadOnly]
        public GameObject prefab;

        /// <summary>
        /// The hash.
        /// </summary>
        [ReadOnly]
        public string hash = string.Empty;

        /// <summary>
        /// Static registry filled in Awake. Entries are never removed when instances are destroyed,
        /// only by Reset.
        /// </summary>
        public static List<PrefabInstance> prefabInstances = new List<PrefabInstance>();

        // Setters and Getters
        #region Setters and Getters

        /// <summary>
        /// Gets the instances.
        /// </summary>
        /// <value>The instances.</value>
        public static List<PrefabInstance> Instances
        {
            get { return PrefabInstance.prefabInstances; }
        }

        #endregion

        private void Awake()
        {
            prefabInstances.Add(this);
        }

        // Functions
        #region Functions

        /// <summary>
        /// Reset this instance.
        /// </summary>
        public static void Reset()
        {
            // Clears the static registry and recreates it if null.
            if (prefabInstances == null)
            {
                prefabInstances = new List<PrefabInstance>();
            }

            prefabInstances.Clear();
        }

        #endregion
    }       
}
