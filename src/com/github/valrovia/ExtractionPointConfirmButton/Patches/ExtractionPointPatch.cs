/*
 * Adds a confirmation step to each non-shop extraction point by patching ExtractionPoint through
 * Harmony. After an extraction point's Start, the host spawns a networked ConfirmButton at it.
 * ConfirmButtons maps each extraction point to its button, and _timeConfirms holds the real time
 * of its last accepted confirmation. Each Update postfix sets successDelay to 1.5 while an active
 * button exists and no confirmation is under 2 seconds old, and to 0 otherwise. StateSetRPC shows
 * or hides the button, and Reset clears both maps when RunManager changes level.
 */
using com.github.valrovia.ExtractionPointConfirmButton.MonoBehaviours;
using HarmonyLib;
using UnityEngine;
using System.Collections.Generic;
using Photon.Pun;

namespace com.github.valrovia.ExtractionPointConfirmButton.Patches
{
    [HarmonyPatch(typeof(ExtractionPoint))]
    internal static class ExtractionPointPatch
    {
        /// <summary>
        /// A destroyed button compares equal to null under Unity's equality, which is why lookups
        /// check the value for null.
        /// </summary>
        public static Dictionary<ExtractionPoint, ConfirmButton> ConfirmButtons { get; private set; } = new Dictionary<ExtractionPoint, ConfirmButton>();
        /// <summary>
        /// Realtime timestamp per extraction point of the last confirmation accepted with the haul
        /// goal met.
        /// </summary>
        private static readonly Dictionary<ExtractionPoint, float> _timeConfirms = new Dictionary<ExtractionPoint, float>();

        public static void Reset()
        {
            ConfirmButtons.Clear();
            _timeConfirms.Clear();

            Logger.LogInfo("ExtractionPointPatch: Reset();", extended: true);
        }

        public static void ConfirmExtractionPoint(ExtractionPoint extractionPoint)
        {
            if (extractionPoint == null || extractionPoint.isShop)
            {
                return;
            }

            // Example: haulGoal 5000 and haulCurrent 3200 leave 1800 to go, so an Active point
            // switches to Warning and no time is stored.
            if (extractionPoint.haulGoal - extractionPoint.haulCurrent > 0)
            {
                if (extractionPoint.StateIs(ExtractionPoint.State.Active))
                {
                    extractionPoint.StateSet(ExtractionPoint.State.Warning);
                }
                return;
            }

            // Overwriting keeps only the latest press; UpdateSuccessDelay treats it as fresh for 2
            // seconds.
            _timeConfirms[extractionPoint] = Time.realtimeSinceStartup;
        }

        public static void AddConfirmButtonPair(ExtractionPoint extractionPoint, ConfirmButton confirmButton)
        {
            if (extractionPoint == null || confirmButton == null)
            {
                return;
            }

            // Indexer assignment replaces an existing pair instead of throwing, so the host
            // registering twice, through SetExtractionPoint and then its own sync RPC, does not
            // fail.
            ConfirmButtons[extractionPoint] = confirmButton;
        }

        [HarmonyPatch("Start")]
        [HarmonyPostfix]
        private static void StartPatch(ref ExtractionPoint __instance)
        {
            // Spawning comes first so the visibility update can find the new button in
            // ConfirmButtons on the host.
            SpawnConfirmButtonObject(__instance);
            UpdateConfirmButtonVisibility(__instance);
        }

        [HarmonyPatch("Update")]
        [HarmonyPostfix]
        private static void UpdatePatch(ref ExtractionPoint __instance)
        {
            UpdateSuccessDelay(__instance);
        }

        /// <summary>
        /// As a postfix, this reads stateSetTo after the original RPC method has run, on each
        /// client that receives it.
        /// </summary>
        [HarmonyPatch("StateSetRPC")]
        [HarmonyPostfix]
        private static void StateSetRPCPatch(ref ExtractionPoint __instance)
        {
            UpdateConfirmButtonVisibility(__instance);
        }

