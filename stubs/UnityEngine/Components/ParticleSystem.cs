// Stands in for the Unity engine's ParticleSystem: playing state kept, no particles.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        /// <summary>
        /// Simply !isPlaying here; in Unity a paused system has both false.
        /// </summary>
        public bool isStopped => !isPlaying;

        public void Play(bool withChildren = true) => Set(true, withChildren);
        public void Stop(bool withChildren = true) => Set(false, withChildren);

        private void Set(bool playing, bool withChildren)
        {
            isPlaying = playing;
            if (!withChildren) return;
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>())
                if (ps != this) ps.isPlaying = playing;
        }
    }
}
