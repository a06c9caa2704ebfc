// Stand-in for PlayMaker (asset-store visual state machines, not here): the FSM graphs are editor content and are
// not written, so an event or state sent to one is printed; the user or a test calls the hooks the graph would call.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public class Fsm { }
}

public class PlayMakerFSM : MonoBehaviour
{
    public void SendRemoteFsmEvent(string eventName) { Debug.Log("PlayMaker " + name + ": event " + eventName); }

    public void SetState(string stateName) { Debug.Log("PlayMaker " + name + ": state " + stateName); }
}
