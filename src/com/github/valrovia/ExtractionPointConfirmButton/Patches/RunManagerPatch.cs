/*
 * Clears ExtractionPointPatch's button and confirmation maps after each RunManager.UpdateLevel, so
 * entries from the previous level are dropped.
 */
using HarmonyLib;

namespace com.github.valrovia.ExtractionPointConfirmButton.Patches
{
    [HarmonyPatch(typeof(RunManager))]
    internal static class RunManagerPatch
    {
        [HarmonyPatch("UpdateLevel")]
        [HarmonyPostfix]
        private static void UpdateLevelPatch()
        {
            ExtractionPointPatch.Reset();
        }
    }
}
