/*
 * Contract for loading a Unity object of type T from a bundle, given its path.
 */
using UnityEngine;

namespace I2.Loc
{
    public interface IResourceManager_Bundles
    {
        T LoadFromBundle<T>(string path) where T : Object;
    }
}
