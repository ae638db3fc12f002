using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    /// <summary>
    /// UI component for displaying player health as hearts (♥).
    /// Manages heart icon states and plays shake animation on damage.
    /// </summary>
    public class HeartHealthDisplay : MonoBehaviour
    {
        [Header("Heart Settings")]
        [SerializeField] private int maxHearts = 5;
        [Tooltip("Перетащите сюда все объекты сердечек, которые уже есть на сцене")]
        [SerializeField] private Image[] heartImagesArray;

        [Header("Animation Settings")]
        [SerializeField] private float shakeDuration = 0.3f;
        [SerializeField] private float shakeStrength = 10f;
        [SerializeField] private int shakeVibrato = 10;
        [SerializeField] private float fadeOutDuration = 0.3f;

        private List<Image> _heartImages = new List<Image>();
        private int _currentHearts;
        private int _previousHearts;
        private Dictionary<Image, Sequence> _activeAnimations = new Dictionary<Image, Sequence>();

        private void Awake()
        {
            InitializeHearts();
        }
        
        /// <summary>
        /// Initializes heart display using pre-assigned heart images.
        /// </summary>
        private void InitializeHearts()
        {
            _heartImages.Clear();
            
            if (heartImagesArray == null || heartImagesArray.Length == 0)
            {
                Debug.LogError("[HeartHealthDisplay] No heart images assigned! Please assign heart images in the inspector.");
                return;
            }
            
            // Добавляем все назначенные сердечки в список
            _heartImages.AddRange(heartImagesArray);
            
            // Ограничиваем maxHearts количеством доступных сердечек
            maxHearts = Mathf.Min(maxHearts, _heartImages.Count);

            // Показываем все сердечки
            foreach (var heart in _heartImages)
            {
                if (heart != null)
                {
                    heart.gameObject.SetActive(true);
                    heart.color = Color.white;
                }
            }

            // The display starts full; the real value arrives with the first SetHealth call.
            _currentHearts = maxHearts;
            _previousHearts = maxHearts;
        }
        
        /// <summary>
        /// Sets the current health values and updates heart display.
        /// </summary>
        /// <param name="current">Current health value.</param>
        /// <param name="max">Maximum health value.</param>
        public void SetHealth(int current, int max)
        {
            _previousHearts = _currentHearts;
            // The max argument is used only for clamping; the hidden range still follows the
            // stored maxHearts.
            _currentHearts = Mathf.Clamp(current, 0, max);

            // Only a decrease triggers an animation; gains just re-enable hearts.
            bool lostHeart = _currentHearts < _previousHearts;
            int heartToShakeIndex = -1;

            if (lostHeart)
            {
                // The heart to shake is the one at the index of the new currentHearts value
                heartToShakeIndex = _currentHearts;
            }

            // Update heart visibility and states
            for (int i = 0; i < _heartImages.Count; i++)
            {
                if (_heartImages[i] == null)
                    continue;

                if (i < _currentHearts)
                {
                    // A heart regained during its loss animation ends it first (hidden, reset).
                    if (_activeAnimations.TryGetValue(_heartImages[i], out Sequence runningLoss))
                    {
                        runningLoss.Kill(true);
                    }

                    // Show filled heart (white)
                    if (!_heartImages[i].gameObject.activeSelf)
                    {
                        _heartImages[i].gameObject.SetActive(true);
                        _heartImages[i].color = Color.white;
                    }
                }
                else if (i < maxHearts)
                {
                    // Hide empty heart (instead of showing red)
                    // Только если сердечко активно и находится в пределах maxHearts
                    if (i == heartToShakeIndex && lostHeart)
                    {
                        // Animate the heart that was lost
                        if (_heartImages[i].gameObject.activeSelf)
                        {
                            AnimateHeartLoss(_heartImages[i]);
                        }
                    }
                    else if (_heartImages[i].gameObject.activeSelf)
                    {
                        // Просто скрываем пустое сердечко без анимации
                        _heartImages[i].gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Сердечки за пределами maxHearts всегда скрыты
                    _heartImages[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Sets the maximum number of hearts and reinitializes the display.
        /// </summary>
        /// <param name="max">New maximum number of hearts.</param>
        public void SetMaxHearts(int max)
        {
            if (max != maxHearts)
            {
                // Reinitialization shows every heart again and resets the count to full, so running
                // loss animations end first (hidden, reset) instead of hiding a heart afterwards.
                foreach (Sequence runningLoss in new List<Sequence>(_activeAnimations.Values))
                {
                    runningLoss.Kill(true);
                }
                maxHearts = max;
                InitializeHearts();
            }
        }

        /// <summary>
        /// Plays shake animation on a heart image and fades it out.
        /// </summary>
        /// <param name="heartImage">Heart image to animate.</param>
        private void AnimateHeartLoss(Image heartImage)
        {
            if (heartImage == null)
                return;

            // Если для этого изображения уже есть активная анимация - останавливаем её
            // Completed, so the shake's offset is gone before the position is stored; the heart
            // is then shown again for its new animation.
            if (_activeAnimations.TryGetValue(heartImage, out Sequence existingSequence))
            {
                existingSequence.Kill(true);
                _activeAnimations.Remove(heartImage);
                heartImage.gameObject.SetActive(true);
            }

            // Store original position
            Vector2 originalPosition = heartImage.rectTransform.anchoredPosition;

            // Create sequence: shake then fade
            Sequence sequence = DOTween.Sequence();
            // Shake and fade are joined so they run in parallel, lasting the longer of the two
            // durations.
            sequence.Join(heartImage.rectTransform.DOShakeAnchorPos(
                shakeDuration, 
                shakeStrength, 
                shakeVibrato,
                90f,
                false,
                false));
            
            sequence.Join(heartImage.DOFade(0f, fadeOutDuration));
            
            // Hide the heart when animation completes
            sequence.OnComplete(() =>
            {
                if (heartImage != null)
                {
                    // Hide the heart instead of changing color
                    heartImage.gameObject.SetActive(false);
                    // Reset position and color (in case we want to show it again later)
                    heartImage.rectTransform.anchoredPosition = originalPosition;
                    heartImage.color = Color.white;
                }
                _activeAnimations.Remove(heartImage);
            });

            // Сохраняем ссылку на анимацию
            _activeAnimations[heartImage] = sequence;
        }
        
        /// <summary>
        /// Stops all active animations.
        /// </summary>
        private void OnDestroy()
        {
            // Останавливаем все активные анимации при уничтожении объекта
            foreach (var animation in _activeAnimations.Values)
            {
                // Killing the sequences prevents callbacks on images that are being destroyed with
                // this object.
                animation?.Kill();
            }
            _activeAnimations.Clear();
        }
    }
}
