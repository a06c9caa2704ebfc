// Stand-in for Unity's Animator (the Unity engine is not here): no animation plays; the state asked for and the
// bool parameters are kept.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        internal int stateNameHash;
        internal readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void Play(int stateNameHash) { this.stateNameHash = stateNameHash; }
        public void SetBool(string name, bool value) { bools[name] = value; }
    }
}
