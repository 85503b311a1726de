// Stand-in for REPOLib (the game's modding library can't be had here): the bundle loader and the
// network prefab registry, by prefab name.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace REPOLib
{
    public static class BundleLoader
    {
        public static void LoadBundle(string path, Action<AssetBundle> action) => action(AssetBundle.LoadFromFile(path));
    }
}

namespace REPOLib.Modules
{
    public static class NetworkPrefabs
    {
        private static readonly Dictionary<string, GameObject> Prefabs = new Dictionary<string, GameObject>();

        public static void RegisterNetworkPrefab(GameObject prefab) => Prefabs[prefab.name] = prefab;

        /// <summary>
        /// Null for a name that was never registered.
        /// </summary>
        public static GameObject SpawnNetworkPrefab(string prefabId, Vector3 position, Quaternion rotation)
        {
            return Prefabs.TryGetValue(prefabId, out GameObject prefab) ? UnityEngine.Object.Instantiate(prefab, position, rotation) : null;
        }
    }
}
