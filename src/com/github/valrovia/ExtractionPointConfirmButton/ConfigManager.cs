/*
 * Keeps the plugin's BepInEx config file and binds one boolean, General/ExtendedLogging,
 * defaulting to false; Logger treats the entry as off until Initialize has run.
 */
using BepInEx.Configuration;

namespace com.github.valrovia.ExtractionPointConfirmButton
{
    internal static class ConfigManager
    {
        public static ConfigFile ConfigFile { get; private set; }

        public static ConfigEntry<bool> ExtendedLogging { get; private set; }

        public static void Initialize(ConfigFile configFile)
        {
            ConfigFile = configFile;
            BindConfigs();
        }

        private static void BindConfigs()
        {
            ExtendedLogging = ConfigFile.Bind("General", "ExtendedLogging", defaultValue: false, "Enable extended logging.");
        }
    }
}
