// Stand-in for UnityEngine: the legacy Animation component with its AnimationStates and clips.
// Nothing is sampled or drawn; each state keeps the time the game reads back, advancing with the
// engine's Time.time times its speed while it plays, and a Once clip stops after its length.
// A clip's events (set from its .anim placeholder description, mEvents="time:Function:arg;...") are sent to the
// Animation's GameObject by SendMessage each frame as the playing state's time passes them.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode
    {
        Default = 0,
        Once = 1,
        Clamp = 1,
        Loop = 2,
        PingPong = 4,
        ClampForever = 8
    }

    public enum PlayMode
    {
        StopSameLayer = 0,
        StopAll = 4
    }

    public sealed class AnimationClip : Object
    {
        private float mLength = 1f;
        // The clip's events as the placeholder describes them: "time:Function:stringArgument" parts split by ';'.
        private string mEvents;
        private List<KeyValuePair<float, string[]>> mParsedEvents;

        public AnimationClip()
        {
            wrapMode = WrapMode.Default;
        }

        // A blank placeholder clip lasts one second unless its asset or the loader says otherwise.
        public float length { get { return mLength; } set { mLength = value; } }
        public WrapMode wrapMode { get; set; }

        // Each event as (time, {function, argument}), read once from the description.
        internal List<KeyValuePair<float, string[]>> Events
        {
            get
            {
                if (mParsedEvents == null)
                {
                    mParsedEvents = new List<KeyValuePair<float, string[]>>();
                    foreach (string part in (mEvents ?? "").Split(';'))
                    {
                        string[] words = part.Split(new[] { ':' }, 3);
                        float at;
                        if (words.Length >= 2 && float.TryParse(words[0], System.Globalization.NumberStyles.Float,
                            System.Globalization.CultureInfo.InvariantCulture, out at))
                        {
                            mParsedEvents.Add(new KeyValuePair<float, string[]>(at,
                                new[] { words[1].Trim(), words.Length > 2 ? words[2] : "" }));
                        }
                    }
                }
                return mParsedEvents;
            }
        }
    }

    public sealed class AnimationState
    {
        private readonly Animation mOwner;
        private bool mEnabled;
        private float mTime;
        private float mClock;
        private float mSpeed = 1f;
        private float mStopAt = -1f;
        // The clip time up to which events were sent, and whether a Once clip reached its end unseen.
        private float mEventsDoneTo;
        private bool mEndedUnseen;

        internal AnimationState(Animation owner, AnimationClip clip, string name)
        {
            mOwner = owner;
            this.clip = clip;
            this.name = name;
            weight = 1f;
            wrapMode = WrapMode.Default;
        }

        internal Animation Owner { get { return mOwner; } }
        public AnimationClip clip { get; private set; }
        public string name { get; set; }
        public int layer { get; set; }
        public float weight { get; set; }
        public WrapMode wrapMode { get; set; }
        public float length { get { return clip != null ? clip.length : 0f; } }

        // The wrap mode in force: the state's, else the clip's, else the Animation's.
        internal WrapMode EffectiveWrapMode
        {
            get
            {
                if (wrapMode != WrapMode.Default)
                {
                    return wrapMode;
                }
                if (clip != null && clip.wrapMode != WrapMode.Default)
                {
                    return clip.wrapMode;
                }
                if (mOwner != null && mOwner.wrapMode != WrapMode.Default)
                {
                    return mOwner.wrapMode;
                }
                return WrapMode.Once;
            }
        }

        private static float Now
        {
            get { return Time.time; }
        }

        // Ends the state when a Once clip has run past its end or a fade-out is over.
        private void Refresh()
        {
            if (!mEnabled)
            {
                return;
            }
            float now = Now;
            if (mStopAt >= 0f && now >= mStopAt)
            {
                Disable();
                return;
            }
            if (EffectiveWrapMode == WrapMode.Once)
            {
                float t = mTime + (now - mClock) * mSpeed;
                if ((mSpeed >= 0f && t >= length) || (mSpeed < 0f && t <= 0f))
                {
                    Disable();
                    mEndedUnseen = true;
                }
            }
        }

        private void Disable()
        {
            mEndedUnseen = false;
            mEnabled = false;
            mTime = 0f;
            mClock = Now;
            mStopAt = -1f;
        }

        public bool enabled
        {
            get
            {
                Refresh();
                return mEnabled;
            }
            set
            {
                Refresh();
                if (value && !mEnabled)
                {
                    mClock = Now;
                }
                else if (!value && mEnabled)
                {
                    mTime = time;
                    mClock = Now;
                }
                mEnabled = value;
                mStopAt = -1f;
            }
        }

        public float time
        {
            get
            {
                Refresh();
                if (!mEnabled)
                {
                    return mTime;
                }
                return mTime + (Now - mClock) * mSpeed;
            }
            set
            {
                mTime = value;
                mClock = Now;
            }
        }

        public float normalizedTime
        {
            get
            {
                float len = length;
                return len > 0f ? time / len : 0f;
            }
            set { time = value * length; }
        }

        public float speed
        {
            get { return mSpeed; }
            set
            {
                float current = time;
                mTime = current;
                mClock = Now;
                mSpeed = value;
            }
        }

        internal bool IsFadingOut
        {
            get { return mStopAt >= 0f; }
        }

        internal void Start(bool rewind)
        {
            Refresh();
            if (rewind || !mEnabled)
            {
                mTime = 0f;
            }
            else
            {
                mTime = time;
            }
            mClock = Now;
            mEnabled = true;
            mStopAt = -1f;
            mEndedUnseen = false;
            mEventsDoneTo = mTime > 0f ? mTime : -1f;
        }

        // Sends the clip's events whose time the state passed since the last call (a looping clip's on each lap).
        internal void SendEvents(GameObject target)
        {
            if (clip == null || clip.Events.Count == 0)
            {
                return;
            }
            float to;
            if (enabled)
            {
                to = time;
            }
            else if (mEndedUnseen)
            {
                mEndedUnseen = false;
                to = length;
            }
            else
            {
                return;
            }
            float from = mEventsDoneTo;
            mEventsDoneTo = to;
            WrapMode wrap = EffectiveWrapMode;
            bool loops = (wrap == WrapMode.Loop || wrap == WrapMode.PingPong) && length > 0f;
            if (!loops)
            {
                to = Mathf.Min(to, length);
            }
            for (int lap = loops ? Mathf.FloorToInt(Mathf.Max(from, 0f) / length) : 0; ; lap++)
            {
                float offset = loops ? lap * length : 0f;
                if (offset > to)
                {
                    break;
                }
                foreach (KeyValuePair<float, string[]> e in clip.Events)
                {
                    float at = offset + e.Key;
                    if (at > from && at <= to)
                    {
                        // A missing receiver is skipped silently and the argument always goes as a
                        // string here, unlike Unity, which logs an error for an event with no
                        // receiver and passes the argument by the function's parameter type.
                        target.SendMessage(e.Value[0], e.Value[1], SendMessageOptions.DontRequireReceiver);
                    }
                }
                if (!loops)
                {
                    break;
                }
            }
        }

        internal void Stop()
        {
            Disable();
        }

        internal void FadeOut(float fadeLength)
        {
            if (!enabled)
            {
                return;
            }
            if (fadeLength <= 0f)
            {
                Disable();
            }
            else if (mStopAt < 0f)
            {
                mStopAt = Now + fadeLength;
            }
        }

        // Nothing is posed here, so no mixing mask is kept.
        public void AddMixingTransform(Transform mix, bool recursive)
        {
        }
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        private List<AnimationState> mStates = new List<AnimationState>();
        private AnimationClip mClip;

        public Animation()
        {
            wrapMode = WrapMode.Default;
            playAutomatically = true;
        }

        // Set from a prefab description: the default clip plays when the object becomes active.
        public bool playAutomatically { get; set; }

        // The engine's message: the default clip starts when the object becomes active.
        private void OnEnable()
        {
            if (playAutomatically && mClip != null)
            {
                Play();
            }
        }

        // The engine's animation step, after the scripts' Update: passed clip events go to this object's scripts.
        private void LateUpdate()
        {
            foreach (AnimationState state in States.ToArray())
            {
                state.SendEvents(gameObject);
            }
        }

        public AnimationClip clip
        {
            get { return mClip; }
            set { mClip = value; }
        }

        public WrapMode wrapMode { get; set; }

        private List<AnimationState> States
        {
            get
            {
                if (mStates.Count > 0 && mStates[0].Owner != this)
                {
                    // a copy made by Instantiate: give this component states of its own
                    List<AnimationState> copied = new List<AnimationState>();
                    foreach (AnimationState state in mStates)
                    {
                        copied.Add(new AnimationState(this, state.clip, state.name));
                    }
                    mStates = copied;
                }
                if (mClip != null && Find(mClip.name) == null)
                {
                    mStates.Add(new AnimationState(this, mClip, mClip.name));
                }
                return mStates;
            }
        }

        private AnimationState Find(string name)
        {
            foreach (AnimationState state in mStates)
            {
                if (state.name == name)
                {
                    return state;
                }
            }
            return null;
        }

        public AnimationState this[string name]
        {
            get
            {
                List<AnimationState> states = States;
                foreach (AnimationState state in states)
                {
                    if (state.name == name)
                    {
                        return state;
                    }
                }
                return null;
            }
        }

        public bool isPlaying
        {
            get
            {
                foreach (AnimationState state in States)
                {
                    if (state.enabled)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public IEnumerator GetEnumerator()
        {
            return new List<AnimationState>(States).GetEnumerator();
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null)
            {
                return;
            }
            List<AnimationState> states = States;
            AnimationState old = Find(newName);
            if (old != null)
            {
                states.Remove(old);
            }
            states.Add(new AnimationState(this, clip, newName));
        }

        public void RemoveClip(AnimationClip clip)
        {
            mStates.RemoveAll(s => s.clip == clip);
            if (mClip == clip)
            {
                mClip = null;
            }
        }

        public bool Play()
        {
            return Play(PlayMode.StopSameLayer);
        }

        public bool Play(PlayMode mode)
        {
            if (mClip == null)
            {
                return false;
            }
            return Play(mClip.name, mode);
        }

        public bool Play(string animation)
        {
            return Play(animation, PlayMode.StopSameLayer);
        }

        public bool Play(string animation, PlayMode mode)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                return false;
            }
            foreach (AnimationState state in States)
            {
                if (state != target && (mode == PlayMode.StopAll || state.layer == target.layer))
                {
                    state.Stop();
                }
            }
            target.weight = 1f;
            target.Start(false);
            return true;
        }

        public void CrossFade(string animation, float fadeLength)
        {
            CrossFade(animation, fadeLength, PlayMode.StopSameLayer);
        }

        // The target fades in from where it is (or from the start); the others fade out and stop
        // when the fade is over.
        public void CrossFade(string animation, float fadeLength, PlayMode mode)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                return;
            }
            foreach (AnimationState state in States)
            {
                if (state != target && (mode == PlayMode.StopAll || state.layer == target.layer))
                {
                    state.FadeOut(fadeLength);
                }
            }
            // The target's weight is 1 at once and the others keep their weight until their fade
            // ends and they stop, unlike Unity, which ramps the weights over fadeLength.
            target.weight = 1f;
            target.Start(target.IsFadingOut);
        }

        public void Blend(string animation, float targetWeight)
        {
            Blend(animation, targetWeight, 0.3f);
        }

        /// <summary>
        /// fadeLength is ignored and the weight is set at once, unlike Unity, which moves the
        /// weight toward targetWeight over fadeLength.
        /// </summary>
        public void Blend(string animation, float targetWeight, float fadeLength)
        {
            AnimationState target = this[animation];
            if (target == null)
            {
                return;
            }
            target.weight = targetWeight;
            if (!target.enabled)
            {
                target.Start(true);
            }
        }

        public void Stop()
        {
            foreach (AnimationState state in States)
            {
                state.Stop();
            }
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null)
            {
                state.Stop();
            }
        }
    }
}
