/*
 * Fires one of five element projectiles. Each type is a single shot that stays unavailable until
 * ReturnProjectile gives it back. Number keys 1–5 pick the type. Fire input shoots at once and,
 * while held, shoots again each time the 0.2 s cooldown ends and CanFire passes. Each shot costs a
 * heart, spawns a pooled projectile along the current aim direction, fires PlayerShotSignal and
 * moves the selection to another available type. Changes to selection and availability are
 * announced through events.
 */
using Game.Signals;
using Game.Weapons;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;
using Zenject;
using System.Linq;

namespace Game.Player
{
    /// <summary>
    /// Links a projectile type to the animator and fire point used when that type is shot. Fire
    /// matches entries by reference.
    /// </summary>
    [Serializable]
    public class ProjectilePlayerSettings
    {
        public ProjectileTypeData projectileTypeData;
        public Animator projectileAnimator;
        public Transform firePoint;
    }
    
    
    public class PlayerShooting : MonoBehaviour
    {
        [Inject] private readonly MouseAiming _mouseAiming;
        [Inject] private readonly SignalBus _signalBus;
        [Inject] private readonly Projectile.Pool _projectilePool;

        [SerializeField] private Transform aimPoint;

        [Header("Projectile Types")]
        [SerializeField] private ProjectileTypeData fireProjectileData;
        [SerializeField] private ProjectileTypeData lightningProjectileData;
        [SerializeField] private ProjectileTypeData poisonProjectileData;
        [SerializeField] private ProjectileTypeData iceProjectileData;
        [SerializeField] private ProjectileTypeData waterProjectileData;

        [Header("References")]
        [SerializeField] private ProjectilePlayerSettings[] projectilePlayerSettings;

        /// <summary>
        /// True means that type's shot is in hand; false means it is out until returned.
        /// </summary>
        private Dictionary<ProjectileTypeData, bool> _availableProjectiles;
        private ProjectileTypeData _selectedProjectile;
        private PlayerHealth _playerHealth;
        private bool _firePressed;
        private float _fireCooldownTimer;
        private const float FIRE_RATE = 5f;

        public event Action<ProjectileTypeData> OnProjectileSelected;
        public event Action<ProjectileTypeData, bool> OnProjectileAvailabilityChanged;

        private void Awake()
        {
            _playerHealth = GetComponent<PlayerHealth>();
            InitializeProjectiles();
        }

        private void Start()
        {
            SelectProjectile(fireProjectileData);
        }

        private void InitializeProjectiles()
        {
            // The initializer throws if any of the five fields is null or two fields hold the same
            // asset, so all five must be assigned and distinct.
            _availableProjectiles = new Dictionary<ProjectileTypeData, bool>
            {
                { fireProjectileData, true },
                { lightningProjectileData, true },
                { poisonProjectileData, true },
                { iceProjectileData, true },
                { waterProjectileData, true }
            };
        }

        private void Update()
        {
            HandleProjectileSelection();
            
            if (_fireCooldownTimer > 0)
            {
                _fireCooldownTimer -= Time.deltaTime;
            }
            
            // Holding fire repeats shots. Each shot marks the selected type unavailable and picks
            // another, so a held button runs through the available types every 0.2 s.
            if (_firePressed && CanFire())
            {
                Fire();
            }
        }

        private void HandleProjectileSelection()
        {
            var keyboard = Keyboard.current;
            if (keyboard == null) return;

            // The else-if chain handles one key per frame, lowest digit first. An unavailable type
            // can still be selected; CanFire then blocks shooting.
            if (keyboard.digit1Key.wasPressedThisFrame && fireProjectileData != null)
            {
                SelectProjectile(fireProjectileData);
            }
            else if (keyboard.digit2Key.wasPressedThisFrame && lightningProjectileData != null)
            {
                SelectProjectile(lightningProjectileData);
            }
            else if (keyboard.digit3Key.wasPressedThisFrame && poisonProjectileData != null)
            {
                SelectProjectile(poisonProjectileData);
            }
            else if (keyboard.digit4Key.wasPressedThisFrame && iceProjectileData != null)
            {
                SelectProjectile(iceProjectileData);
            }
            else if (keyboard.digit5Key.wasPressedThisFrame && waterProjectileData != null)
            {
                SelectProjectile(waterProjectileData);
            }
        }

