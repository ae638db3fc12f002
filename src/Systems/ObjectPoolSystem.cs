using System;
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Game.Systems
{
    /// <summary>
    /// Система пулинга объектов для оптимизации производительности
    /// </summary>
    public class ObjectPoolSystem
    {
        /// <summary>
        /// One pool per exact type. Registering the same type again replaces the earlier pool.
        /// </summary>
        private readonly Dictionary<Type, IMemoryPoolBase> pools = new Dictionary<Type, IMemoryPoolBase>();

        /// <summary>
        /// Регистрирует пул для определенного типа
        /// </summary>
        public void RegisterPool<T>(IMemoryPoolBase pool)
        {
            pools[typeof(T)] = pool;
        }

        /// <summary>
        /// Получает объект из пула
        /// </summary>
        public T Spawn<T>() where T : class
        {
            if (pools.TryGetValue(typeof(T), out var pool))
            {
                // The registered pool must implement IMemoryPool<T>, or the cast throws. An
                // unregistered type logs an error and returns null, so callers must handle null.
                return ((IMemoryPool<T>)pool).Spawn();
            }

            Debug.LogError($"Pool for type {typeof(T)} not found!");
            return null;
        }

        /// <summary>
        /// Возвращает объект в пул
        /// </summary>
        public void Despawn<T>(T item) where T : class
        {
            // The registered pool must implement IMemoryPool<T>. With no pool, the item is only
            // logged and stays as it is.
            if (pools.TryGetValue(typeof(T), out var pool))
            {
                ((IMemoryPool<T>)pool).Despawn(item);
            }
            else
            {
                Debug.LogError($"Pool for type {typeof(T)} not found!");
            }
        }

        /// <summary>
        /// Проверяет, существует ли пул для типа
        /// </summary>
        public bool HasPool<T>()
        {
            return pools.ContainsKey(typeof(T));
        }
    }
}
