// Stand-in for Unity's Component, Behaviour and MonoBehaviour: lookups, enabling, coroutines and Invoke.
using System.Collections;

namespace UnityEngine
{
    /// <summary>Something attached to a GameObject.</summary>
    public class Component : Object
    {
        internal GameObject go;

        public GameObject gameObject => go;

        public Transform transform => go.transform;

        public override string name { get => go.name; set => go.name = value; }

        public bool CompareTag(string tag) => go.tag == tag;

        public T GetComponent<T>() => go.GetComponent<T>();

        public bool TryGetComponent<T>(out T component) => go.TryGetComponent(out component);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.p)
            {
                if (t.gameObject.TryGetComponent(out T c))
                {
                    return c;
                }
            }
            return default;
        }
    }

    /// <summary>A component that can be enabled and disabled.</summary>
    public class Behaviour : Component
    {
        internal bool on = true, awoken, live, started;

        public bool enabled
        {
            get => on;
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (go.activeInHierarchy && !go.IsPrefab)
                {
                    if (value)
                    {
                        Engine.Enable(this);
                    }
                    else
                    {
                        Engine.Disable(this, false);
                    }
                }
            }
        }

        // As in Unity: true once OnEnable has run, until OnDisable.
        public bool isActiveAndEnabled => live;
    }

    /// <summary>Base of game scripts: gets the engine's messages by name, runs coroutines and Invokes.</summary>
    public class MonoBehaviour : Behaviour
    {
        public void StartCoroutine(IEnumerator routine)
        {
            if (!go.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return;
            }
            var c = new Coroutine { owner = this, routine = routine };
            if (c.Run())
            {
                Engine.coroutines.Add(c);
            }
        }

        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
    }
}
