// Stand-in for Zenject's memory pools: the pool interfaces, MonoMemoryPool and its binder.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    /// <summary>Any memory pool.</summary>
    public interface IMemoryPoolBase
    {
    }

    /// <summary>A pool that hands items out and takes them back.</summary>
    public interface IMemoryPool<TValue> : IMemoryPoolBase
    {
        TValue Spawn();
        void Despawn(TValue item);
    }

    /// <summary>Settings of a BindMemoryPool binding, read when the pool is first resolved.</summary>
    public class MemoryPoolBinder
    {
        internal int Size;
        internal GameObject Prefab;
        internal string Group;

        /// <summary>Items made up front.</summary>
        public MemoryPoolBinder WithInitialSize(int size)
        {
            Size = size;
            return this;
        }

        /// <summary>The prefab (a GameObject or one of its components) each item is copied from.</summary>
        public MemoryPoolBinder FromComponentInNewPrefab(UnityEngine.Object prefab)
        {
            Prefab = prefab is Component component ? component.gameObject : (GameObject)prefab;
            return this;
        }

        /// <summary>Items go under a new GameObject of this name.</summary>
        public MemoryPoolBinder UnderTransformGroup(string name)
        {
            Group = name;
            return this;
        }
    }

    /// <summary>Pool of prefab copies, kept inactive while free.</summary>
    public class MonoMemoryPool<TValue> : IMemoryPool<TValue> where TValue : Component
    {
        private readonly Stack<TValue> _free = new Stack<TValue>();
        private DiContainer _container;
        private GameObject _prefab;
        private Transform _group;

        internal void Setup(DiContainer container, MemoryPoolBinder settings)
        {
            _container = container;
            _prefab = settings.Prefab ?? throw new InvalidOperationException($"Zenject: no prefab for the pool of {typeof(TValue).FullName}");
            _group = settings.Group == null ? null : new GameObject(settings.Group).transform;
            for (int i = 0; i < settings.Size; i++)
            {
                _free.Push(Make());
            }
        }

        private TValue Make()
        {
            var copy = _container.InstantiatePrefab(_prefab, _group);
            copy.SetActive(false);
            return copy.GetComponent<TValue>();
        }

        /// <summary>Takes a free item, or makes one, and runs OnSpawned.</summary>
        public TValue Spawn()
        {
            var item = _free.Count > 0 ? _free.Pop() : Make();
            OnSpawned(item);
            return item;
        }

        /// <summary>Runs OnDespawned and frees the item.</summary>
        public void Despawn(TValue item)
        {
            if (_free.Contains(item))
            {
                throw new InvalidOperationException($"Zenject: {item.name} was despawned twice");
            }
            OnDespawned(item);
            _free.Push(item);
        }

        protected virtual void OnSpawned(TValue item)
        {
            item.gameObject.SetActive(true);
        }

        protected virtual void OnDespawned(TValue item)
        {
            item.gameObject.SetActive(false);
        }
    }
}
