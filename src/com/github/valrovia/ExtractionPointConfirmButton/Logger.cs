/*
 * Wraps a BepInEx log source in static methods so any class can log without holding a reference.
 * Each level helper forwards to Log, which drops messages flagged extended unless the
 * ExtendedLogging config entry is on. LogDebug is flagged extended by default and the other levels
 * are not. Until Initialize supplies a source, every message is dropped.
 */
using BepInEx.Logging;

namespace com.github.valrovia.ExtractionPointConfirmButton
{
    internal static class Logger
    {
        public static ManualLogSource ManualLogSource { get; private set; }

        public static void Initialize(ManualLogSource manualLogSource)
        {
            ManualLogSource = manualLogSource;
        }

        public static void LogDebug(object data, bool extended = true) => Log(LogLevel.Debug, data, extended);
        public static void LogInfo(object data, bool extended = false) => Log(LogLevel.Info, data, extended);
        public static void LogWarning(object data, bool extended = false) => Log(LogLevel.Warning, data, extended);
        public static void LogError(object data, bool extended = false) => Log(LogLevel.Error, data, extended);
        public static void LogFatal(object data, bool extended = false) => Log(LogLevel.Fatal, data, extended);

        public static void Log(LogLevel logLevel, object data, bool extended = false)
        {
            if (extended && !IsExtendedLoggingEnabled())
            {
                return;
            }

            ManualLogSource?.Log(logLevel, data);
        }

        /// <summary>
        /// Returns false until ConfigManager is initialised; Plugin.Awake sets up Logger before
        /// ConfigManager, so extended messages logged that early are dropped.
        /// </summary>
        public static bool IsExtendedLoggingEnabled()
        {
            if (ConfigManager.ExtendedLogging == null)
            {
                return false;
            }

            return ConfigManager.ExtendedLogging.Value;
        }
    }
}
