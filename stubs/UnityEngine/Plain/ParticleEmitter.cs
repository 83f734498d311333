// Stand-in for the legacy UnityEngine.ParticleEmitter: emission settings stored only.
namespace UnityEngine
{
    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;

        public float minSize { get; set; }

        public float maxSize { get; set; }

        public float minEmission { get; set; }

        public float maxEmission { get; set; }
    }
}