        private void SelectProjectile(ProjectileTypeData projectileData)
        {
            if (projectileData == null) return;
            
            _selectedProjectile = projectileData;
            OnProjectileSelected?.Invoke(_selectedProjectile);
        }

        private bool CanFire()
        {
            if (_selectedProjectile == null) return false;
            if (_fireCooldownTimer > 0) return false;
            if (!_availableProjectiles.ContainsKey(_selectedProjectile)) return false;
            if (!_availableProjectiles[_selectedProjectile]) return false;
            if (_playerHealth == null || _playerHealth.IsDead) return false;
            // A shot with one heart left is still allowed; it drops the player to zero hearts,
            // which kills it.
            if (_playerHealth.CurrentHearts <= 0) return false;

            return true;
        }

        private void Fire()
        {
            var projectile = projectilePlayerSettings.FirstOrDefault(x => x.projectileTypeData == _selectedProjectile);

            // Without a matching settings entry nothing happens: no heart is spent and the type
            // stays available.
            if (projectile == null) return;
            
            Vector3 spawnPosition = projectile.firePoint.position;
            Vector3 aimDirection = _mouseAiming.AimDirection;

            // The cost goes through TakeDamage, so a shot made during invulnerability costs no
            // heart, and a paid shot starts invulnerability.
            _playerHealth.TakeDamage(1);

            var animator = projectile.projectileAnimator;
            if (animator != null)
            {
                animator.SetTrigger("Close");
                animator.SetBool("IsActive", false);
            }

            var proj = _projectilePool.Spawn();
            proj.transform.position = spawnPosition;
            proj.Initialize(_selectedProjectile, aimDirection);

            _availableProjectiles[_selectedProjectile] = false;
            OnProjectileAvailabilityChanged?.Invoke(_selectedProjectile, false);
            
            // FIRE_RATE 5 gives 1 / 5 = 0.2 s between shots.
            _fireCooldownTimer = 1f / FIRE_RATE;
            
            _signalBus.TryFire(new PlayerShotSignal(spawnPosition, aimDirection));
            
            SelectNextAvailableProjectile();
        }

        private void SelectNextAvailableProjectile()
        {
            // Takes the first available entry in dictionary enumeration order. With none left, the
            // selection becomes null and listeners receive null.
            foreach (var kvp in _availableProjectiles)
            {
                if (kvp.Value)
                {
                    SelectProjectile(kvp.Key);
                    return;
                }
            }
            _selectedProjectile = null;
            OnProjectileSelected?.Invoke(null);
        }

        public void ReturnProjectile(ProjectileTypeData projectileData)
        {
            if (projectileData == null) return;
            if (!_availableProjectiles.ContainsKey(projectileData)) return;
            
            _availableProjectiles[projectileData] = true;
            OnProjectileAvailabilityChanged?.Invoke(projectileData, true);
            
            // A returned type is selected automatically only when nothing is selected, which
            // happens once every type has been spent.
            if (_selectedProjectile == null)
            {
                SelectProjectile(projectileData);
            }
        }

        public ProjectilePlayerSettings GetProjectilePlayerSettings(ProjectileTypeData projectileData)
        {
            return projectilePlayerSettings.FirstOrDefault(x => x.projectileTypeData == projectileData);
        }

        public Transform GetFirePoint(ProjectileTypeData projectileData)
        {
            var settings = projectilePlayerSettings.FirstOrDefault(x => x.projectileTypeData == projectileData);
            return settings?.firePoint;
        }

        public void OnFire(InputAction.CallbackContext context)
        {
            // performed and canceled bracket a press. The immediate shot here lets a tap fire
            // without waiting for Update.
            if (context.performed)
            {
                _firePressed = true;
                if (CanFire())
                {
                    Fire();
                }
            }
            else if (context.canceled)
            {
                _firePressed = false;
            }
        }

        public bool IsProjectileAvailable(ProjectileTypeData data)
        {
            return _availableProjectiles.ContainsKey(data) && _availableProjectiles[data];
        }

        public ProjectileTypeData GetSelectedProjectile()
        {
            return _selectedProjectile;
        }

        public List<ProjectileTypeData> GetAllProjectileTypes()
        {
            // Same order as keys 1 to 5.
            return new List<ProjectileTypeData>
            {
                fireProjectileData,
                lightningProjectileData,
                poisonProjectileData,
                iceProjectileData,
                waterProjectileData
            };
        }
    }
}
