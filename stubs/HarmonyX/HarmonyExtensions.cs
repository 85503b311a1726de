// Stand-in for HarmonyX's Harmony.PatchAll(Type) (BepInEx's Harmony, not served here), which
// Lib.Harmony lacks: it hands on to Lib.Harmony's class processor.
using System;

namespace HarmonyLib
{
    public static class HarmonyExtensions
    {
        public static void PatchAll(this Harmony harmony, Type type) => harmony.CreateClassProcessor(type).Patch();
    }
}
