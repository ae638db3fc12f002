// Stand-in for Zenject's DiContainer and [Inject]: bindings, constructor, field and method injection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    /// <summary>Marks a field or method to be filled by the container (fields first, then methods).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
    }

    /// <summary>One binding: how its value is made, and whether it is made once.</summary>
    public class Binder
    {
        internal Func<object> Make;
        private bool _single;
        private bool _made;
        private object _value;
        private readonly Type _type;
        private object[] _arguments = new object[0];

        internal Binder(DiContainer container, Type type)
        {
            Make = () => container.Construct(type, _arguments);
            _type = type;
        }

        internal object Get()
        {
            if (!_single)
            {
                return Make();
            }
            if (!_made)
            {
                _value = Make();
                _made = true;
            }
            return _value;
        }

        /// <summary>Binds to this very object.</summary>
        public Binder FromInstance(object instance)
        {
            Make = () => instance;
            return this;
        }

        /// <summary>Binds to the first component of the type found in the scene, inactive ones too.</summary>
        public Binder FromComponentInHierarchy()
        {
            Make = () => DiContainer.InScene<Component>().FirstOrDefault(_type.IsInstanceOfType)
                ?? throw new InvalidOperationException($"Zenject: no {_type.FullName} in the scene hierarchy");
            return this;
        }

        /// <summary>Constructor arguments given here, each taken by the first unfilled parameter of its type.</summary>
        public Binder WithArguments(params object[] arguments)
        {
            _arguments = arguments;
            return this;
        }

        /// <summary>Makes the value once, at its first resolve, and shares it.</summary>
        public Binder AsSingle()
        {
            _single = true;
            return this;
        }
    }

    /// <summary>Holds the bindings and injects objects from them.</summary>
    public class DiContainer
    {
        private readonly Dictionary<Type, List<Binder>> _bindings = new Dictionary<Type, List<Binder>>();

        /// <summary>Makes an empty container, already bound to itself.</summary>
        public DiContainer()
        {
            BindInstance(this);
        }

        private Binder Add(Type type, Binder binder)
        {
            if (!_bindings.TryGetValue(type, out var list))
            {
                _bindings[type] = list = new List<Binder>();
            }
            list.Add(binder);
            return binder;
        }

        /// <summary>Binds T; made through its public constructor unless a From... says otherwise.</summary>
        public Binder Bind<T>()
        {
            return Add(typeof(T), new Binder(this, typeof(T)));
        }

        /// <summary>Binds T to the given object.</summary>
        public Binder BindInstance<T>(T instance)
        {
            return Bind<T>().FromInstance(instance);
        }

        /// <summary>Binds T and every interface it implements to one binding, in binding order.</summary>
        public Binder BindInterfacesAndSelfTo<T>()
        {
            var binder = Bind<T>();
            foreach (var type in typeof(T).GetInterfaces())
            {
                Add(type, binder);
            }
            return binder;
        }

        /// <summary>Binds TPool as a single pool of TItem, made at its first resolve.</summary>
        public MemoryPoolBinder BindMemoryPool<TItem, TPool>()
            where TItem : Component
            where TPool : MonoMemoryPool<TItem>, new()
        {
            var settings = new MemoryPoolBinder();
            var binder = Bind<TPool>().AsSingle();
            binder.Make = () =>
            {
                var pool = new TPool();
                Inject(pool);
                pool.Setup(this, settings);
                return pool;
            };
            return settings;
        }

        /// <summary>Declares signal T on the SignalBus (SignalBusInstaller.Install must come first).</summary>
        public void DeclareSignal<T>()
        {
            Resolve<SignalBus>().Declare(typeof(T));
        }

        /// <summary>Gives the value of the one binding of T.</summary>
        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T), null);
        }

        private object Resolve(Type type, string member)
        {
            _bindings.TryGetValue(type, out var list);
            if (list != null && list.Count == 1)
            {
                return list[0].Get();
            }
            throw new InvalidOperationException($"Zenject: {(list == null ? "no binding" : list.Count + " bindings")} for {type.FullName}"
                + (member == null ? "" : ", needed by " + member));
        }

        internal List<T> ResolveAll<T>()
        {
            _bindings.TryGetValue(typeof(T), out var list);
            return list == null ? new List<T>() : list.Select(b => (T)b.Get()).ToList();
        }

        internal object Construct(Type type, object[] arguments)
        {
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault()
                ?? throw new InvalidOperationException($"Zenject: {type.FullName} has no public constructor");
            var given = arguments.ToList();
            var args = ctor.GetParameters().Select(p =>
            {
                int index = given.FindIndex(p.ParameterType.IsInstanceOfType);
                if (index < 0)
                {
                    return Resolve(p.ParameterType, $"parameter '{p.Name}' of {type.FullName}'s constructor");
                }
                var arg = given[index];
                given.RemoveAt(index);
                return arg;
            });
            var value = ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, args.ToArray(), null);
            Inject(value);
            return value;
        }

        /// <summary>Sets the [Inject] fields of the object (base classes first), then calls its [Inject] methods.</summary>
        public void Inject(object target)
        {
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            var types = new List<Type>();
            for (var type = target.GetType(); type != null; type = type.BaseType)
            {
                types.Insert(0, type);
            }
            foreach (var type in types)
            {
                foreach (var field in type.GetFields(all).Where(f => f.IsDefined(typeof(InjectAttribute))))
                {
                    field.SetValue(target, Resolve(field.FieldType, $"field '{field.Name}' of {type.FullName}"));
                }
            }
            foreach (var type in types)
            {
                foreach (var method in type.GetMethods(all).Where(m => m.IsDefined(typeof(InjectAttribute))))
                {
                    var args = method.GetParameters().Select(p => Resolve(p.ParameterType, $"parameter '{p.Name}' of {type.FullName}.{method.Name}"));
                    method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args.ToArray(), null);
                }
            }
        }

        /// <summary>Copies the prefab (its Awake and OnEnable run), then injects every MonoBehaviour of the copy.</summary>
        public GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parent = null)
        {
            var original = prefab is Component component ? component.gameObject : (GameObject)prefab;
            var copy = parent == null ? UnityEngine.Object.Instantiate(original) : UnityEngine.Object.Instantiate(original, parent);
            foreach (var behaviour in copy.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Inject(behaviour);
            }
            return copy;
        }

        internal static IEnumerable<T> InScene<T>()
        {
            return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<T>(true));
        }
    }
}
