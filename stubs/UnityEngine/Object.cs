// Stand-in for the Unity engine: UnityEngine.Object (identity, "destroyed equals null", Destroy, Instantiate, DontDestroyOnLoad, FindObjectsOfType).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class Object
    {
        static int lastId;
        readonly int instanceId = ++lastId;
        string objectName;
        internal bool destroyed;

        public virtual string name { get { return objectName; } set { objectName = value; } }
        public int GetInstanceID() { return instanceId; }

        static bool Dead(Object o) { return o is null || o.destroyed; }
        public static bool operator ==(Object x, Object y) { return Dead(x) ? Dead(y) : !Dead(y) && ReferenceEquals(x, y); }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object o) { return !Dead(o); }
        public override bool Equals(object o) { return o is Object other ? this == other : o is null && Dead(this); }
        public override int GetHashCode() { return instanceId; }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t)
        {
            if (!Dead(obj))
            {
                EngineHost.destroyQueue.Add((obj, Time.timeD + t));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Dead(obj))
            {
                return;
            }
            if (obj is GameObject g)
            {
                if (g.activeInHierarchy)
                {
                    GameObject.Deactivate(g);
                }
                DestroyTree(g);
                g.transform.DetachFromParent();
            }
            else if (obj is Transform t)
            {
                Debug.LogError("Destroying the Transform component is not allowed: " + t.name);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    mb.Deactivate();
                    mb.Dispose();
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyTree(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                (c as MonoBehaviour)?.Dispose();
                c.destroyed = true;
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                DestroyTree(child.gameObject);
            }
            g.destroyed = true;
            EngineHost.objects.Remove(g);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject g = target as GameObject ?? (target as Component)?.gameObject;
            if (!Dead(g))
            {
                // This moves the root of the whole hierarchy, with no warning. Unity applies
                // DontDestroyOnLoad to root objects and logs a warning when it is given a child.
                g.transform.root.gameObject.SetScene(Scene.DontDestroy);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject g in EngineHost.objects.ToArray())
            {
                if (g.activeInHierarchy)
                {
                    if (g is T gt)
                    {
                        found.Add(gt);
                    }
                    foreach (Component c in g.components)
                    {
                        if (c is T ct)
                        {
                            found.Add(ct);
                        }
                    }
                }
            }
            return found.ToArray();
        }

        public static Object Instantiate(Object original) { return Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }

        // Clones a GameObject hierarchy (or a component's GameObject, returning the matching component) into the active scene.
        static Object Clone(Object original, Transform parent)
        {
            if (Dead(original))
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source is null)
            {
                // Assets such as materials or ScriptableObjects throw here. Unity's Instantiate
                // copies any Object.
                throw new ArgumentException("Only GameObjects and components can be instantiated here: " + original.GetType().Name);
            }
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component from && !(from is Transform))
                {
                    CopySerialized(from, pair.Value, from.GetType(), map);
                }
            }
            clone.name = source.name + "(Clone)";
            Transform t = clone.transform, st = source.transform;
            t.SetParentRaw(parent);
            if (parent is null)
            {
                // Without a parent the clone takes the original's world pose; under one it keeps the local values.
                t.position = st.position;
                t.rotation = st.rotation;
            }
            clone.SetScene(parent is null ? Scene.active : parent.gameObject.scene);
            Register(clone);
            if (clone.activeInHierarchy)
            {
                GameObject.Activate(clone);
            }
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, src.transform is RectTransform, true);
            g.activeSelf = src.activeSelf;
            g.tag = src.tag;
            map[src] = g;
            map[src.transform] = g.transform;
            g.transform.CopyPose(src.transform);
            foreach (Component c in src.components)
            {
                if (!(c is Transform))
                {
                    map[c] = g.AddComponentRaw(c.GetType());
                }
            }
            foreach (Transform child in src.transform.children)
            {
                CloneTree(child.gameObject, map).transform.SetParentRaw(g.transform);
            }
            return g;
        }

        static void Register(GameObject g)
        {
            g.isTemplate = false;
            EngineHost.objects.Add(g);
            foreach (Transform child in g.transform.children)
            {
                Register(child.gameObject);
            }
        }

        // Unity's serialization rules: public or [SerializeField] instance fields, not [NonSerialized], of a serializable type.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsInitOnly && IsSerializable(f.FieldType))
                    {
                        yield return f;
                    }
                }
            }
        }

        static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || (t.IsValueType && t.Namespace == "UnityEngine"))
            {
                return true;
            }
            if (t.IsArray)
            {
                // Arrays and lists can nest here: an int[][] or a List<List<int>> counts as
                // serializable. Unity serializes neither jagged arrays nor nested lists.
                return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            }
            if (t.IsGenericType)
            {
                return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            }
            return !t.IsAbstract && t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly
                && !typeof(Delegate).IsAssignableFrom(t);
        }

        static void CopySerialized(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(type))
            {
                f.SetValue(to, CloneValue(f.GetValue(from), f.FieldType, map));
            }
        }

        static object CloneValue(object v, Type type, Dictionary<Object, Object> map)
        {
            // A null field of a [Serializable] class type stays null in the clone. Without
            // [SerializeReference], Unity fills such a field with a new default instance.
            if (v is null || type.IsPrimitive || type.IsEnum || v is string)
            {
                return v;
            }
            if (v is Object o)
            {
                return map.TryGetValue(o, out Object mapped) ? mapped : o;
            }
            if (v is Array arr)
            {
                Type et = type.GetElementType();
                Array copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++)
                {
                    copy.SetValue(CloneValue(arr.GetValue(i), et, map), i);
                }
                return copy;
            }
            if (v is IList list)
            {
                Type et = type.GetGenericArguments()[0];
                var copy = (IList)Activator.CreateInstance(type);
                foreach (object item in list)
                {
                    copy.Add(CloneValue(item, et, map));
                }
                return copy;
            }
            if (type.IsValueType && type.Namespace == "UnityEngine")
            {
                return v;
            }
            // A plain [Serializable] class or struct: a new instance (its initializers run), serialized fields copied.
            object fresh = Activator.CreateInstance(v.GetType(), true);
            CopySerialized(v, fresh, v.GetType(), map);
            return fresh;
        }
    }
}
