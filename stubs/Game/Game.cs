// Stand-in for the game's own classes (the game can't be had here): what the plug-in calls,
// behaving as the game does.
using System.Collections.Generic;
using Photon.Pun;
using UnityEngine;

public static class SemiFunc
{
    public static bool IsMultiplayer() => PhotonNetwork.InRoom;

    public static bool IsMasterClientOrSingleplayer() => !PhotonNetwork.InRoom || PhotonNetwork.IsMasterClient;
}

/// <summary>
/// Plays no audio: each play is recorded with its position.
/// </summary>
public class Sound
{
    public List<Vector3> Plays { get; } = new List<Vector3>();

    public void Play(Vector3 position) => Plays.Add(position);
}

public class RunManager
{
    public int levelsCompleted;

    public void UpdateLevel() => levelsCompleted++;
}

public class ExtractionPoint : MonoBehaviour
{
    public enum State
    {
        None,
        Idle,
        Active,
        Warning,
        Success,
        Complete,
        Failed,
        Shop,
    }

    public bool isShop;
    public int haulGoal;
    public int haulCurrent;
    public float successDelay = 1.5f;
    public State currentState;
    public State stateSetTo;
    public PhotonView photonView;
    public Sound soundButton = new Sound();
    public AnimationCurve buttonPressAnimationCurve = new AnimationCurve();

    public bool StateIs(State state) => currentState == state;

    /// <summary>
    /// Singleplayer sets the state here; in a room the master sends it to all, and a client sets
    /// nothing. While a state is pending a new one is not taken.
    /// </summary>
    public void StateSet(State state)
    {
        if (!SemiFunc.IsMasterClientOrSingleplayer() || stateSetTo != State.None)
        {
            return;
        }

        if (SemiFunc.IsMultiplayer())
        {
            photonView.RPC("StateSetRPC", RpcTarget.All, state);
        }
        else
        {
            StateSetRPC(state);
        }
    }

    /// <summary>
    /// The state takes effect at the end of the next Update.
    /// </summary>
    [PunRPC]
    private void StateSetRPC(State state)
    {
        stateSetTo = state;
    }

    private void Start()
    {
        photonView = GetComponent<PhotonView>();
        StateSet(State.Idle);
    }

    /// <summary>
    /// An active point whose haul goal is met counts successDelay down and then succeeds; Warning,
    /// the countdown before extracting, goes back to Active while loot is short.
    /// </summary>
    private void Update()
    {
        bool goalMet = haulCurrent >= haulGoal;

        if (currentState == State.Active && !isShop)
        {
            if (goalMet)
            {
                successDelay -= Time.deltaTime;

                if (successDelay <= 0f)
                {
                    StateSet(State.Success);
                }
            }
            else
            {
                successDelay = 1.5f;
            }
        }
        else if (currentState == State.Success)
        {
            StateSet(State.Complete);
        }
        else if (currentState == State.Warning)
        {
            StateSet(goalMet ? State.Complete : State.Active);
        }

        if (stateSetTo != State.None)
        {
            currentState = stateSetTo;
            stateSetTo = State.None;
        }
    }
}
