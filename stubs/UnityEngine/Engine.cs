// Stand-in for Unity's player loop: frame order, MonoBehaviour messages, destruction and scene loading.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.InputSystem;

namespace UnityEngine
{
    /// <summary>Runs each frame: time, physics, Start, Update, coroutines and Invokes, LateUpdate, destruction, scene load.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes = new List<(MonoBehaviour, string, float)>();
        internal static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        internal static int scene = -1;
        internal static int? nextScene;
        private static readonly List<Object> doomed = new List<Object>();
        private static readonly List<(Object obj, float due)> timed = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static readonly Dictionary<Type, int> orders = new Dictionary<Type, int>();
        private static List<Behaviour> pending;

        internal static void Step(float unscaledDelta)
        {
            Time.Advance(unscaledDelta);
            Keyboard.current.Frame(true);
            // Physics advances once per frame by the whole frame delta, and no FixedUpdate message
            // is sent; Unity steps physics in fixed increments, zero or more times a frame, and
            // calls FixedUpdate before each step.
            Physics.Step(Time.deltaTime);
            List<MonoBehaviour> list = behaviours.OrderBy(Order).ToList();
            foreach (MonoBehaviour b in list.Where(b => b.live && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            Each(list, "Update");
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (!c.done && c.frame < Time.frame && Time.time >= c.wait && !c.Run())
                {
                    c.done = true;
                }
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var i in invokes.Where(i => i.due <= Time.time).ToList())
            {
                invokes.Remove(i);
                if (!i.owner.destroyed)
                {
                    Call(i.owner, i.method);
                }
            }
            Each(list, "LateUpdate");
            doomed.AddRange(timed.Where(x => x.due <= Time.time).Select(x => x.obj));
            timed.RemoveAll(x => x.due <= Time.time);
            while (doomed.Count > 0)
            {
                Object o = doomed[0];
                doomed.RemoveAt(0);
                DestroyNow(o);
            }
            behaviours.RemoveAll(b => b.destroyed);
            invokes.RemoveAll(i => i.owner.destroyed);
            if (nextScene is int s)
            {
                Load(s);
            }
            Keyboard.current.Frame(false);
        }

        private static void Each(List<MonoBehaviour> list, string message)
        {
            foreach (MonoBehaviour b in list.Where(b => b.live && b.started))
            {
                Call(b, message);
            }
        }

        // Unloads the scene (every scene object destroyed) and builds the registered one; its objects
        // get Awake and OnEnable after the whole build, in [DefaultExecutionOrder] order.
        internal static void Load(int index)
        {
            nextScene = null;
            foreach (GameObject go in Roots())
            {
                DestroyNow(go);
            }
            scene = index;
            pending = new List<Behaviour>();
            try
            {
                scenes[index]();
            }
            finally
            {
                List<Behaviour> list = pending;
                pending = null;
                foreach (Behaviour b in list.OrderBy(b => b is MonoBehaviour ? Order(b) : int.MinValue))
                {
                    if (!b.destroyed && b.go.activeInHierarchy && !b.go.IsPrefab)
                    {
                        Enable(b);
                    }
                }
            }
        }

        internal static List<GameObject> Roots() => objects.Where(g => g.transform.p == null && !g.prefab).ToList();

        private static int Order(Behaviour b)
        {
            Type t = b.GetType();
            if (!orders.TryGetValue(t, out int o))
            {
                orders[t] = o = t.GetCustomAttribute<DefaultExecutionOrder>()?.order ?? 0;
            }
            return o;
        }

        // Sends Awake (once) and OnEnable to a behaviour whose object is active; deferred while a scene builds.
        internal static void Enable(Behaviour b)
        {
            if (pending != null)
            {
                if (!pending.Contains(b))
                {
                    pending.Add(b);
                }
                return;
            }
            var m = b as MonoBehaviour;
            if (!b.awoken)
            {
                b.awoken = true;
                Call(m, "Awake");
            }
            if (b.on && !b.live && !b.destroyed && b.go.activeInHierarchy)
            {
                b.live = true;
                Call(m, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b, bool stopCoroutines)
        {
            if (stopCoroutines && b is MonoBehaviour m)
            {
                Stop(m);
            }
            if (b.live)
            {
                b.live = false;
                Call(b as MonoBehaviour, "OnDisable");
            }
        }

        // An object's active state in the hierarchy changed: engine components first, then scripts, then children.
        internal static void SetLive(GameObject go, bool on)
        {
            if (go.IsPrefab)
            {
                return;
            }
            foreach (Behaviour b in go.components.OfType<Behaviour>().OrderBy(b => b is MonoBehaviour).ToList())
            {
                if (on)
                {
                    Enable(b);
                }
                else
                {
                    Disable(b, true);
                }
            }
            foreach (Transform t in go.transform.kids.ToList())
            {
                if (t.gameObject.self)
                {
                    SetLive(t.gameObject, on);
                }
            }
        }

        internal static void Stop(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner))
            {
                c.done = true;
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            if (t > 0f)
            {
                timed.Add((obj, Time.time + t));
            }
            else if (obj != null)
            {
                doomed.Add(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            // Destroying a Transform is silently ignored here, while Unity refuses it and logs an
            // error.
            if (obj == null || obj is Transform)
            {
                return;
            }
            if (obj is Component c)
            {
                if (c is Behaviour b)
                {
                    Disable(b, true);
                }
                if (c is MonoBehaviour m && m.awoken)
                {
                    Call(m, "OnDestroy");
                }
                c.go.components.Remove(c);
            }
            else if (obj is GameObject go)
            {
                var tree = new List<GameObject>();
                Tree(go, tree);
                foreach (Behaviour b in tree.SelectMany(g => g.components.OfType<Behaviour>()))
                {
                    Disable(b, true);
                }
                foreach (MonoBehaviour m in tree.SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(m => m.awoken))
                {
                    Call(m, "OnDestroy");
                }
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    g.components.ForEach(x => x.destroyed = true);
                    objects.Remove(g);
                }
                go.transform.Reparent(null);
            }
            obj.destroyed = true;
        }

        private static void Tree(GameObject go, List<GameObject> tree)
        {
            tree.Add(go);
            foreach (Transform t in go.transform.kids)
            {
                Tree(t.gameObject, tree);
            }
        }

        // Calls a message found by name on the class or its bases (any access); exceptions are logged, as Unity does.
        internal static void Call(MonoBehaviour target, string name, params object[] args)
        {
            if (target == null)
            {
                return;
            }
            Type type = target.GetType();
            if (!methods.TryGetValue((type, name, args.Length), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args.Length);
                }
                methods[(type, name, args.Length)] = method;
            }
            try
            {
                // The return value is dropped, so an IEnumerator message such as a coroutine Start
                // is created but its body never runs; Unity would start it as a coroutine.
                method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
        }
    }
}
