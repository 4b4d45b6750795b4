// Stand-in for Unity's Instantiate: clones a GameObject tree with its components' serialised field values.
// References that point inside the cloned tree are remapped to the clones; others (assets, outside objects) are kept.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Cloner
    {
        private static readonly object Skip = new object();
        private const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject go = original as GameObject;
            Component component = original as Component;
            if (go == null && component == null)
            {
                return original.CloneAsset();
            }
            GameObject source = go ?? component.gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            List<GameObject> created = new List<GameObject>();
            bool wasBuilding = EngineLoop.sBuildingAsset;
            EngineLoop.sBuildingAsset = true;
            GameObject clone;
            try
            {
                clone = CloneObject(source, null, map, created);
                clone.name = source.name + "(Clone)";
                foreach (KeyValuePair<Object, Object> pair in new List<KeyValuePair<Object, Object>>(map))
                {
                    if (pair.Key is Component && !(pair.Key is Transform))
                    {
                        CopyFields(pair.Key, pair.Value, typeof(Component), map, 0);
                    }
                }
            }
            finally
            {
                EngineLoop.sBuildingAsset = wasBuilding;
            }
            if (position.HasValue)
            {
                clone.transform.position = position.Value;
            }
            if (rotation.HasValue)
            {
                clone.transform.rotation = rotation.Value;
            }
            if (!wasBuilding)
            {
                foreach (GameObject g in created)
                {
                    g.mIsAsset = false;
                    EngineLoop.RegisterGameObject(g);
                }
                EngineLoop.OnLiveChanged(clone, false);
            }
            return go != null ? (Object)clone : map[component];
        }

        private static GameObject CloneObject(GameObject source, Transform parent, Dictionary<Object, Object> map, List<GameObject> created)
        {
            GameObject go = new GameObject(source.name);
            created.Add(go);
            map[source] = go;
            map[source.transform] = go.transform;
            go.mActiveSelf = source.mActiveSelf;
            go.layer = source.layer;
            go.tag = source.tag;
            go.hideFlags = source.hideFlags;
            go.isStatic = source.isStatic;
            if (parent != null)
            {
                go.transform.parent = parent;
            }
            go.transform.localPosition = source.transform.localPosition;
            go.transform.localRotation = source.transform.localRotation;
            go.transform.localScale = source.transform.localScale;
            foreach (Component c in source.mComponents)
            {
                if (c is Transform || c.mDestroyed)
                {
                    continue;
                }
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                Behaviour b = c as Behaviour;
                if (b != null)
                {
                    ((Behaviour)copy).mEnabled = b.mEnabled;
                }
                go.AttachComponent(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.mChildren)
            {
                if (!child.gameObject.mDestroyed)
                {
                    CloneObject(child.gameObject, go.transform, map, created);
                }
            }
            return go;
        }

        // Copies the fields Unity would serialise (public or [SerializeField], not [NonSerialized], not readonly);
        // for the stand-ins' own types also their private plain-value fields, which hold the state a prefab sets.
        private static void CopyFields(object src, object dst, Type stopAt, Dictionary<Object, Object> map, int depth)
        {
            Assembly stubs = typeof(Object).Assembly;
            for (Type t = src.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                if (t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Component) || t == typeof(Object))
                {
                    break;
                }
                foreach (FieldInfo f in t.GetFields(kFields))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    bool serialised = f.IsPublic || HasAttribute(f, "SerializeField");
                    bool stubState = t.Assembly == stubs && IsPlain(f.FieldType);
                    if (!serialised && !stubState)
                    {
                        continue;
                    }
                    object value = CopyValue(f.GetValue(src), f.FieldType, map, depth);
                    if (!ReferenceEquals(value, Skip))
                    {
                        f.SetValue(dst, value);
                    }
                }
            }
        }

        private static bool HasAttribute(FieldInfo f, string name)
        {
            foreach (object a in f.GetCustomAttributes(true))
            {
                if (a.GetType().Name == name || a.GetType().Name == name + "Attribute")
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsPlain(Type type)
        {
            return type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type);
        }

        private static object CopyValue(object value, Type declared, Dictionary<Object, Object> map, int depth)
        {
            // A null field stays null in the clone here. Unity's serializer instead gives an empty
            // string, an empty array or list, or a new instance of a serialisable class. Only a
            // null object reference matches Unity.
            if (value == null)
            {
                return null;
            }
            Object unityObject = value as Object;
            if (!ReferenceEquals(unityObject, null))
            {
                Object mapped;
                return map.TryGetValue(unityObject, out mapped) ? mapped : value;
            }
            // The copy is built from the value's runtime type, so a subclass instance held in a
            // base-class field stays a subclass instance. Unity's default serializer goes by the
            // declared field type and would keep only the base class's fields.
            Type type = value.GetType();
            if (type.IsValueType || type == typeof(string))
            {
                return value;
            }
            if (depth > 7)
            {
                return Skip;
            }
            if (type.IsArray)
            {
                Array source = (Array)value;
                if (source.Rank != 1)
                {
                    return Skip;
                }
                Array copy = Array.CreateInstance(type.GetElementType(), source.Length);
                for (int i = 0; i < source.Length; i++)
                {
                    // Unity does not serialise an array or list at all when it holds an
                    // unserialisable type or is nested (jagged arrays, lists of lists). Here
                    // nested ones are copied in full, and any element that cannot be copied
                    // becomes null while the rest are kept.
                    object element = CopyValue(source.GetValue(i), type.GetElementType(), map, depth + 1);
                    copy.SetValue(ReferenceEquals(element, Skip) ? null : element, i);
                }
                return copy;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)value)
                {
                    object e = CopyValue(element, type.GetGenericArguments()[0], map, depth + 1);
                    copy.Add(ReferenceEquals(e, Skip) ? null : e);
                }
                return copy;
            }
            if (type.IsSerializable && !typeof(Delegate).IsAssignableFrom(type) && type.Assembly != typeof(object).Assembly)
            {
                object copy;
                try
                {
                    copy = Activator.CreateInstance(type, true);
                }
                catch (MissingMethodException)
                {
                    copy = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
                }
                CopyFields(value, copy, typeof(object), map, depth + 1);
                return copy;
            }
            return Skip;
        }
    }
}
