// Stand-in for UnityEngine: ParticleSystem (Shuriken) and the legacy ParticleEmitter. No particle is
// simulated or drawn; a system knows when it was played and plays for its delay, duration and the
// lifetime of its last particles (for ever when looping).
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        private bool mPlaying;
        private float mClock;

        public ParticleSystem()
        {
            duration = 5f;
            loop = true;
            playOnAwake = true;
            startColor = Color.white;
            startLifetime = 5f;
        }

        public float duration { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public float startDelay { get; set; }
        public Color startColor { get; set; }
        public float startLifetime { get; set; }

        public bool isPlaying
        {
            get { return mPlaying && (loop || Time.time - mClock < startDelay + duration + startLifetime); }
        }

        // The engine's messages: a system set to play on awake starts when its object becomes active,
        // and an inactive object's system stops.
        private void OnEnable()
        {
            if (playOnAwake)
            {
                Play(false);
            }
        }

        private void OnDisable()
        {
            Stop(false);
        }

        private ParticleSystem[] Targets(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>() : new ParticleSystem[] { this };
        }

        public void Play()
        {
            Play(true);
        }

        // A playing system goes on; a stopped or finished one starts again.
        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                if (!ps.isPlaying)
                {
                    ps.mPlaying = true;
                    ps.mClock = Time.time;
                }
            }
        }

        public void Stop()
        {
            Stop(true);
        }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Targets(withChildren))
            {
                ps.mPlaying = false;
            }
        }

        // No particles are kept, so there are none to remove.
        public void Clear()
        {
        }
    }

    public sealed class ParticleEmitter : Component
    {
        // No particles are kept: a burst leaves nothing to read back.
        public void Emit()
        {
        }
    }
}
