/*
 * Serves as the BepInEx entry point: Awake stores the instance, sets up logging, applies both
 * Harmony patch classes, binds the config, then starts loading the button asset bundle. REPOLib is
 * a hard dependency, providing the bundle loader and network prefab spawning used elsewhere.
 */
using BepInEx;
using BepInEx.Logging;
using com.github.valrovia.ExtractionPointConfirmButton.Patches;
using HarmonyLib;

namespace com.github.valrovia.ExtractionPointConfirmButton
{
    [BepInPlugin(MyPluginInfo.PLUGIN_GUID, MyPluginInfo.PLUGIN_NAME, MyPluginInfo.PLUGIN_VERSION)]
    [BepInDependency("REPOLib", BepInDependency.DependencyFlags.HardDependency)]
    internal class Plugin : BaseUnityPlugin
    {
        internal static Plugin Instance { get; private set; }

        private readonly Harmony _harmony = new Harmony(MyPluginInfo.PLUGIN_GUID);

        private void Awake()
        {
            Instance = this;

            // Set up first so later steps can log failures; extended messages stay off until
            // ConfigManager runs.
            Logger.Initialize(BepInEx.Logging.Logger.CreateLogSource(MyPluginInfo.PLUGIN_GUID));
            Logger.LogInfo($"{MyPluginInfo.PLUGIN_NAME} has awoken!");

            // Patches
            _harmony.PatchAll(typeof(RunManagerPatch));
            _harmony.PatchAll(typeof(ExtractionPointPatch));

            // Config
            ConfigManager.Initialize(Config);

            // Assets
            Assets.Initialize();
        }
    }
}
