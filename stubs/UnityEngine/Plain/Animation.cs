// Stands in for Unity's Animation, Animator and ParticleSystem: they keep the settings they are given and play nothing.
namespace UnityEngine
{
    public sealed class Animation : Behaviour
    {
        public bool isPlaying { get { return false; } }
        /// <summary>
        /// Always false, where Unity gives true once the named clip starts.
        /// </summary>
        public bool Play(string animation) { return false; }
    }

    public class Animator : Behaviour
    {
        public void SetBool(string name, bool value) { }
        public void SetFloat(string name, float value) { }
    }

    public sealed class ParticleSystem : Component
    {
        bool emissionEnabled = true;

        public bool loop { get; set; } = true;
        public float startLifetime { get; set; } = 5f;
        public float startSize { get; set; } = 1f;
        public float startSpeed { get; set; } = 5f;
        public float startDelay { get; set; }
        public Color startColor { get; set; } = Color.white;
        public EmissionModule emission { get { return new EmissionModule(this); } }

        public void Play() { }
        public void Stop() { }

        // As Unity's: a handle on the system's emission settings.
        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public bool enabled { get { return system.emissionEnabled; } set { system.emissionEnabled = value; } }
        }
    }
}
