// Stand-in for Unity's particle systems and legacy particle emitters (the Unity engine is not here): nothing is
// emitted; the settings keep their values.
using System;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public Color startColor { get; set; } = Color.white;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;

        public void Play() { }
        public void Stop() { }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
    }

    public class EllipsoidParticleEmitter : ParticleEmitter { }
}
