/*
 * Lets a projectile lying on the ground be collected when a PlayerController's collider enters its
 * trigger while this component is enabled. Collection restores one heart, opens the player's
 * per-type projectile animator and hands the type back to PlayerShooting. A DOTween move to that
 * type's fire point then runs alongside a shrink to zero. When the move completes, the Projectile
 * goes back to its pool, or the object is only deactivated if it has none. Initialize must supply
 * the type first, because every per-type lookup uses _typeData.
 */
using Game.Player;
using UnityEngine;
using DG.Tweening;

namespace Game.Weapons
{
    /// <summary>
    /// Компонент для возможности сбора снаряда обратно в руку игрока
    /// </summary>
    public class PickupableProjectile : MonoBehaviour
    {
        private ProjectileTypeData _typeData;
        /// <summary>
        /// Initialize resets this flag, so a reused instance can be collected again.
        /// </summary>
        private bool _isBeingCollected;
        private Transform _targetPoint;
        /// <summary>
        /// Both tweens use this length, so the scale reaches zero as the object arrives.
        /// </summary>
        private const float COLLECTION_DURATION = 0.5f;
        
        public void Initialize(ProjectileTypeData typeData)
        {
            _typeData = typeData;
            _isBeingCollected = false;
        }
        
        private void OnTriggerEnter(Collider other)
        {
            // Prevents a second collection while the return animation is still running. Trigger
            // messages reach disabled scripts too, so a shot in flight is not collected.
            if (_isBeingCollected || !enabled) return;
            
            if (other.TryGetComponent<PlayerController>(out PlayerController player))
            {
                CollectProjectile(player);
            }
        }
        
        private void CollectProjectile(PlayerController player)
        {
            // The flag is set before any other step, so trigger calls during the tween return
            // early.
            _isBeingCollected = true;
            
            // Восстанавливаем 1 сердечко
            player.Health.RestoreHeart();
            // Получаем firePoint для анимации
            PlayerShooting shooting = player.GetComponent<PlayerShooting>();
            
            Animator projectileAnimator = shooting.GetProjectilePlayerSettings(_typeData).projectileAnimator;
            if (projectileAnimator != null)
            {
                projectileAnimator.SetTrigger("Open");
                projectileAnimator.SetBool("IsActive", true);
            }
            // Снаряд возвращается в пул
            if (shooting != null)
            {
                shooting.ReturnProjectile(_typeData);
            }
            
            // The player's own transform is the target when no PlayerShooting is present.
            Transform collectPoint = shooting != null 
                ? shooting.GetFirePoint(_typeData) 
                : player.transform;
                
            // The target position is read once, so the tween does not follow a fire point that
            // moves. InBack eases slightly backwards before speeding in.
            transform.DOMove(collectPoint.position, COLLECTION_DURATION)
                .SetEase(Ease.InBack)
                .OnComplete(() =>
                {
                    Projectile projectile = GetComponent<Projectile>();
                    if (projectile != null)
                    {
                        projectile.ReturnToPool();
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                });
            
            // Уменьшаем масштаб
            transform.DOScale(Vector3.zero, COLLECTION_DURATION)
                .SetEase(Ease.InBack);
        }
    }
}
