namespace Solnelix
{
    using UnityEngine;

    /// <summary>
    /// An instantiate wrapper.
    /// </summary>
    public static class InstantiateWrapper
    {
        /// <summary>
        /// Instantiate the specified _object, _position and _rotation.
        /// </summary>
        /// <param name="_object">The prefab.</param>
        /// <param name="_position">The position.</param>
        /// <param name="_rotation">The rotation.</param>
        /// <param name="_hash">The hash.</param>
        public static GameObject Instantiate(GameObject _object, Vector3 _position = default(Vector3), Quaternion _rotation = default(Quaternion), string _hash = "")
        {
            // The default rotation is the all-zero quaternion, so it is replaced with identity.
            if (_rotation.Equals(default(Quaternion)))
            {
                _rotation = Quaternion.identity;
            }

            GameObject instance = GameObject.Instantiate(_object, _position, _rotation);

            PrefabInstance instanceComponent = instance.AddComponent<PrefabInstance>();
            instanceComponent.prefab = _object;

            // An empty hash means a new id is generated; any other value is reused as given.
            if (_hash == string.Empty)
            {
                instanceComponent.hash = JGUIDs.GetNewGUID("PI_", 50);
            }
            else
            {
                instanceComponent.hash = _hash;
            }

            return instance;
        }
    }
}
