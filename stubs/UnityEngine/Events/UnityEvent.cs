// Stand-in for Unity's UnityEvent (UnityEngine.Events; the Unity engine is not here): runtime listeners that Invoke
// calls in order. As in Unity, they are not serialized, so an Instantiate'd copy starts with none.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        [NonSerialized] List<UnityAction> listeners;

        List<UnityAction> Listeners { get { return listeners ?? (listeners = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in Listeners.ToArray()) call();
        }
    }
}
