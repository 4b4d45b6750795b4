// Stand-in for UnityEngine.Object: the base of every engine object (name, instance id, "destroyed equals null",
// Instantiate, Destroy, DontDestroyOnLoad, FindObjectOfType(s)).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
        HideInInspector = 2,
        DontSave = 4,
        NotEditable = 8,
        HideAndDontSave = 13
    }

    public class Object
    {
        private static int sNextId = 1;

        private string mName = string.Empty;
        private int mInstanceId;
        internal bool mDestroyed;
        internal bool mDestroyPending;

        public Object()
        {
            mInstanceId = sNextId++;
        }

        public string name
        {
            get { return GetNameCore(); }
            set { SetNameCore(value); }
        }

        public HideFlags hideFlags { get; set; }

        internal virtual string GetNameCore()
        {
            return mName;
        }

        internal virtual void SetNameCore(string value)
        {
            mName = value ?? string.Empty;
        }

        public int GetInstanceID()
        {
            return mInstanceId;
        }

        public override string ToString()
        {
            return name + " (" + GetType().FullName + ")";
        }

        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && ReferenceEquals(o, null))
            {
                return false;
            }
            return this == o;
        }

        public override int GetHashCode()
        {
            return mInstanceId;
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.mDestroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a);
            bool bn = IsNull(b);
            if (an || bn)
            {
                return an && bn;
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }

        // Instantiate

        public static Object Instantiate(Object original)
        {
            return Cloner.Clone(original, null, null);
        }

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            return Cloner.Clone(original, position, rotation);
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Cloner.Clone(original, null, null);
        }

        // A shallow copy for assets (materials, textures, scriptable objects); game objects go through Cloner.
        // A type's copy constructor (as Material(Material) has) makes the copy when there is one.
        internal virtual Object CloneAsset()
        {
            System.Reflection.ConstructorInfo copyCtor = GetType().GetConstructor(new Type[] { GetType() });
            if (copyCtor != null)
            {
                Object made = (Object)copyCtor.Invoke(new object[] { this });
                made.mName = mName + "(Clone)";
                return made;
            }
            Object copy = (Object)MemberwiseClone();
            copy.mInstanceId = sNextId++;
            copy.mDestroyed = false;
            copy.mDestroyPending = false;
            copy.mName = mName + "(Clone)";
            return copy;
        }

        // Destroy

        public static void Destroy(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj))
            {
                return;
            }
            EngineLoop.QueueDestroy(obj, t);
        }

        public static void DestroyObject(Object obj)
        {
            Destroy(obj, 0f);
        }

        public static void DestroyImmediate(Object obj)
        {
            DestroyImmediate(obj, false);
        }

        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj))
            {
                return;
            }
            // The allowDestroyingAssets argument is ignored in this stub, so an asset is marked
            // destroyed like any scene object, unlike Unity, which refuses to destroy an asset
            // unless that argument is true.
            obj.DestroyNow();
        }

        internal virtual void DestroyNow()
        {
            mDestroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component)
            {
                go = ((Component)target).gameObject;
            }
            if (go != null)
            {
                // A target under a parent marks its root in this stub, unlike Unity, whose
                // DontDestroyOnLoad works only on root game objects or components on them and
                // warns for any other.
                go.transform.root.gameObject.mDontDestroyOnLoad = true;
            }
        }

        // Find

        public static Object FindObjectOfType(Type type)
        {
            foreach (Object o in EngineLoop.EnumerateSceneObjects(type, false))
            {
                return o;
            }
            return null;
        }

        public static Object[] FindObjectsOfType(Type type)
        {
            List<Object> found = new List<Object>(EngineLoop.EnumerateSceneObjects(type, false));
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++)
            {
                result.SetValue(found[i], i);
            }
            return (Object[])result;
        }
    }
}
