// Stand-in for Unity's GameObject: components, tag, layer, activation, and message sending.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>A named object in the scene holding a Transform and other components.</summary>
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool self = true, prefab;

        public GameObject(string name)
        {
            this.name = name;
            Attach(new Transform());
            Engine.objects.Add(this);
        }

        /// <summary>
        /// Any string is accepted here, unlike Unity, which throws when the tag is not defined in
        /// the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public Transform transform => (Transform)components[0];

        public bool activeSelf => self;

        public bool activeInHierarchy => self && (transform.p == null || transform.p.gameObject.activeInHierarchy);

        internal bool IsPrefab => transform.p == null ? prefab : transform.p.gameObject.IsPrefab;

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            self = value;
            if (was != activeInHierarchy)
            {
                Engine.SetLive(this, !was);
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            if (c is IRect && !(transform is RectTransform))
            {
                UseRect();
            }
            Attach(c);
            if (c is Behaviour b && activeInHierarchy && !IsPrefab)
            {
                Engine.Enable(b);
            }
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(list, includeInactive);
            return list.ToArray();
        }

        private void Collect<T>(List<T> list, bool all)
        {
            if (all || activeInHierarchy)
            {
                list.AddRange(components.OfType<T>());
                foreach (Transform t in transform.kids)
                {
                    t.gameObject.Collect(list, all);
                }
            }
        }

        // Calls the named one-parameter method on every MonoBehaviour here, disabled ones too.
        internal void SendToBehaviours(string method, object argument)
        {
            foreach (MonoBehaviour m in components.OfType<MonoBehaviour>().ToArray())
            {
                Engine.Call(m, method, argument);
            }
        }

        internal void Attach(Component c)
        {
            c.go = this;
            components.Add(c);
            if (c is MonoBehaviour m)
            {
                Engine.behaviours.Add(m);
            }
        }

        // UI components put a RectTransform in place of the Transform, as Unity does.
        internal void UseRect()
        {
            Transform o = transform;
            var r = new RectTransform { lp = o.lp, lr = o.lr, ls = o.ls, go = this, p = o.p };
            if (o.p != null)
            {
                o.p.kids[o.p.kids.IndexOf(o)] = r;
            }
            foreach (Transform k in o.kids)
            {
                k.p = r;
                r.kids.Add(k);
            }
            components[0] = r;
            o.destroyed = true;
        }
    }
}
