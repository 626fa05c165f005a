// Stand-in for the Unity engine: GameObject (components, activation with Awake/OnEnable/OnDisable, Find, SendMessage).
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isTemplate;   // a prefab or bundle asset, or a clone under construction: no lifecycle, not in the scene
        internal int sceneHandle;
        Transform m_Transform;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }

        internal GameObject(string name, bool rect, bool template)
        {
            this.name = name;
            isTemplate = template;
            m_Transform = rect ? new RectTransform() : new Transform();
            Attach(m_Transform);
            if (!template)
            {
                sceneHandle = Scene.active.handle;
                EngineHost.objects.Add(this);
            }
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get; internal set; } = true;
        public bool activeInHierarchy { get { return activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); } }
        public string tag { get; set; } = "Untagged";
        public Scene scene { get { return new Scene(sceneHandle); } }
        public bool CompareTag(string t) { return tag == t; }

        // Moves this object and its children to a scene.
        internal void SetScene(Scene s)
        {
            sceneHandle = s.handle;
            foreach (Transform c in transform.children)
            {
                c.gameObject.SetScene(s);
            }
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        // Unity replaces a GameObject's Transform when a RectTransform is added (or a UI component requires one).
        internal RectTransform MakeRect()
        {
            if (m_Transform is RectTransform rt)
            {
                return rt;
            }
            rt = new RectTransform();
            rt.CopyPose(m_Transform);
            rt.gameObject = this;
            m_Transform.ReplaceWith(rt);
            components[0] = rt;
            m_Transform = rt;
            return rt;
        }

        internal Component AddComponentRaw(Type type)
        {
            if (type == typeof(RectTransform))
            {
                return MakeRect();
            }
            // Only RequireComponent is honoured here. Unity also refuses a second component whose
            // class is marked DisallowMultipleComponent.
            foreach (RequireComponent req in type.GetCustomAttributes<RequireComponent>(true))
            {
                foreach (Type t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (t != null && GetComponent(t) is null)
                    {
                        AddComponentRaw(t);
                    }
                }
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            return c;
        }

        public Component AddComponent(Type componentType)
        {
            Component c = AddComponentRaw(componentType);
            if (c is MonoBehaviour mb && !isTemplate && activeInHierarchy)
            {
                mb.Activate();
            }
            return c;
        }
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
            {
                if (type.IsInstanceOfType(c))
                {
                    return c;
                }
            }
            return null;
        }
        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
            {
                if (c is T t)
                {
                    list.Add(t);
                }
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            object[] all = GetComponentsInChildren(typeof(T), includeInactive, true);
            return all.Length > 0 ? (T)all[0] : default;
        }
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            object[] all = GetComponentsInChildren(type, includeInactive, true);
            return all.Length > 0 ? (Component)all[0] : null;
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            return Array.ConvertAll(GetComponentsInChildren(typeof(T), includeInactive, true), c => (T)c);
        }

        // Depth first, this object first; inactive objects are skipped unless asked for.
        object[] GetComponentsInChildren(Type type, bool includeInactive, bool recurse)
        {
            var list = new List<object>();
            Collect(this, type, includeInactive, recurse, list);
            return list.ToArray();
        }

        static void Collect(GameObject g, Type type, bool includeInactive, bool recurse, List<object> list)
        {
            if (!includeInactive && !g.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in g.components)
            {
                if (type.IsInstanceOfType(c))
                {
                    list.Add(c);
                }
            }
            if (recurse)
            {
                foreach (Transform child in g.transform.children)
                {
                    Collect(child.gameObject, type, includeInactive, true, list);
                }
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
            {
                return;
            }
            bool was = activeInHierarchy;
            activeSelf = value;
            ActiveChanged(this, was);
        }

        internal static void ActiveChanged(GameObject g, bool was)
        {
            bool now = g.activeInHierarchy;
            if (was != now && !g.isTemplate)
            {
                if (now)
                {
                    Activate(g);
                }
                else
                {
                    Deactivate(g);
                }
            }
        }

        // Awake (first time) and OnEnable on each behaviour of the now active subtree, parent first.
        internal static void Activate(GameObject g)
        {
            if (!g.activeInHierarchy || g.destroyed)
            {
                return;
            }
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    mb.Activate();
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                Activate(child.gameObject);
            }
        }

        // OnDisable on each behaviour of the subtree whose OnEnable ran (also one that a parent's OnDisable has just
        // deactivated); their coroutines stop.
        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.Deactivate();
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                Deactivate(child.gameObject);
            }
        }

        public static GameObject Find(string name)
        {
            string[] parts = name.Split('/');
            bool rooted = name.StartsWith("/");
            foreach (GameObject g in EngineHost.objects)
            {
                if (g.activeInHierarchy && g.name == parts[parts.Length - 1] && MatchesPath(g.transform, parts, rooted))
                {
                    return g;
                }
            }
            return null;
        }

        static bool MatchesPath(Transform t, string[] parts, bool rooted)
        {
            int first = rooted ? 1 : 0;
            for (int i = parts.Length - 2; i >= first; i--)
            {
                t = t.parent;
                if (t is null || t.name != parts[i])
                {
                    return false;
                }
            }
            return !rooted || t.parent is null;
        }

        // Calls the named method on every MonoBehaviour of this object, with the argument when the method takes one.
        public void SendMessage(string methodName, object value)
        {
            bool received = false;
            if (activeInHierarchy)
            {
                foreach (Component c in components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed && MonoBehaviour.FindMessage(mb.GetType(), methodName, value) is MethodInfo m)
                    {
                        received = true;
                        EngineHost.Guard(() => m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { value }));
                    }
                }
            }
            if (!received)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }
}
