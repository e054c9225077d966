// Stand-in for the Unity engine: legacy ParticleEmitter (emit flag kept; nothing is emitted).
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public ParticleEmitter()
        {
            emit = true;
        }

        public bool emit { get; set; }
        public int particleCount { get { return 0; } }

        public void Emit() { }
        public void ClearParticles() { }
    }
}
