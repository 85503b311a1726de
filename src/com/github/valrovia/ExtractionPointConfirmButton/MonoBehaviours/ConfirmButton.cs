/*
 * Drives a button paired with an extraction point that, when pressed, asks ExtractionPointPatch to
 * confirm extraction. On the host, ExtractionPointPatch spawns the button and calls
 * SetExtractionPoint. Start then broadcasts the extraction point's view ID so every client
 * resolves the same ExtractionPoint and registers the pair. In multiplayer a press is sent to all
 * clients as an RPC; in single player it runs locally. Each receiver plays the press sound and
 * starts a scale-and-emission animation that Update advances each frame.
 */
using com.github.valrovia.ExtractionPointConfirmButton.Patches;
using Photon.Pun;
using UnityEngine;

namespace com.github.valrovia.ExtractionPointConfirmButton.MonoBehaviours
{
    public class ConfirmButton : MonoBehaviour
    {
        [SerializeField] private GameObject _objectObject;
        [SerializeField] private Transform _buttonVisualTransform;

        /// <summary>
        /// True while the press animation plays, so a second press cannot restart it midway.
        /// </summary>
        private bool _buttonAnimation;
        /// <summary>
        /// Animation progress from 0 to 1, advanced at twice the frame time, so one press animates
        /// for about half a second.
        /// </summary>
        private float _buttonAnimationEval;

        private ExtractionPoint _extractionPoint;
        private PhotonView _photonView;

        private void Start()
        {
            _photonView = GetComponent<PhotonView>();
            // On the host, SpawnConfirmButtonObject has already called SetExtractionPoint before
            // Start runs, so the extraction point is known when it is synced.
            SyncExtractionPoint();
        }

        private void Update()
        {
            ButtonAnimation();
        }

        public void OnClick()
        {
            if (SemiFunc.IsMultiplayer())
            {
                // RpcTarget.All includes the sender, so the presser also runs OnClickRPC through
                // the network rather than by a direct call.
                _photonView.RPC("OnClickRPC", RpcTarget.All);
            }
            else
            {
                OnClickRPC();
            }
        }

        public void SetExtractionPoint(ExtractionPoint extractionPoint)
        {
            _extractionPoint = extractionPoint;

            // Registers the pair on the host at once; clients register theirs in
            // SyncExtractionPointRPC.
            ExtractionPointPatch.AddConfirmButtonPair(extractionPoint, this);

            Logger.LogInfo("ConfirmButton: Set extraction point.");
        }

        public void SetVisible(bool value)
        {
            if (_objectObject == null)
            {
                return;
            }

            _objectObject.SetActive(value);
        }

        private void SyncExtractionPoint()
        {
            // Only the host has the extraction point at this stage, because it alone spawned and
            // paired the button.
            if (!SemiFunc.IsMasterClientOrSingleplayer()) // Host check
            {
                return;
            }

            if (_extractionPoint == null)
            {
                Logger.LogError("ConfirmButton: Failed to sync extraction point. ExtractionPoint is null.");
                return;
            }

            // In single player SetExtractionPoint has already done the pairing, so no RPC is
            // needed.
            if (SemiFunc.IsMultiplayer())
            {
                int extractionPointViewID = _extractionPoint.photonView.ViewID;
                _photonView.RPC("SyncExtractionPointRPC", RpcTarget.All, extractionPointViewID);
            }
        }

        /// <summary>
        /// Runs on every client, including the host, which simply overwrites its existing
        /// dictionary entry with the same pair.
        /// </summary>
        [PunRPC]
        private void SyncExtractionPointRPC(int extractionPointViewID)
        {
            PhotonView photonView = PhotonNetwork.GetPhotonView(extractionPointViewID);

            if (photonView == null)
            {
                Logger.LogError("ConfirmButton: Failed to set extraction point. PhotonView is null.");
                return;
            }

            if (!photonView.TryGetComponent<ExtractionPoint>(out var extractionPoint))
            {
                Logger.LogError("ConfirmButton: Failed to set extraction point. ExtractionPoint is null.");
                return;
            }

            _extractionPoint = extractionPoint;

            ExtractionPointPatch.AddConfirmButtonPair(extractionPoint, this);

            Logger.LogInfo($"ConfirmButton: Set extraction point. (ViewID: {extractionPointViewID})");
        }

        [PunRPC]
        private void OnClickRPC()
        {
            ButtonPushVisualsStart();
            // Runs on every receiver, so each client records its own confirmation time for the
            // success delay check.
            ExtractionPointPatch.ConfirmExtractionPoint(_extractionPoint);
        }

        private void ButtonPushVisualsStart()
        {
            // Without a paired extraction point there is no sound or animation curve to use, so
            // the press shows nothing.
            if (_extractionPoint == null)
            {
                return;
            }

            if (!_buttonAnimation)
            {
                // Squashes the button to 10% height at once; ButtonAnimation then raises it again
                // along the extraction point's press curve.
                _buttonVisualTransform.localScale = new Vector3(1f, 0.1f, 1f);
                _extractionPoint.soundButton.Play(_buttonVisualTransform.position);
                _buttonAnimationEval = 0f;
                _buttonAnimation = true;
            }
        }

        private void ButtonAnimation()
        {
            if (_extractionPoint == null)
            {
                return;
            }

            if (_buttonAnimation)
            {
                // Example: at 60 fps deltaTime is about 0.0167, so eval grows by about 0.033 per
                // frame and reaches 1 after about 30 frames.
                _buttonAnimationEval += Time.deltaTime * 2f;
                _buttonAnimationEval = Mathf.Clamp01(_buttonAnimationEval);
                var curveValue = _extractionPoint.buttonPressAnimationCurve.Evaluate(_buttonAnimationEval);
                // The emission colour blends from orange at curve value 0 to white at curve value
                // 1.
                _buttonVisualTransform.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.Lerp(new Color(1f, 0.5f, 0f, 1f), Color.white, curveValue));
                // Height is clamped to at least half scale, so the 0.1 height set on press lasts
                // only until this first runs.
                curveValue = Mathf.Clamp(curveValue, 0.5f, 1f);
                _buttonVisualTransform.localScale = new Vector3(1f, curveValue, 1f);
                if (_buttonAnimationEval >= 1f)
                {
                    // Clearing the flag lets the next press start the animation again from 0.
                    _buttonAnimation = false;
                    _buttonAnimationEval = 0f;
                }
            }
        }
    }
}
