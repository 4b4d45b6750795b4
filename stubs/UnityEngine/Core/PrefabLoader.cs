// Stand-in for Unity's prefab assets: builds a GameObject template from the XML prefab description
// (DESIGN.md): <GameObject name=".." active=".." layer=".." tag=".." localPosition="x,y,z"> holding component elements
// named by type, whose attributes set fields/properties by name, and child <GameObject> elements.
// The template is an asset: not in the scene and given no messages; Instantiate clones it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Xml;

namespace UnityEngine
{
    internal static class PrefabLoader
    {
        private struct PendingMembers
        {
            public object mTarget;
            public XmlElement mElement;
        }

        internal static GameObject BuildPrefab(string name, byte[] bytes, string file)
        {
            XmlDocument doc = Parse(bytes, file);
            if (doc == null)
            {
                return null;
            }
            bool wasBuilding = EngineLoop.sBuildingAsset;
            EngineLoop.sBuildingAsset = true;
            try
            {
                List<PendingMembers> pending = new List<PendingMembers>();
                GameObject root = BuildObject(doc.DocumentElement, null, name, pending, file);
                foreach (PendingMembers p in pending)
                {
                    ApplyAttributes(p.mTarget, p.mElement, root, file);
                }
                return root;
            }
            finally
            {
                EngineLoop.sBuildingAsset = wasBuilding;
            }
        }

