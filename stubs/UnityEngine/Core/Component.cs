// Stand-in for UnityEngine.Component and UnityEngine.Behaviour: what every component reaches through its game object.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject mGameObject;
        internal bool mAwakeCalled;
        internal bool mEnableCalled;
        internal bool mStartCalled;

        public Component()
        {
        }

        public GameObject gameObject
        {
            get { return mGameObject; }
        }

        public Transform transform
        {
            get { return mGameObject == null ? null : mGameObject.transform; }
        }

        internal override string GetNameCore()
        {
            return mGameObject == null ? base.GetNameCore() : mGameObject.name;
        }

        internal override void SetNameCore(string value)
        {
            if (mGameObject == null)
            {
                base.SetNameCore(value);
            }
            else
            {
                mGameObject.name = value;
            }
        }

        public T GetComponent<T>() { return mGameObject.GetComponent<T>(); }
        public T[] GetComponents<T>() { return mGameObject.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return mGameObject.GetComponentInChildren<T>(); }
        public T[] GetComponentsInChildren<T>() { return mGameObject.GetComponentsInChildren<T>(); }

        public void SendMessage(string methodName, SendMessageOptions options) { mGameObject.SendMessage(methodName, options); }

        // Unity 4 shortcuts
        public Renderer renderer { get { return mGameObject.renderer; } }
        public Animation animation { get { return mGameObject.animation; } }
        public Camera camera { get { return mGameObject.camera; } }
        public Collider collider { get { return mGameObject.collider; } }
        public ParticleSystem particleSystem { get { return mGameObject.particleSystem; } }

        internal override void DestroyNow()
        {
            EngineLoop.DestroyComponent(this);
        }
    }

    public class Behaviour : Component
    {
        internal bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set
            {
                if (mEnabled == value)
                {
                    return;
                }
                mEnabled = value;
                EngineLoop.OnEnabledChanged(this);
            }
        }
    }
}
