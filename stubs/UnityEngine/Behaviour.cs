// Stand-in for the Unity engine: Behaviour, MonoBehaviour (messages found by reflection, coroutines, Invoke) and the yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public partial class Behaviour : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    (this as MonoBehaviour)?.EnabledChanged();
                }
            }
        }
        public bool isActiveAndEnabled { get { return m_Enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, onEnableCalled;
        internal readonly List<Coroutine> coroutines = new List<Coroutine>();

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        // A parameterless method of that name, public or not, declared on the type or a base type.
        internal static MethodInfo Message(Type type, string name)
        {
            if (!messages.TryGetValue((type, name), out MethodInfo m))
            {
                for (Type t = type; m is null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                messages[(type, name)] = m;
            }
            return m;
        }

        // SendMessage's target: a method of that name taking the value, else one taking nothing.
        internal static MethodInfo FindMessage(Type type, string name, object value)
        {
            for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    ParameterInfo[] ps = m.GetParameters();
                    if (m.Name == name && ps.Length == 1 && (value is null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                    {
                        return m;
                    }
                }
            }
            return Message(type, name);
        }

        internal bool Call(string name)
        {
            MethodInfo m = Message(GetType(), name);
            if (m is null)
            {
                return false;
            }
            EngineHost.Guard(() =>
            {
                if (m.Invoke(this, null) is IEnumerator routine)
                {
                    StartCoroutine(routine);
                }
            });
            return true;
        }

        internal void Activate()
        {
            if (destroyed || !gameObject.activeInHierarchy)
            {
                return;
            }
            if (!awoken)
            {
                awoken = true;
                EngineHost.behaviours.Add(this);
                Call("Awake");
            }
            if (enabled && !onEnableCalled && !destroyed && gameObject.activeInHierarchy)
            {
                onEnableCalled = true;
                Call("OnEnable");
            }
        }

        internal void Deactivate()
        {
            if (onEnableCalled)
            {
                onEnableCalled = false;
                Call("OnDisable");
            }
        }

        internal void EnabledChanged()
        {
            if (!enabled)
            {
                Deactivate();
            }
            else if (awoken && !gameObject.isTemplate)
            {
                Activate();
            }
        }

        // End of life: OnDisable (from the caller), OnDestroy when it had awoken; coroutines and Invokes dropped.
        internal void Dispose()
        {
            StopAllCoroutines();
            EngineHost.invokes.RemoveAll(i => i.owner == this);
            EngineHost.behaviours.Remove(this);
            if (awoken)
            {
                awoken = false;
                Call("OnDestroy");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }
        public Coroutine StartCoroutine(string methodName, object value)
        {
            MethodInfo m = FindMessage(GetType(), methodName, value);
            if (m is null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            return Begin((IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value }), methodName);
        }

        Coroutine Begin(IEnumerator routine, string methodName)
        {
            if (routine is null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine, methodName);
            coroutines.Add(c);
            EngineHost.coroutines.Add(c);
            c.Step();
            return c;
        }

        public void StopCoroutine(string methodName)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.methodName == methodName)
                {
                    c.Stop();
                }
            }
        }
        public void StopCoroutine(IEnumerator routine) { coroutines.Find(c => c.routine == routine)?.Stop(); }
        public void StopCoroutine(Coroutine routine) { routine?.Stop(); }
        public void StopAllCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                c.Stop();
            }
        }

        public void Invoke(string methodName, float time)
        {
            EngineHost.invokes.Add(new EngineHost.Invocation { owner = this, method = methodName, due = Time.timeD + time });
        }

    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public partial class AsyncOperation : YieldInstruction
    {
        internal bool done;
        internal float progressValue;

        public bool isDone { get { return done; } }
        public float progress { get { return done ? 1f : progressValue; } }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        internal bool done;
        object wait;
        double wakeAt;
        int yieldFrame;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
        }

        internal bool WaitsForEndOfFrame { get { return wait is WaitForEndOfFrame; } }

        // Whether the frame loop's coroutine phase may resume it now.
        internal bool Ready
        {
            get
            {
                if (done || Time.frameCount <= yieldFrame || wait is WaitForEndOfFrame)
                {
                    return false;
                }
                switch (wait)
                {
                    case WaitForSeconds _: return Time.timeD >= wakeAt - 1e-6;
                    case WWW www: return www.isDone;
                    case AsyncOperation op: return op.isDone;
                    case Coroutine inner: return inner.done;
                    default: return true;
                }
            }
        }

        // Runs the routine up to its next yield (nested routines start at once and are waited for).
        internal void Step()
        {
            while (!done)
            {
                bool more = false;
                EngineHost.Guard(() => more = routine.MoveNext());
                if (done)
                {
                    return;
                }
                if (!more)
                {
                    Finish();
                    return;
                }
                object y = routine.Current;
                if (y is IEnumerator inner)
                {
                    y = owner.StartCoroutine(inner);
                }
                if (y is Coroutine c && c.done)
                {
                    continue;
                }
                wait = y;
                yieldFrame = Time.frameCount;
                if (y is WaitForSeconds w)
                {
                    wakeAt = Time.timeD + w.seconds;
                }
                return;
            }
        }

        internal void Stop()
        {
            if (!done)
            {
                Finish();
            }
        }

        void Finish()
        {
            done = true;
            owner.coroutines.Remove(this);
            EngineHost.coroutines.Remove(this);
            foreach (Coroutine waiter in EngineHost.coroutines.ToArray())
            {
                if (waiter.wait == this && !waiter.done)
                {
                    waiter.Step();
                }
            }
        }
    }
}
