// Stand-in for Photon PUN (the networking package can't be had here). There is no second client:
// an RPC runs at once here, the local half of RpcTarget.All. InRoom and IsMasterClient are set by
// the host session.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon.Pun
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class PunRPC : Attribute
    {
    }

    public enum RpcTarget
    {
        All,
    }

    public class PhotonView : MonoBehaviour
    {
        private static int _lastViewID;

        public int ViewID { get; private set; }

        private void Awake()
        {
            ViewID = ++_lastViewID;
            PhotonNetwork.Views[ViewID] = this;
        }

        /// <summary>
        /// Runs the [PunRPC] method of that name on each behaviour of this GameObject.
        /// </summary>
        public void RPC(string methodName, RpcTarget target, params object[] parameters)
        {
            foreach (MonoBehaviour behaviour in gameObject.Components.OfType<MonoBehaviour>())
            {
                MethodInfo method = behaviour.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .FirstOrDefault(candidate => candidate.Name == methodName && candidate.IsDefined(typeof(PunRPC)));
                method?.Invoke(behaviour, BindingFlags.DoNotWrapExceptions, null, parameters, null);
            }
        }
    }

    public static class PhotonNetwork
    {
        internal static readonly Dictionary<int, PhotonView> Views = new Dictionary<int, PhotonView>();

        public static bool InRoom { get; set; }

        public static bool IsMasterClient { get; set; }

        public static PhotonView GetPhotonView(int viewID) => Views.GetValueOrDefault(viewID);
    }
}
