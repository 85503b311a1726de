/*
 * Holds the identifier, display name and version constants that Plugin passes to BepInPlugin and
 * Harmony.
 */
namespace com.github.valrovia.ExtractionPointConfirmButton
{
    public static class MyPluginInfo
    {
        public const string PLUGIN_GUID = "com.github.valrovia.ExtractionPointConfirmButton";
        public const string PLUGIN_NAME = "ExtractionPointConfirmButton";
        public const string PLUGIN_VERSION = "1.1.0";
    }
}
