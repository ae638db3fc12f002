// Stand-in for Zenject's signals: SignalBus (declared signals only) and SignalBusInstaller.
using System;
using System.Collections.Generic;

namespace Zenject
{
    /// <summary>Carries declared signals from Fire to their subscribers.</summary>
    public class SignalBus
    {
        private readonly Dictionary<Type, List<KeyValuePair<Delegate, Action<object>>>> _handlers =
            new Dictionary<Type, List<KeyValuePair<Delegate, Action<object>>>>();

        internal void Declare(Type type)
        {
            _handlers.TryAdd(type, new List<KeyValuePair<Delegate, Action<object>>>());
        }

        private List<KeyValuePair<Delegate, Action<object>>> Handlers(Type type)
        {
            return _handlers.TryGetValue(type, out var list) ? list
                : throw new InvalidOperationException($"Zenject: signal {type.FullName} was not declared");
        }

        public void Subscribe<T>(Action<T> callback)
        {
            // The same callback can be added twice here, and it is then called twice on each fire.
            // Zenject's SignalBus asserts against subscribing the same callback to a signal a
            // second time.
            Handlers(typeof(T)).Add(new KeyValuePair<Delegate, Action<object>>(callback, signal => callback((T)signal)));
        }

        public void Subscribe<T>(Action callback)
        {
            Handlers(typeof(T)).Add(new KeyValuePair<Delegate, Action<object>>(callback, signal => callback()));
        }

        public void TryUnsubscribe<T>(Action<T> callback)
        {
            Remove(typeof(T), callback);
        }

        public void TryUnsubscribe<T>(Action callback)
        {
            Remove(typeof(T), callback);
        }

        private void Remove(Type type, Delegate callback)
        {
            if (_handlers.TryGetValue(type, out var list))
            {
                int index = list.FindIndex(handler => handler.Key.Equals(callback));
                if (index >= 0)
                {
                    list.RemoveAt(index);
                }
            }
        }

        /// <summary>Calls every subscriber of T, as subscribed when the fire began.</summary>
        public void Fire<T>(T signal)
        {
            foreach (var handler in Handlers(typeof(T)).ToArray())
            {
                handler.Value(signal);
            }
        }

        public void Fire<T>() where T : new()
        {
            Fire(new T());
        }

        /// <summary>Fires T if it was declared; does nothing otherwise.</summary>
        public void TryFire<T>(T signal)
        {
            if (_handlers.ContainsKey(typeof(T)))
            {
                Fire(signal);
            }
        }
    }

    /// <summary>Binds a SignalBus into a container.</summary>
    public static class SignalBusInstaller
    {
        public static void Install(DiContainer container)
        {
            container.BindInstance(new SignalBus());
        }
    }
}
