// Stand-in for UnityEngine: AudioClip, AudioSource and AudioEchoFilter. No sound is made; a source
// keeps its settings and knows how far it has played, by the engine's clock.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        // A blank placeholder clip is one second of silence at 44.1 kHz unless the loader says otherwise.
        public AudioClip()
        {
            frequency = 44100;
            samples = 44100;
        }

        /// <summary>
        /// samples and frequency can be set here, while in Unity both are read-only and come from
        /// the clip's loaded audio data.
        /// </summary>
        public int samples { get; set; }
        public int frequency { get; set; }

        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private AudioClip mClip;
        private bool mPlaying;
        private float mStartPosition;
        private float mStartClock;
        private float mPitch = 1f;

        public AudioSource()
        {
            volume = 1f;
            playOnAwake = true;
            priority = 128;
        }

        public AudioClip clip
        {
            get { return mClip; }
            set
            {
                if (mClip != value)
                {
                    mPlaying = false;
                    mStartPosition = 0f;
                }
                mClip = value;
            }
        }

        public float volume { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; }
        public int priority { get; set; }

        private static float Clock
        {
            get { return Time.realtimeSinceStartup; }
        }

        // Seconds of the clip played so far (at the pitch in force).
        private float Position
        {
            get
            {
                if (!mPlaying)
                {
                    return mStartPosition;
                }
                // Taking the absolute pitch means a negative pitch still moves the position
                // forward here, whereas Unity plays the clip backwards.
                float played = mStartPosition + (Clock - mStartClock) * Mathf.Abs(mPitch);
                if (played < 0f)
                {
                    return 0f;
                }
                float len = mClip != null ? mClip.length : 0f;
                if (loop && len > 0f)
                {
                    return played % len;
                }
                return played;
            }
        }

        public float pitch
        {
            get { return mPitch; }
            set
            {
                Rebase();
                mPitch = value;
            }
        }

        public bool isPlaying
        {
            get
            {
                if (!mPlaying || mClip == null)
                {
                    return false;
                }
                if (loop)
                {
                    return true;
                }
                if (mStartPosition + (Clock - mStartClock) * Mathf.Abs(mPitch) >= mClip.length)
                {
                    mPlaying = false;
                    mStartPosition = 0f;
                    return false;
                }
                return true;
            }
        }

        public float time
        {
            get
            {
                if (mPlaying && !isPlaying)
                {
                    return 0f;
                }
                return Position;
            }
            set
            {
                mStartPosition = Mathf.Max(0f, value);
                mStartClock = Clock;
            }
        }

        private void Rebase()
        {
            mStartPosition = Position;
            mStartClock = Clock;
        }

        // The engine's messages: a source set to play on awake starts its clip when its object becomes
        // active, and an inactive object's source stops.
        private void OnEnable()
        {
            if (playOnAwake && mClip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            Stop();
        }

        public void Play()
        {
            if (mClip == null)
            {
                return;
            }
            mPlaying = true;
            mStartPosition = 0f;
            mStartClock = Clock;
        }

        public void Stop()
        {
            mPlaying = false;
            mStartPosition = 0f;
        }
    }

    public sealed class AudioEchoFilter : Behaviour
    {
        public AudioEchoFilter()
        {
            delay = 500f;
            decayRatio = 0.5f;
            wetMix = 1f;
            dryMix = 1f;
        }

        public float delay { get; set; }
        public float decayRatio { get; set; }
        public float wetMix { get; set; }
        public float dryMix { get; set; }
    }
}