        private static void SpawnConfirmButtonObject(ExtractionPoint extractionPoint)
        {
            if (extractionPoint == null || extractionPoint.isShop)
            {
                return;
            }

            // Only the host spawns; clients get the pairing through ConfirmButton's sync RPC.
            if (!SemiFunc.IsMasterClientOrSingleplayer()) // Host check
            {
                return;
            }

            // The button takes the position and rotation of the point's child named Scale.
            Transform scale = extractionPoint.transform.Find("Scale");

            if (scale == null)
            {
                Logger.LogFatal("ExtractionPointPatch: Failed to spawn confirm button object. Target transform is null.");
                return;
            }

            GameObject prefab = Assets.ConfirmButtonPrefab;

            if (prefab == null)
            {
                Logger.LogFatal("ExtractionPointPatch: Failed to spawn confirm button. Prefab is null.");
                return;
            }

            // Spawned by name, which relies on Assets having registered the prefab.
            GameObject gameObject = REPOLib.Modules.NetworkPrefabs.SpawnNetworkPrefab(prefab.name, scale.position, scale.rotation);

            if (gameObject == null)
            {
                Logger.LogFatal("ExtractionPointPatch: Failed to spawn confirm button. GameObject is null.");
                return;
            }

            if (!gameObject.TryGetComponent<ConfirmButton>(out var confirmButton))
            {
                Logger.LogFatal("ExtractionPointPatch: Failed to spawn confirm button. ConfirmButton is null.");
                return;
            }

            confirmButton.SetExtractionPoint(extractionPoint);
        }

        private static void UpdateSuccessDelay(ExtractionPoint extractionPoint)
        {
            if (extractionPoint == null || extractionPoint.isShop)
            {
                return;
            }

            // Without an active button, the point's successDelay is left untouched.
            if (!HasConfirmButton(extractionPoint))
            {
                return;
            }

            bool holdExtraction = true;

            if (_timeConfirms.TryGetValue(extractionPoint, out float timeConfirm))
            {
                // Example: confirmed at realtime 100.0; at 101.5 the gap is 1.5, so successDelay
                // is 0; at 102.1 the gap is 2.1, so it returns to 1.5.
                if (Time.realtimeSinceStartup - timeConfirm <= 2f)
                {
                    holdExtraction = false;
                }
            }

            if (holdExtraction)
            {
                extractionPoint.successDelay = 1.5f;
            }
            else
            {
                extractionPoint.successDelay = 0f;
            }
        }

        private static bool HasConfirmButton(ExtractionPoint extractionPoint)
        {
            if (extractionPoint == null || extractionPoint.isShop)
            {
                return false;
            }

            if (ConfirmButtons.TryGetValue(extractionPoint, out var confirmButton))
            {
                if (confirmButton == null)
                {
                    return false;
                }

                // Only the button's own GameObject active flag counts here, not its parents'.
                return confirmButton.gameObject.activeSelf;
            }

            return false;
        }

        private static void UpdateConfirmButtonVisibility(ExtractionPoint extractionPoint)
        {
            if (extractionPoint == null || extractionPoint.isShop)
            {
                return;
            }

            if (ConfirmButtons.TryGetValue(extractionPoint, out var confirmButton))
            {
                if (confirmButton == null)
                {
                    return;
                }

                confirmButton.SetVisible(ShowConfirmButton(extractionPoint.stateSetTo));
            }
        }

        /// <summary>
        /// Hidden in Idle, Complete, Failed and Shop; any other state, including Active and
        /// Warning, shows the button.
        /// </summary>
        private static bool ShowConfirmButton(ExtractionPoint.State state)
        {
            if (state == ExtractionPoint.State.Idle)
            {
                return false;
            }

            if (state == ExtractionPoint.State.Complete)
            {
                return false;
            }

            if (state == ExtractionPoint.State.Failed)
            {
                return false;
            }

            if (state == ExtractionPoint.State.Shop)
            {
                return false;
            }

            return true;
        }
    }
}
