// Stand-in for Unity's UnityEvent (UnityEngine.Events; the Unity engine is not here): the calls the scene file wired
// (persistent: a target object and a method name, kept when copied) and the runtime listeners, which Invoke calls in
// that order. As in Unity, runtime listeners are not serialized, so an Instantiate'd copy starts with none.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
    }

    [Serializable]
    public class UnityEvent
    {
        public PersistentCall[] calls = new PersistentCall[0];
        [NonSerialized] List<UnityAction> listeners;

        List<UnityAction> Listeners { get { return listeners ?? (listeners = new List<UnityAction>()); } }

        public void AddListener(UnityAction call) { Listeners.Add(call); }

        public void Invoke()
        {
            foreach (PersistentCall call in calls)
            {
                object target = call.target is GameObject go
                    ? go.GetComponents<Component>().FirstOrDefault(c => c.GetType().GetMethod(call.method, Type.EmptyTypes) != null)
                    : call.target;
                MethodInfo m = target?.GetType().GetMethod(call.method, Type.EmptyTypes);
                if (m == null) Debug.LogError("UnityEvent: no method " + call.method + " on " + call.target);
                else Engine.Invoke(target, m, null);
            }
            foreach (UnityAction call in Listeners.ToArray()) call();
        }
    }
}
