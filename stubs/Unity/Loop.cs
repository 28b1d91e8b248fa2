// Stand-in for Unity's player loop: the scene's objects, scene references, Awake/OnEnable/Start/Update/OnDisable/OnDestroy, coroutines with their yield instructions, Invoke and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityHost;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public void Reset()
        {
        }

        internal virtual void Block()
        {
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone
        {
            // This stub reports every operation as already done, so a coroutine that yields one
            // resumes on the next frame; in Unity, isDone stays false until the operation has
            // actually finished.
            get { return true; }
        }

        internal virtual void Block()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool finished, stopped, endOfFrame;
        internal object wait;
        internal long readyFrame;
        internal double until;
    }

    public static class Time
    {
        public static float time
        {
            get { return (float)Engine.clock; }
        }

        public static float deltaTime { get; internal set; }
    }

    internal static class Engine
    {
        sealed class InvokeCall
        {
            public MonoBehaviour owner;
            public string name;
            public MethodInfo method;
            public double due, rate;
        }

        const double Epsilon = 1e-6;
        static long lastId;
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly System.Diagnostics.Stopwatch watch = System.Diagnostics.Stopwatch.StartNew();
        internal static double clock;
        internal static long frameCount;
        static bool inFrame, inEndPhase;
        static int suspend;

        internal static long NextId()
        {
            return System.Threading.Interlocked.Increment(ref lastId);
        }

        internal static double WallClock
        {
            get { return watch.Elapsed.TotalSeconds; }
        }

        internal static void Register(GameObject g)
        {
            objects.Add(g);
        }

        internal static void Reset()
        {
            foreach (Component c in components)
            {
                c.destroyed = true;
            }
            foreach (GameObject g in objects)
            {
                g.destroyed = true;
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            invokes.Clear();
            toDestroy.Clear();
            clock = 0;
            frameCount = 0;
            Time.deltaTime = 0;
            suspend = 0;
            inFrame = inEndPhase = false;
            watch.Restart();
        }

        internal static void Report(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null)
            {
                e = e.InnerException;
            }
            string at = "";
            if (e.StackTrace != null)
            {
                at = " " + e.StackTrace.Split('\n')[0].Trim();
            }
            Debug.LogError(e.GetType().Name + ": " + e.Message + at);
        }

        internal static MethodInfo Method(Type type, string name)
        {
            MethodInfo m;
            if (methods.TryGetValue((type, name), out m))
            {
                return m;
            }
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            methods[(type, name)] = m;
            return m;
        }

        static void Send(Behaviour b, string message)
        {
            MethodInfo m = Method(b.GetType(), message);
            if (m == null)
            {
                return;
            }
            try
            {
                m.Invoke(b, null);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        // Components and scene references

        internal static Component AddComponent(GameObject g, Type type)
        {
            if (type == null || !typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                throw new ArgumentException("AddComponent: not a component type: " + type);
            }
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type t in new[] { r.m_Type0, r.m_Type1, r.m_Type2 })
                {
                    if (t != null && g.GetComponent(t) == null)
                    {
                        AddComponent(g, t);
                    }
                }
            }
            Component c = (Component)Activator.CreateInstance(type, true);
            c.go = g;
            g.components.Add(c);
            components.Add(c);
            FillReferences(c);
            if (c is Behaviour b)
            {
                UpdateState(b);
            }
            return c;
        }

        static bool IsSceneReference(Type t)
        {
            if (t == typeof(GameObject))
            {
                return true;
            }
            return typeof(Component).IsAssignableFrom(t) && t.Assembly == typeof(Engine).Assembly && !t.IsAbstract && !t.IsGenericType
                && t != typeof(Transform) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
        }

        // Fills the null serialized fields of the scripts' own classes as a scene would: the
        // component on the same object, else a new child object named after the field.
        static void FillReferences(Component c)
        {
            List<Type> chain = new List<Type>();
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(HideInInspector), false)
                        || (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) || !IsSceneReference(f.FieldType))
                    {
                        continue;
                    }
                    Object current = f.GetValue(c) as Object;
                    if (current != null)
                    {
                        continue;
                    }
                    Object value = f.FieldType == typeof(GameObject) ? null : c.go.GetComponent(f.FieldType);
                    if (value == null)
                    {
                        GameObject child = new GameObject(f.Name);
                        child.transform.SetParent(c.transform, false);
                        value = f.FieldType == typeof(GameObject) ? child : (Object)child.AddComponent(f.FieldType);
                    }
                    f.SetValue(c, value);
                }
            }
        }

        // Awake / OnEnable / OnDisable as the object's activity changes

        internal static void UpdateState(Behaviour b)
        {
            if (suspend > 0 || b.destroyed)
            {
                return;
            }
            if (!b.awoken && b.go.activeInHierarchy)
            {
                b.awoken = true;
                Send(b, "Awake");
            }
            bool active = b.go.activeInHierarchy;
            bool enable = active && b.enabled && b.awoken && !b.destroyed;
            if (enable && !b.enabledState)
            {
                b.enabledState = true;
                b.EngineEnable();
                Send(b, "OnEnable");
            }
            else if (!enable && b.enabledState)
            {
                b.enabledState = false;
                b.EngineDisable();
                Send(b, "OnDisable");
            }
            if (!active && b is MonoBehaviour m)
            {
                StopAllCoroutines(m);
            }
        }

        internal static void Refresh(GameObject g)
        {
            if (suspend > 0 || g.destroyed)
            {
                return;
            }
            foreach (Component c in g.components.ToArray())
            {
                if (c is Behaviour b)
                {
                    UpdateState(b);
                }
            }
            foreach (Transform child in g.transform.children.ToArray())
            {
                Refresh(child.go);
            }
        }

        // Prefabs, destroy, find

        internal static GameObject Instantiate(GameObject original, Transform parent)
        {
            if (original == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            if (original.build == null)
            {
                // Only objects that carry a build function can be copied here, so copying a scene
                // object throws; Unity can instantiate scene objects as well as prefabs.
                throw new NotSupportedException("Instantiate of a scene object is not supported: " + original.name);
            }
            GameObject copy;
            suspend++;
            try
            {
                copy = original.build();
            }
            finally
            {
                suspend--;
            }
            copy.name = original.name + "(Clone)";
            if (parent != null)
            {
                copy.transform.SetParent(parent, false);
            }
            else
            {
                Refresh(copy);
            }
            return copy;
        }

        internal static void Destroy(Object o)
        {
            if (o != null && !toDestroy.Contains(o))
            {
                toDestroy.Add(o);
            }
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed)
            {
                return;
            }
            if (o is GameObject g)
            {
                foreach (Transform child in g.transform.children.ToArray())
                {
                    DestroyNow(child.go);
                }
                foreach (Component c in g.components.ToArray())
                {
                    DestroyComponent(c);
                }
                if (g.transform.parentT != null)
                {
                    g.transform.parentT.children.Remove(g.transform);
                    g.transform.parentT = null;
                }
                objects.Remove(g);
                g.destroyed = true;
            }
            else if (o is Transform t)
            {
                // Destroying a Transform here destroys its whole GameObject with all children and
                // components; Unity instead refuses to destroy a Transform and logs an error
                // asking for the GameObject to be destroyed.
                DestroyNow(t.go);
            }
            else if (o is Component c)
            {
                DestroyComponent(c);
                c.go.components.Remove(c);
            }
            else
            {
                o.destroyed = true;
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.enabledState)
                {
                    b.enabledState = false;
                    b.EngineDisable();
                    Send(b, "OnDisable");
                }
                if (b.awoken)
                {
                    Send(b, "OnDestroy");
                }
            }
            if (c is MonoBehaviour m)
            {
                StopAllCoroutines(m);
                CancelInvoke(m, null);
            }
            components.Remove(c);
            c.destroyed = true;
        }

        internal static T FindObjectOfType<T>(bool includeInactive) where T : Object
        {
            T inactive = null;
            foreach (Component c in components)
            {
                if (c is T t && !c.destroyed)
                {
                    if (c.go.activeInHierarchy)
                    {
                        return t;
                    }
                    if (includeInactive && !c.go.isPrefab && inactive == null)
                    {
                        inactive = t;
                    }
                }
            }
            return inactive;
        }

        // Coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new NullReferenceException("routine is null");
            }
            if (owner.destroyed || !owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Report(e);
                more = false;
            }
            if (!more)
            {
                c.finished = true;
                coroutines.Remove(c);
                return;
            }
            if (c.stopped)
            {
                return;
            }
            object y = c.routine.Current;
            c.wait = y;
            c.endOfFrame = false;
            c.readyFrame = frameCount + 1;
            if (y is WaitForSeconds w)
            {
                c.until = clock + w.seconds;
            }
            else if (y is WaitForEndOfFrame)
            {
                c.endOfFrame = true;
                c.readyFrame = inFrame && !inEndPhase ? frameCount : frameCount + 1;
            }
            else if (y is IEnumerator e && !(y is CustomYieldInstruction))
            {
                c.wait = StartCoroutine(c.owner, e);
            }
        }

        static bool Ready(Coroutine c, bool endPhase)
        {
            if (c.endOfFrame)
            {
                return endPhase && frameCount >= c.readyFrame;
            }
            if (endPhase || frameCount < c.readyFrame)
            {
                return false;
            }
            switch (c.wait)
            {
                case WaitForSeconds _:
                    return clock >= c.until - Epsilon;
                case Coroutine nested:
                    return nested.finished || nested.stopped;
                case CustomYieldInstruction custom:
                    if (!Host.RealTime)
                    {
                        custom.Block();
                    }
                    return !custom.keepWaiting;
                case AsyncOperation op:
                    if (!Host.RealTime)
                    {
                        op.Block();
                    }
                    return op.isDone;
                default:
                    return true;
            }
        }

        static void RunCoroutines(bool endPhase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.stopped && !c.finished && Ready(c, endPhase))
                {
                    Step(c);
                }
            }
        }

        internal static void StopCoroutine(Coroutine c)
        {
            if (c != null)
            {
                c.stopped = true;
                coroutines.Remove(c);
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (ReferenceEquals(c.owner, owner))
                {
                    StopCoroutine(c);
                }
            }
        }

        // Invoke

        internal static void AddInvoke(MonoBehaviour owner, string name, float delay, float rate)
        {
            MethodInfo m = Method(owner.GetType(), name);
            if (m == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            invokes.Add(new InvokeCall { owner = owner, name = name, method = m, due = clock + delay, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string name)
        {
            invokes.RemoveAll(i => ReferenceEquals(i.owner, owner) && (name == null || i.name == name));
        }

        static void RunInvokes()
        {
            foreach (InvokeCall call in invokes.ToArray())
            {
                if (!invokes.Contains(call) || clock < call.due - Epsilon)
                {
                    continue;
                }
                if (call.rate < 0)
                {
                    invokes.Remove(call);
                }
                else
                {
                    call.due = call.rate > 0 ? call.due + call.rate : clock;
                }
                try
                {
                    call.method.Invoke(call.owner, null);
                }
                catch (Exception e)
                {
                    Report(e);
                }
            }
        }

        // One frame

        internal static void Frame()
        {
            frameCount++;
            inFrame = true;
            double previous = clock;
            clock = Host.RealTime ? WallClock : clock + Host.FrameSeconds;
            Time.deltaTime = (float)(clock - previous);
            Component[] all = components.ToArray();
            foreach (Component c in all)
            {
                if (c is Behaviour b && !b.started && b.enabledState)
                {
                    b.started = true;
                    Send(b, "Start");
                }
            }
            foreach (Component c in all)
            {
                if (c is Behaviour b && b.started && b.enabledState)
                {
                    Send(b, "Update");
                }
            }
            RunInvokes();
            RunCoroutines(false);
            inEndPhase = true;
            RunCoroutines(true);
            inEndPhase = false;
            while (toDestroy.Count > 0)
            {
                Object[] batch = toDestroy.ToArray();
                toDestroy.Clear();
                foreach (Object o in batch)
                {
                    DestroyNow(o);
                }
            }
            Input.Clear();
            inFrame = false;
        }
    }
}
