// Stand-in for More Effective Coroutines (MEC, namespace MovementEffects): IEnumerator<float> routines run in the
// engine's frame loop, tied to no object; a routine yields the game time at which it resumes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace MovementEffects
{
    public static class Timing
    {
        sealed class Routine
        {
            public IEnumerator<float> steps;
            public float resumeAt;
            public int frame;
        }

        static readonly List<Routine> routines = new List<Routine>();

        static Timing()
        {
            Engine.frameHooks.Add(Update);
            Engine.ResetHooks += () => routines.Clear();
        }

        // Runs the routine's first step at once, the rest in the frame loop.
        public static IEnumerator<float> RunCoroutine(IEnumerator<float> coroutine)
        {
            if (coroutine == null) return null;
            var r = new Routine { steps = coroutine };
            if (Step(r)) routines.Add(r);
            return coroutine;
        }

        // The game time at which a routine that yields it resumes.
        public static float WaitForSeconds(float waitTime) { return Time.time + waitTime; }

        static bool Step(Routine r)
        {
            try
            {
                if (!r.steps.MoveNext()) return false;
            }
            catch (Exception e)
            {
                Engine.LogException(e);
                return false;
            }
            r.resumeAt = r.steps.Current;
            r.frame = Time.frameCount;
            return true;
        }

        // A routine resumes no earlier than the next frame, once the game time reaches what it yielded.
        static void Update()
        {
            foreach (Routine r in routines.ToList())
                if (routines.Contains(r) && r.frame < Time.frameCount && !(Time.time < r.resumeAt) && !Step(r)) routines.Remove(r);
        }
    }
}
