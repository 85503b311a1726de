/*
 * Adds a Bind overload that takes a plain description plus an acceptable-value constraint and
 * wraps both in a ConfigDescription.
 */
using BepInEx.Configuration;

namespace com.github.valrovia.ExtractionPointConfirmButton.Extensions
{
    internal static class ConfigFileExtensions
    {
        public static ConfigEntry<T> Bind<T>(this ConfigFile configFile, string section, string key, T defaultValue, string description, AcceptableValueBase acceptableValues)
        {
            return configFile.Bind(section, key, defaultValue, new ConfigDescription(description, acceptableValues));
        }
    }
}