        // An asset described by one XML element whose attributes set its members (a ScriptableObject named by the
        // element, or the given placeholder asset such as an AnimationClip with its length).
        internal static Object BuildDescribedAsset(string name, byte[] bytes, string file, Object asset)
        {
            XmlDocument doc = Parse(bytes, file);
            if (doc == null)
            {
                return asset;
            }
            if (asset == null)
            {
                Type type = TypeFinder.Find(doc.DocumentElement.Name);
                if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type))
                {
                    Debug.LogError("Asset " + file + ": unknown ScriptableObject type " + doc.DocumentElement.Name);
                    return null;
                }
                asset = (Object)Activator.CreateInstance(type, true);
                asset.name = name;
            }
            ApplyAttributes(asset, doc.DocumentElement, null, file);
            return asset;
        }

        private static XmlDocument Parse(byte[] bytes, string file)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(Resources.DecodeText(bytes));
                return doc;
            }
            catch (XmlException e)
            {
                Debug.LogError("Asset " + file + " is not a valid description: " + e.Message);
                return null;
            }
        }

        private static GameObject BuildObject(XmlElement element, Transform parent, string defaultName, List<PendingMembers> pending, string file)
        {
            string name = element.HasAttribute("name") ? element.GetAttribute("name") : defaultName;
            GameObject go = new GameObject(name);
            if (parent != null)
            {
                go.transform.parent = parent;
            }
            foreach (XmlAttribute attr in element.Attributes)
            {
                switch (attr.Name)
                {
                    case "name":
                        break;
                    case "active":
                        go.mActiveSelf = ParseBool(attr.Value);
                        break;
                    case "tag":
                        go.tag = attr.Value;
                        break;
                    case "layer":
                        int layer;
                        go.layer = int.TryParse(attr.Value, out layer) ? layer : LayerMask.NameToLayer(attr.Value);
                        break;
                    default:
                        XmlElement single = element.OwnerDocument.CreateElement("Transform");
                        single.SetAttribute(attr.Name, attr.Value);
                        pending.Add(new PendingMembers { mTarget = go.transform, mElement = single });
                        break;
                }
            }
            HashSet<Component> claimed = new HashSet<Component>();
            claimed.Add(go.transform);
            foreach (XmlNode node in element.ChildNodes)
            {
                XmlElement child = node as XmlElement;
                if (child == null)
                {
                    continue;
                }
                if (child.Name == "GameObject")
                {
                    BuildObject(child, go.transform, "GameObject", pending, file);
                    continue;
                }
                if (child.Name == "Transform")
                {
                    pending.Add(new PendingMembers { mTarget = go.transform, mElement = child });
                    continue;
                }
                Type type = TypeFinder.Find(child.Name);
                if (type == null || !typeof(Component).IsAssignableFrom(type))
                {
                    // An element of an unknown type is left out of the built object here, unlike a
                    // Unity prefab, which keeps a missing-script component in its place.
                    Debug.LogError("Prefab " + file + ": unknown component type " + child.Name);
                    continue;
                }
                Component component = null;
                foreach (Component existing in go.mComponents)
                {
                    // A component that a RequireComponent attribute already added is the one the element describes.
                    if (existing.GetType() == type && !claimed.Contains(existing))
                    {
                        component = existing;
                        break;
                    }
                }
                if (component == null)
                {
                    component = go.AddComponent(type);
                }
                claimed.Add(component);
                pending.Add(new PendingMembers { mTarget = component, mElement = child });
            }
            return go;
        }

        private static void ApplyAttributes(object target, XmlElement element, GameObject root, string file)
        {
            foreach (XmlAttribute attr in element.Attributes)
            {
                try
                {
                    SetMember(target, attr.Name, attr.Value, root, file);
                }
                catch (Exception e)
                {
                    Debug.LogError("Prefab " + file + ": can't set " + target.GetType().Name + "." + attr.Name + " = '" + attr.Value + "': " + e.Message);
                }
            }
        }

        private const BindingFlags kMembers = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static void SetMember(object target, string member, string text, GameObject root, string file)
        {
            foreach (bool exact in new[] { true, false })
            {
                StringComparison cmp = exact ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase;
                for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (FieldInfo f in t.GetFields(kMembers))
                    {
                        if (string.Equals(f.Name, member, cmp) && !f.IsInitOnly)
                        {
                            f.SetValue(target, ConvertValue(text, f.FieldType, root));
                            return;
                        }
                    }
                    foreach (PropertyInfo p in t.GetProperties(kMembers))
                    {
                        if (string.Equals(p.Name, member, cmp) && p.CanWrite && p.GetIndexParameters().Length == 0)
                        {
                            p.SetValue(target, ConvertValue(text, p.PropertyType, root), null);
                            return;
                        }
                    }
                }
            }
            Debug.LogWarning("Prefab " + file + ": " + target.GetType().Name + " has no member " + member);
        }

        // Converts an attribute's text to the member's type.
        internal static object ConvertValue(string text, Type type, GameObject root)
        {
            if (type == typeof(string) || type == typeof(object))
            {
                return text;
            }
            text = text.Trim();
            if (!type.IsValueType && (text == "null" || text.Length == 0) && !type.IsArray && !IsList(type))
            {
                return null;
            }
            if (typeof(Object).IsAssignableFrom(type) || type.IsInterface)
            {
                if (text.StartsWith("res:", StringComparison.Ordinal))
                {
                    Type loadType = type.IsInterface ? typeof(Object) : type;
                    Object asset = Resources.Load(text.Substring(4), loadType);
                    if (asset == null)
                    {
                        Debug.LogWarning("Prefab reference res:" + text.Substring(4) + " (" + type.Name + ") was not found");
                    }
                    return asset is GameObject && type.IsInterface ? ((GameObject)asset).GetComponent(type) : asset;
                }
                if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type) || type.IsInterface)
                {
                    Transform t = FindInPrefab(root, text);
                    if (t == null)
                    {
                        Debug.LogWarning("Prefab path " + text + " was not found in " + (root == null ? "?" : root.name));
                        return null;
                    }
                    return type == typeof(GameObject) ? (object)t.gameObject : t.gameObject.GetComponent(type);
                }
                return Resources.Load(text, type);
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, text.Replace('|', ','), true);
            }
            if (type == typeof(bool))
            {
                return ParseBool(text);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                string[] parts = text.Length == 0 ? new string[0] : text.Split(';');
                Array array = Array.CreateInstance(element, parts.Length);
                for (int i = 0; i < parts.Length; i++)
                {
                    array.SetValue(ConvertValue(parts[i], element, root), i);
                }
                return array;
            }
            if (IsList(type))
            {
                Type element = type.GetGenericArguments()[0];
                IList list = (IList)Activator.CreateInstance(type);
                foreach (string part in text.Length == 0 ? new string[0] : text.Split(';'))
                {
                    list.Add(ConvertValue(part, element, root));
                }
                return list;
            }
            if (type.IsValueType)
            {
                return ParseStruct(text, type);
            }
            throw new NotSupportedException("no conversion to " + type.Name);
        }

        private static bool IsList(Type type)
        {
            return type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);
        }

        private static bool ParseBool(string text)
        {
            text = text.Trim();
            return text == "1" || string.Equals(text, "true", StringComparison.OrdinalIgnoreCase);
        }

        // Vectors, quaternions, colours, rects...: comma-separated numbers given to the constructor of that arity
        // (a colour may also be "#RRGGBB" or "#RRGGBBAA").
        private static object ParseStruct(string text, Type type)
        {
            string[] parts;
            if (text.StartsWith("#", StringComparison.Ordinal) && (text.Length == 7 || text.Length == 9))
            {
                List<string> channels = new List<string>();
                for (int i = 1; i < text.Length; i += 2)
                {
                    float v = int.Parse(text.Substring(i, 2), NumberStyles.HexNumber) / 255f;
                    channels.Add(v.ToString("R", CultureInfo.InvariantCulture));
                }
                parts = channels.ToArray();
            }
            else
            {
                parts = text.Split(',');
            }
            if (type == typeof(Quaternion) && parts.Length == 3)
            {
                return Quaternion.Euler((Vector3)ParseStruct(text, typeof(Vector3)));
            }
            foreach (ConstructorInfo ctor in type.GetConstructors())
            {
                ParameterInfo[] ps = ctor.GetParameters();
                if (ps.Length != parts.Length)
                {
                    continue;
                }
                object[] args = new object[ps.Length];
                bool ok = true;
                for (int i = 0; i < ps.Length && ok; i++)
                {
                    Type pt = ps[i].ParameterType;
                    ok = pt.IsPrimitive;
                    if (ok)
                    {
                        args[i] = System.Convert.ChangeType(parts[i].Trim(), pt, CultureInfo.InvariantCulture);
                    }
                }
                if (ok)
                {
                    return ctor.Invoke(args);
                }
            }
            throw new NotSupportedException("no " + parts.Length + "-number constructor on " + type.Name);
        }

        // A transform inside the prefab by its path from the root ("" or "." is the root itself).
        private static Transform FindInPrefab(GameObject root, string path)
        {
            if (root == null)
            {
                return null;
            }
            if (path.Length == 0 || path == "." || path == root.name)
            {
                return root.transform;
            }
            Transform t = root.transform.Find(path);
            if (t == null && path.StartsWith(root.name + "/", StringComparison.Ordinal))
            {
                t = root.transform.Find(path.Substring(root.name.Length + 1));
            }
            return t;
        }
    }
}
