// Stand-in for Unity's Object: names, null-when-destroyed, Instantiate (deep hierarchy copy), Destroy, FindObjectOfType.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>Base of every engine object; compares equal to null once destroyed.</summary>
    public class Object
    {
        internal bool destroyed;
        private static readonly object Skip = new object();

        public virtual string name { get; set; }

        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);

        public static bool operator !=(Object a, Object b) => !(a == b);

        private static bool Alive(Object o) => o is not null && !o.destroyed;

        public override bool Equals(object other) => base.Equals(other);

        public override int GetHashCode() => base.GetHashCode();

        public static T Instantiate<T>(T original) where T : Object => Copy(original, null, null);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Copy(original, parent, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return Copy(original, null, (position, rotation));
        }

        public static void Destroy(Object obj, float t = 0f) => Engine.Destroy(obj, t);

        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);

        public static T FindObjectOfType<T>() where T : Object
        {
            // Only components are searched, so a GameObject type argument always gives null here;
            // Unity's FindObjectOfType also returns active GameObjects.
            foreach (Component c in SceneObjects<Component>())
            {
                if (c is T t && c.gameObject.activeInHierarchy)
                {
                    return t;
                }
            }
            return null;
        }

        // Every component of type T on live scene objects (not prefabs), active or not.
        internal static IEnumerable<T> SceneObjects<T>() where T : Component
        {
            return Engine.objects.Where(g => !g.IsPrefab).SelectMany(g => g.components.OfType<T>()).ToList();
        }

        // Copies the hierarchy, then its serialized fields (references inside it remapped), then wakes it.
        private static T Copy<T>(T original, Transform parent, (Vector3, Quaternion)? at) where T : Object
        {
            // There is no null check: a null original fails with a NullReferenceException and a
            // destroyed one is still copied, while Unity throws an ArgumentException for a null
            // original.
            GameObject src = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject root = Clone(src, map);
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                if (pair.Key is Component)
                {
                    CopyFields(pair.Key, pair.Value, pair.Key.GetType(), map);
                }
            }
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.Reparent(parent);
            }
            else
            {
                rt.lp = src.transform.position;
                rt.lr = src.transform.rotation;
            }
            if (at != null)
            {
                rt.position = at.Value.Item1;
                rt.rotation = at.Value.Item2;
            }
            root.name = src.name + "(Clone)";
            if (root.activeInHierarchy)
            {
                Engine.SetLive(root, true);
            }
            return (T)map[original];
        }

        private static GameObject Clone(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, self = src.self };
            if (src.transform is RectTransform)
            {
                go.UseRect();
            }
            Transform a = src.transform, b = go.transform;
            b.lp = a.lp;
            b.lr = a.lr;
            b.ls = a.ls;
            map[src] = go;
            map[a] = b;
            foreach (Component c in src.components.Skip(1))
            {
                var n = (Component)Activator.CreateInstance(c.GetType(), true);
                if (n is Behaviour nb)
                {
                    nb.on = ((Behaviour)c).on;
                }
                go.Attach(n);
                map[c] = n;
            }
            foreach (Transform child in a.kids)
            {
                Clone(child.gameObject, map).transform.Reparent(b);
            }
            return go;
        }

        private static void CopyFields(object from, object to, Type t, Dictionary<Object, Object> map)
        {
            for (; t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour)
                && t != typeof(Transform) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute)) || f.GetCustomAttributes().Any(x => x.GetType().Name == "InjectAttribute")
                        || !(f.IsPublic || f.IsDefined(typeof(SerializeField)) || t.Assembly == typeof(Object).Assembly))
                    {
                        continue;
                    }
                    object v = CopyValue(f.GetValue(from), map);
                    if (v != Skip)
                    {
                        f.SetValue(to, v);
                    }
                }
            }
        }

        // Serialized values: Object references remapped, arrays, lists and [Serializable] classes copied deeply.
        private static object CopyValue(object v, Dictionary<Object, Object> map)
        {
            Type t = v?.GetType();
            switch (v)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object m) ? m : o;
                case Array a:
                    Array r = Array.CreateInstance(t.GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++)
                    {
                        r.SetValue(Element(a.GetValue(i), map), i);
                    }
                    return r;
                case IList l when t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>):
                    var n = (IList)Activator.CreateInstance(t);
                    foreach (object x in l)
                    {
                        n.Add(Element(x, map));
                    }
                    return n;
            }
            if (t.IsValueType || v is string)
            {
                return v;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false) || v is Delegate || t.Namespace?.StartsWith("System") == true)
            {
                return Skip;
            }
            object c = Activator.CreateInstance(t, true);
            CopyFields(v, c, t, map);
            return c;
        }

        private static object Element(object x, Dictionary<Object, Object> map)
        {
            object y = CopyValue(x, map);
            return y == Skip ? x : y;
        }
    }
}
