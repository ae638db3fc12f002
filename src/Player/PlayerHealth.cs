/*
 * Tracks the player's hearts, with a short invulnerability window after each hit and timed
 * regeneration of one heart at a time. Every change is announced through OnHealthChanged with
 * current and maximum hearts. Reaching zero raises OnDied and fires a PlayerDeathSignal on the
 * signal bus. Max hearts and timer lengths come from the injected settings in PostInject. Until it
 * runs, max hearts stays 0 and nothing regenerates.
 */
using UnityEngine;
using Game.Systems;
using Zenject;
using System;
using Game.Signals;

namespace Game.Player
{
    public class PlayerHealth : MonoBehaviour, IDamageable
    {
        [Inject] private readonly SignalBus _signalBus;
        [Inject] private readonly PlayerSettings _settings;

        private int _currentHearts;
        private int _maxHearts;
        private float _invulnerabilityTimer;
        private float _regenerationTimer;
        private bool _isInvulnerable;
        private bool _isDead;

        public int CurrentHearts => _currentHearts;
        public int MaxHearts => _maxHearts;
        public bool IsInvulnerable => _isInvulnerable;
        public bool IsDead => _isDead;
        
        public event Action<int, int> OnHealthChanged;
        public event Action OnDied;

        /// <summary>
        /// Runs after injection fills the fields, so the settings can be read here.
        /// </summary>
        [Inject]
        public void PostInject()
        {
            _maxHearts = _settings.MaxHearts;
            _currentHearts = _maxHearts;
            _regenerationTimer = _settings.HeartRegenerationInterval;
            OnHealthChanged?.Invoke(_currentHearts, _maxHearts);
        }

        private void Update()
        {
            if (_isDead) return;

            if (_isInvulnerable)
            {
                _invulnerabilityTimer -= Time.deltaTime;
                if (_invulnerabilityTimer <= 0f)
                {
                    _isInvulnerable = false;
                }
            }

            // Regeneration counts down only while below max. With a 10 s interval, a lost heart
            // returns 10 s after the last hit, because TakeDamage resets the timer.
            if (_currentHearts < _maxHearts)
            {
                _regenerationTimer -= Time.deltaTime;
                if (_regenerationTimer <= 0f)
                {
                    RegenerateHeart();
                    _regenerationTimer = _settings.HeartRegenerationInterval;
                }
            }
        }

        public void TakeDamage(float damage)
        {
            if (_isInvulnerable || _isDead) return;

            // Each accepted hit removes exactly one heart; the damage amount is not used.
            _currentHearts = Mathf.Max(0, _currentHearts - 1);
            OnHealthChanged?.Invoke(_currentHearts, _maxHearts);

            if (_currentHearts <= 0)
            {
                Die();
            }
            else
            {
                StartInvulnerability();
                _regenerationTimer = _settings.HeartRegenerationInterval;
            }
        }

        private void RegenerateHeart()
        {
            if (_isDead) return;

            
            _currentHearts = Mathf.Min(_maxHearts, _currentHearts + 1);
            OnHealthChanged?.Invoke(_currentHearts, _maxHearts);
        }

        public void RestoreHeart()
        {
            if (_isDead) return;

            _currentHearts = Mathf.Min(_maxHearts, _currentHearts + 1);
            OnHealthChanged?.Invoke(_currentHearts, _maxHearts);
        }

        /// <summary>
        /// Clears death and refills hearts, but leaves any running invulnerability as it is.
        /// </summary>
        public void ResetHealth()
        {
            _currentHearts = _maxHearts;
            _isDead = false;
            _regenerationTimer = _settings.HeartRegenerationInterval;
            OnHealthChanged?.Invoke(_currentHearts, _maxHearts);
        }

        private void Die()
        {
            _isDead = true;
            OnDied?.Invoke();
            _signalBus.Fire<PlayerDeathSignal>();
        }

        private void StartInvulnerability()
        {
            _isInvulnerable = true;
            _invulnerabilityTimer = _settings.InvulnerabilityTime;
        }

        /// <summary>
        /// Re-enabling a dead player revives it through ResetHealth.
        /// </summary>
        private void OnEnable()
        {
            if (_isDead)
            {
                ResetHealth();
            }
        }
    }
}
