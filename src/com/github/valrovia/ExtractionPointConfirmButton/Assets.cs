/*
 * Loads the confirm-button prefab from an asset bundle file expected beside the plugin's DLL and
 * registers it as a network prefab. Initialize checks that the file exists, then hands the path to
 * the bundle loader with OnAssetBundleLoaded as the callback. The callback pulls the
 * "ConfirmButton" GameObject into ConfirmButtonPrefab, which stays null until then or if loading
 * fails. LoadAsset logs an error and returns null rather than throwing.
 */
using BepInEx;
using REPOLib;
using REPOLib.Modules;
using System.IO;
using System.Reflection;
using UnityEngine;

namespace com.github.valrovia.ExtractionPointConfirmButton
{
    internal static class Assets
    {
        public static GameObject ConfirmButtonPrefab { get; private set; }

        public static void Initialize()
        {
            // The bundle is looked up in the folder holding the running assembly, not the game's
            // working directory.
            string directoryName = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            string fileName = "extractionpointconfirmbutton_assets";
            string assetBundlePath = Path.Combine(directoryName, fileName);

            if (!File.Exists(assetBundlePath))
            {
                Logger.LogFatal($"Failed to load assets. AssetBundle file could not be found at path \"{assetBundlePath}\". Make sure the \"{fileName}\" file is in the same folder as the mod's DLL file.");
                return;
            }

            // ConfirmButtonPrefab is assigned only when the callback runs, not by this call
            // itself.
            BundleLoader.LoadBundle(path: assetBundlePath, action: OnAssetBundleLoaded);
        }

        private static void OnAssetBundleLoaded(AssetBundle assetBundle)
        {
            ConfirmButtonPrefab = LoadAsset<GameObject>("ConfirmButton", assetBundle);

            // ExtractionPointPatch later spawns this prefab by its name through NetworkPrefabs,
            // which relies on this registration.
            NetworkPrefabs.RegisterNetworkPrefab(ConfirmButtonPrefab);
        }

        private static T LoadAsset<T>(string name, AssetBundle assetBundle) where T : UnityEngine.Object
        {
            if (string.IsNullOrWhiteSpace(name))
            {
                Logger.LogError($"Failed to load asset of type \"{typeof(T).Name}\" from AssetBundle. Name is null or whitespace.");
                return null;
            }

            if (assetBundle == null)
            {
                Logger.LogError($"Failed to load asset of type \"{typeof(T).Name}\" with name \"{name}\" from AssetBundle. AssetBundle is null.");
                return null;
            }

            T asset = assetBundle.LoadAsset<T>(name);

            if (asset == null)
            {
                Logger.LogError($"Failed to load asset of type \"{typeof(T).Name}\" with name \"{name}\" from AssetBundle. No asset found with that type and name.");
                return null;
            }

            return asset;
        }

        /// <summary>
        /// Uses the same checks as LoadAsset and returns false whenever the result is null, with
        /// the error already logged.
        /// </summary>
        private static bool TryLoadAsset<T>(string name, AssetBundle assetBundle, out T asset) where T : UnityEngine.Object
        {
            asset = LoadAsset<T>(name, assetBundle);
            return asset != null;
        }
    }
}
