// Stand-in for UnityEngine.GameObject: components, activation (OnEnable/OnDisable), layer, tag, Find,
// SendMessage by reflection and the Unity 4 component shortcuts.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> mComponents = new List<Component>();
        internal bool mActiveSelf = true;
        internal bool mIsAsset;
        internal bool mDontDestroyOnLoad;
        private Transform mTransform;
        private string mTag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name) : this(name, null)
        {
        }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            mIsAsset = EngineLoop.sBuildingAsset;
            mTransform = new Transform();
            AttachComponent(mTransform);
            if (!mIsAsset)
            {
                EngineLoop.RegisterGameObject(this);
            }
            if (components != null)
            {
                foreach (Type t in components)
                {
                    AddComponent(t);
                }
            }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public Transform transform
        {
            get { return mTransform; }
        }

        /// <summary>
        /// Any int is kept here, while Unity only accepts layers 0 to 31 and reports an error for
        /// others.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get { return mTag; }
            // Any string is stored here, while Unity rejects a tag that is not defined in the tag
            // manager.
            set { mTag = value; }
        }

        public bool isStatic { get; set; }

        // Activation

        public bool activeSelf
        {
            get { return mActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (!mActiveSelf)
                {
                    return false;
                }
                Transform p = mTransform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        // A live object is in the scene (not a prefab template) and active in its hierarchy: it gets the messages.
        internal bool IsLive
        {
            get { return !mIsAsset && !mDestroyed && activeInHierarchy; }
        }

        public void SetActive(bool value)
        {
            if (mActiveSelf == value)
            {
                return;
            }
            bool wasLive = IsLive;
            mActiveSelf = value;
            EngineLoop.OnLiveChanged(this, wasLive);
        }

        // Components

        internal void AttachComponent(Component c)
        {
            c.mGameObject = this;
            mComponents.Add(c);
        }

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform))
            {
                return mTransform;
            }
            foreach (object attr in componentType.GetCustomAttributes(true))
            {
                if (attr.GetType().Name != "RequireComponent")
                {
                    continue;
                }
                foreach (FieldInfo f in attr.GetType().GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
                {
                    Type required = f.FieldType == typeof(Type) ? (Type)f.GetValue(attr) : null;
                    if (required != null && GetComponent(required) == null)
                    {
                        AddComponent(required);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(componentType, true);
            AttachComponent(c);
            if (IsLive)
            {
                EngineLoop.Activate(c);
            }
            return c;
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        internal static bool Matches(Component c, Type type)
        {
            return !ReferenceEquals(c, null) && !c.mDestroyed && type.IsInstanceOfType(c);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in mComponents)
            {
                if (Matches(c, type))
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponent<T>()
        {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> list = new List<Component>();
            foreach (Component c in mComponents)
            {
                if (Matches(c, type))
                {
                    list.Add(c);
                }
            }
            return ToArray(list, type);
        }

        public T[] GetComponents<T>()
        {
            return (T[])(object)ToTypedArray<T>(GetComponents(typeof(T)));
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return null;
            }
            Component c = GetComponent(type);
            if (c != null)
            {
                return c;
            }
            foreach (Transform child in mTransform)
            {
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        public T GetComponentInChildren<T>()
        {
            return (T)(object)GetComponentInChildren(typeof(T), false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return ToArray(list, type);
        }

        private void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return;
            }
            foreach (Component c in mComponents)
            {
                if (Matches(c, type))
                {
                    list.Add(c);
                }
            }
            foreach (Transform child in mTransform)
            {
                child.gameObject.CollectInChildren(type, includeInactive, list);
            }
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return ToTypedArray<T>(GetComponentsInChildren(typeof(T), includeInactive));
        }

        // Arrays made with the requested element type, so that "as T[]" casts work as in Unity.
        internal static Component[] ToArray(List<Component> list, Type type)
        {
            if (!typeof(Component).IsAssignableFrom(type))
            {
                return list.ToArray();
            }
            Array result = Array.CreateInstance(type, list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                result.SetValue(list[i], i);
            }
            return (Component[])result;
        }

        internal static T[] ToTypedArray<T>(Component[] source)
        {
            T[] result = new T[source.Length];
            for (int i = 0; i < source.Length; i++)
            {
                result[i] = (T)(object)source[i];
            }
            return result;
        }

        // Unity 4 shortcuts

        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Animation animation { get { return GetComponent<Animation>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }

        // Messages

        public void SendMessage(string methodName, SendMessageOptions options)
        {
            SendMessage(methodName, null, options);
        }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool received = Deliver(methodName, value);
            if (!received && options == SendMessageOptions.RequireReceiver)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver! (" + name + ")");
            }
        }

        // Calls the method of that name on every behaviour of this object; inactive objects get no messages.
        private bool Deliver(string methodName, object value)
        {
            if (mDestroyed || !activeInHierarchy)
            {
                return false;
            }
            bool received = false;
            foreach (Component c in mComponents.ToArray())
            {
                if (c.mDestroyed || !(c is MonoBehaviour))
                {
                    continue;
                }
                MethodInfo m = MessageCache.FindMessage(c.GetType(), methodName, value);
                if (m == null)
                {
                    continue;
                }
                received = true;
                object[] args = m.GetParameters().Length == 0 ? null : new object[] { value };
                EngineLoop.SafeInvoke(c, m, args);
            }
            return received;
        }

        // Find

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            if (name.IndexOf('/') >= 0)
            {
                bool rooted = name[0] == '/';
                string path = rooted ? name.Substring(1) : name;
                foreach (GameObject go in EngineLoop.SceneGameObjects())
                {
                    if (!go.activeInHierarchy)
                    {
                        continue;
                    }
                    if (rooted && go.transform.parent != null)
                    {
                        continue;
                    }
                    int slash = path.IndexOf('/');
                    if (go.name != path.Substring(0, slash))
                    {
                        continue;
                    }
                    Transform t = go.transform.Find(path.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy)
                    {
                        return t.gameObject;
                    }
                }
                return null;
            }
            foreach (GameObject go in EngineLoop.SceneGameObjects())
            {
                if (go.name == name && go.activeInHierarchy)
                {
                    return go;
                }
            }
            return null;
        }

        internal override void DestroyNow()
        {
            EngineLoop.DestroyGameObject(this);
        }
    }
}
