using System.Collections.Generic;
using UnityEngine;
using Zenject;
using Game.Systems;
using Game.Systems.StatusEffects;
using Game.Player;

namespace Game.Weapons
{
    /// <summary>
    /// Projectile logic with Trigger-based hit detection and Physical Collider for ground impact
    /// </summary>
    [RequireComponent(typeof(Rigidbody))]
    public class Projectile : MonoBehaviour
    {
        [Header("Visual Components")]
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private TrailRenderer trailRenderer;
        [SerializeField] private Transform visualEffectParent;
        
        [Header("Collision Components")]
        [Tooltip("Физический коллайдер для столкновения с землей (не trigger)")]
        [SerializeField] private Collider physicsCollider;
        
        // Cached components
        private Rigidbody _rb;
        private ProjectileTypeData _typeData;
        private float _lifeTimer;
        private const float FLIGHT_TIME = 3f;
        private bool _hasExpired;
        private GameObject _currentEffect;
        
        /// <summary>
        /// Tracked per collider, so an enemy with several colliders can be hit once for each.
        /// </summary>
        private HashSet<Collider> _hitTargets = new HashSet<Collider>();
        private PickupableProjectile _pickupable;
        
        private void Awake()
        {
            _rb = GetComponent<Rigidbody>();
            
            // Create pickupable component if it doesn't exist
            if (_pickupable == null)
            {
                // Added once per instance and kept across pool reuse; it stays disabled until the
                // shot expires.
                _pickupable = gameObject.AddComponent<PickupableProjectile>();
                _pickupable.enabled = false; // Inactive during flight
            }
            
            // Physical collider should be disabled during flight
            if (physicsCollider != null)
            {
                physicsCollider.enabled = false;
            }
        }
        
        private void Update()
        {
            if (_hasExpired) return;
            
            _lifeTimer += Time.deltaTime;
            
            // Check if flight time expired
            if (_lifeTimer >= FLIGHT_TIME)
            {
                ExpireProjectile();
            }
        }
        
        /// <summary>
        /// Initialize projectile with type data and direction
        /// </summary>
        public void Initialize(ProjectileTypeData typeData, Vector3 direction)
        {
            _typeData = typeData;
            _lifeTimer = 0f;
            _hasExpired = false;
            _hitTargets.Clear(); // Clear hit targets for new shot
            
            // Apply initial velocity
            if (_rb != null)
            {
                // VelocityChange adds to the current velocity, so this depends on ReturnToPool
                // zeroing it before the instance is reused.
                _rb.AddForce(direction * _typeData.ProjectileSpeed, ForceMode.VelocityChange);
                _rb.useGravity = false; // No gravity during flight
            }
            
            // Ensure physical collider is disabled during flight
            if (physicsCollider != null)
            {
                physicsCollider.enabled = false;
            }
            
            SetupVisuals();
            
            // Disable pickup during flight
            if (_pickupable != null)
            {
                _pickupable.enabled = false;
            }
        }
        
        /// <summary>
        /// Setup visual components from type data
        /// </summary>
        private void SetupVisuals()
        {
            // Update sprite
            if (spriteRenderer != null && _typeData.ProjectileSprite != null)
            {
                spriteRenderer.sprite = _typeData.ProjectileSprite;
            }
            
            // Update trail
            if (trailRenderer != null)
            {
                trailRenderer.startColor = _typeData.TrailColor;
                trailRenderer.endColor = new Color(_typeData.TrailColor.r, _typeData.TrailColor.g, _typeData.TrailColor.b, 0);
            }
            
            // Setup particle effect
            if (_currentEffect != null)
            {
                // A leftover effect from the previous use is destroyed before a new one is made.
                Destroy(_currentEffect);
            }
            
            if (_typeData.FlightEffectPrefab != null && visualEffectParent != null)
            {
                _currentEffect = Instantiate(_typeData.FlightEffectPrefab, visualEffectParent);
            }
        }
        
