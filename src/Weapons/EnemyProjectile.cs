/*
 * Enemy shot that moves in a straight line by setting its transform, hits through trigger contacts
 * and is recycled through a static queue. Pool.Initialize must run first: it stores the prefab and
 * container, creates a container object if none is given, and pre-warms 20 inactive copies. Spawn
 * dequeues a copy, adding one when the queue is empty, then places it, calls Initialize and
 * activates it. Return deactivates the shot, resets it and enqueues it again. The pool state is
 * static, so all EnemyProjectile instances share it, and Clear destroys only shots that are
 * sitting in the queue.
 */
using System.Collections.Generic;
using UnityEngine;
using Game.Systems;

namespace Game.Weapons
{
    /// <summary>
    /// Snjaryad, vystrelennyi vragom. Nevozvrashchaetsia igroku.
    /// </summary>
    [RequireComponent(typeof(Rigidbody), typeof(Collider))]
    public class EnemyProjectile : MonoBehaviour
    {
        [Header("Visual Components")]
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private TrailRenderer trailRenderer;
        
        // Cached components
        private float _damage;
        private float _speed;
        private Vector3 _direction;
        private Rigidbody _rb;
        private Collider _collider;
        private float _lifetime;
        /// <summary>
        /// At 60 frames per second this is about 300 frames before the shot recycles itself.
        /// </summary>
        private const float MAX_LIFETIME = 5f;
        /// <summary>
        /// The number of inactive copies that Pool.Initialize creates up front.
        /// </summary>
        private const int INITIAL_POOL_SIZE = 20;
        
        private void Awake()
        {
            _rb = GetComponent<Rigidbody>();
            _collider = GetComponent<Collider>();
            
            // Setup for trigger detection
            if (_rb != null)
            {
                // A kinematic body is not moved by physics, because Update moves the transform.
                // The Rigidbody still lets trigger events fire.
                _rb.isKinematic = true;
                _rb.useGravity = false;
            }
            
            if (_collider != null)
            {
                // As a trigger, the shot reports contacts without bouncing off them.
                _collider.isTrigger = true;
            }
        }
        
        /// <summary>
        /// Initialize projectile with direction and stats
        /// </summary>
        public void Initialize(Vector3 direction, float damage, float speed)
        {
            // Normalising makes _speed mean units per second whatever the input length. A zero
            // direction stays zero, so the shot hovers until its lifetime ends.
            _direction = direction.normalized;
            _damage = damage;
            _speed = speed;
            _lifetime = 0f;
            
            // Reset trail
            if (trailRenderer != null)
            {
                // Spawn sets the position before this call, so clearing here stops the trail from
                // streaking from the shot's previous location.
                trailRenderer.Clear();
            }
        }
        
        private void Update()
        {
            // This counts scaled time, so the lifetime stretches when timeScale is lowered.
            _lifetime += Time.deltaTime;
            
            // Check lifetime
            if (_lifetime >= MAX_LIFETIME)
            {
                ReturnToPool();
                return;
            }
            
            // Move projectile
            transform.position += _direction * _speed * Time.deltaTime;
        }
        
        private void OnTriggerEnter(Collider other)
        {
            // Ignore collisions with Enemy layer
            if (other.CompareTag("Enemy") || other.CompareTag("EnemyProjectile"))
                return;
            
            var damageable = other.GetComponent<IDamageable>();
            
            if (damageable != null)
            {
                // Damage is applied before recycling, while _damage still holds the value given to
                // Initialize.
                damageable.TakeDamage(_damage);
            }
            
            // Apply hit effect
            ApplyHitEffect(other.gameObject);
            
            ReturnToPool();
        }
        
        private void ApplyHitEffect(GameObject target)
        {
            var hitEffect = target.GetComponent<HitEffectController>();
            
            if (hitEffect == null)
            {
                // A controller is added on the first hit, so later hits on the same target reuse
                // it.
                hitEffect = target.AddComponent<HitEffectController>();
            }
            
            hitEffect.PlayHitEffect();
        }
        
        private void ReturnToPool()
        {
            // Every exit path goes through the shared static pool.
            Pool.Return(this);
        }
        
        /// <summary>
        /// Set visual appearance (use same style as player projectiles)
        /// </summary>
        public void SetVisuals(Sprite sprite, Color trailColor)
        {
            if (spriteRenderer != null && sprite != null)
            {
                spriteRenderer.sprite = sprite;
            }
            
            if (trailRenderer != null)
            {
                trailRenderer.startColor = trailColor;
                // The trail fades to fully transparent in the same hue.
                trailRenderer.endColor = new Color(trailColor.r, trailColor.g, trailColor.b, 0f);
            }
        }
        
        // Pool management
        private static Queue<EnemyProjectile> _pool = new Queue<EnemyProjectile>();
        /// <summary>
        /// Set by Pool.Initialize; until then, CreateNewProjectile refuses to create copies.
        /// </summary>
        private static EnemyProjectile _poolPrefab;
        private static Transform _poolContainer;
        
        public static class Pool
        {
            public static void Initialize(EnemyProjectile prefab, Transform container = null)
            {
                _poolPrefab = prefab;
                _poolContainer = container;
                
                if (_poolContainer == null)
                {
                    // The container is created at the scene root when the caller supplies none.
                    GameObject poolContainerObj = new GameObject("EnemyProjectilePool");
                    _poolContainer = poolContainerObj.transform;
                }
                
                // Pre-warm pool
                for (int i = 0; i < INITIAL_POOL_SIZE; i++)
                {
                    CreateNewProjectile();
                }
            }
            
            private static EnemyProjectile CreateNewProjectile()
            {
                if (_poolPrefab == null)
                {
                    Debug.LogError("[EnemyProjectile.Pool] Prefab not initialized!");
                    // Nothing is enqueued in this case.
                    return null;
                }
                
                // Each copy starts inactive under the container and waits in the queue.
                var projectile = Instantiate(_poolPrefab, _poolContainer);
                projectile.gameObject.SetActive(false);
                _pool.Enqueue(projectile);
                return projectile;
            }
            
            public static EnemyProjectile Spawn(
                Vector3 position,
                Vector3 direction,
                float damage,
                float speed)
            {
                if (_pool.Count == 0)
                {
                    // The queue grows one copy at a time, only when it is empty.
                    CreateNewProjectile();
                }
                
                var projectile = _pool.Dequeue();
                projectile.transform.position = position;
                projectile.Initialize(direction, damage, speed);
                // Activation comes last, so Update and triggers first run with the new state.
                projectile.gameObject.SetActive(true);
                
                return projectile;
            }
            
            public static void Return(EnemyProjectile projectile)
            {
                if (projectile == null)
                    return;
                    
                // Deactivating first stops further Update and trigger calls before the state is
                // cleared.
                projectile.gameObject.SetActive(false);
                projectile.ResetProjectile();
                _pool.Enqueue(projectile);
            }
            
            public static void Clear()
            {
                while (_pool.Count > 0)
                {
                    var projectile = _pool.Dequeue();
                    if (projectile != null)
                    {
                        // Destroy takes effect at the end of the frame. Shots that are still
                        // active are not in the queue and survive.
                        Destroy(projectile.gameObject);
                    }
                }
            }
        }
        
        /// <summary>
        /// Zeroes the motion and damage values, so a queued shot carries no values from its last
        /// flight.
        /// </summary>
        private void ResetProjectile()
        {
            _lifetime = 0f;
            _damage = 0f;
            _speed = 0f;
            _direction = Vector3.zero;
            
            if (trailRenderer != null)
            {
                trailRenderer.Clear();
            }
        }
    }
}
