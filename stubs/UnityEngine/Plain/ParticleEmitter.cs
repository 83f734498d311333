// Stand-in for the legacy UnityEngine.ParticleEmitter: emission settings stored only.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public float minSize { get; set; }

        public float maxSize { get; set; }

        public float maxEmission { get; set; }
    }
}