        /// <summary>
        /// Hit detection via Trigger (for enemies)
        /// </summary>
        private void OnTriggerEnter(Collider other)
        {
            // Once grounded, the shot deals no damage; the trigger only serves for pickup.
            if (_hasExpired) return;
            
            // Skip if already hit this target
            if (_hitTargets.Contains(other))
                return;
                
            // Ignore collisions with Player
            if (other.CompareTag("Player"))
                return;
            
            // Add to hit targets
            _hitTargets.Add(other);
            
            // Apply hit effect (squash & stretch)
            ApplyHitEffect(other.gameObject);
            
            if (other.TryGetComponent<IDamageable>(out var damageable))
            {
                damageable.TakeDamage(_typeData.BaseDamage);
            }
            
            // Apply status effect
            if (other.TryGetComponent<StatusEffectManager>(out var statusManager))
            {
                // Base damage is passed as the effect's strength along with the effect type.
                statusManager.ApplyEffect(_typeData.EffectType, _typeData.BaseDamage);
            }
            else
            {
                // Add status manager if missing
                var newManager = other.gameObject.AddComponent<StatusEffectManager>();
                newManager.ApplyEffect(_typeData.EffectType, _typeData.BaseDamage);
            }
            
            // Projectile does NOT expire - passes through enemy
        }
        
        /// <summary>
        /// Apply hit squash & stretch effect to target
        /// </summary>
        private void ApplyHitEffect(GameObject target)
        {
            if (target.TryGetComponent<HitEffectController>(out var hitEffect))
            {
                hitEffect.PlayHitEffect();
            }
            else
            {
                // Add hit effect controller if missing
                var newController = target.AddComponent<HitEffectController>();
                newController.PlayHitEffect();
            }
        }
        
        /// <summary>
        /// Expire projectile due to lifetime and activate pickup
        /// </summary>
        private void ExpireProjectile()
        {
            _hasExpired = true;
            
            // Stop movement
            if (_rb != null)
            {
                // Horizontal motion stops and gravity takes over, so the shot drops where it is.
                _rb.linearVelocity = Vector3.zero;
                _rb.useGravity = true; // Let it fall to the ground
            }
            
            // Enable physical collider for ground detection
            if (physicsCollider != null)
            {
                // The solid collider is turned on only now, so the shot doesn't bounce off the
                // ground in flight.
                physicsCollider.enabled = true;
            }
            
            // Destroy visual effect
            if (_currentEffect != null)
            {
                Destroy(_currentEffect);
            }
            
            // Activate pickup component
            if (_pickupable != null)
            {
                _pickupable.Initialize(_typeData);
                // Initialized before enabling so the first pickup has the type data.
                _pickupable.enabled = true;
            }
        }
        
        /// <summary>
        /// Return projectile to pool when collected
        /// </summary>
        public void ReturnToPool()
        {
            // Reset physics properties
            if (_rb != null)
            {
                // Velocity is zeroed so the next AddForce starts from rest.
                _rb.linearVelocity = Vector3.zero;
                _rb.useGravity = false;
            }
            
            // Disable physical collider
            if (physicsCollider != null)
            {
                physicsCollider.enabled = false;
            }
            
            // Destroy visual effect
            if (_currentEffect != null)
            {
                Destroy(_currentEffect);
            }
            
            // Reset state but keep visuals until next Initialize
            _hasExpired = false;
            _hitTargets.Clear();
            
            // Disable pickup component
            if (_pickupable != null)
            {
                _pickupable.enabled = false;
            }
            
            // Just deactivate - don't reset visuals yet, they'll be updated in Initialize
            // This prevents visual flickering when projectile is returned to pool
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Zenject pool; on despawn it runs ReturnToPool, which also deactivates the object.
        /// </summary>
        public class Pool: MonoMemoryPool<Projectile>
        {
            protected override void OnDespawned(Projectile item)
            {
                item.ReturnToPool();
                base.OnDespawned(item);
            }

            protected override void OnSpawned(Projectile item)
            {
                // Activated on spawn; the caller still has to call Initialize, or the shot keeps
                // the previous state and moves at zero speed.
                item.gameObject.SetActive(true);
                base.OnSpawned(item);
            }
        }
        
    }
}
