using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    /// <summary>
    /// Simple health bar UI component
    /// </summary>
    public class HealthBar : MonoBehaviour
    {
        [SerializeField] private float lerpSpeed = 5f;
        
        private Slider slider;
        private float targetFillAmount = 1f;
        private float currentFillAmount = 1f;
        
        private void Awake()
        {
            slider = GetComponent<Slider>();
            if (slider != null)
            {
                slider.minValue = 0f;
                slider.maxValue = 1f;
                slider.value = currentFillAmount;
            }
        }
        
        private void Update()
        {
            // Smooth transition between health values
            if (Mathf.Abs(currentFillAmount - targetFillAmount) > 0.01f)
            {
                // An exponential ease: each frame it covers lerpSpeed times deltaTime of the
                // remaining gap, e.g. 5 × 0.016 ≈ 8 %.
                currentFillAmount = Mathf.Lerp(currentFillAmount, targetFillAmount, lerpSpeed * Time.deltaTime);
                UpdateSlider();
            }
        }
        
        /// <summary>
        /// Sets the current health with smooth transition.
        /// </summary>
        /// <param name="current">Current health value.</param>
        /// <param name="max">Maximum health value.</param>
        public void SetHealth(float current, float max)
        {
            // A max of zero or less shows empty; the ratio is clamped so overheal never overfills,
            // e.g. 3 of 5 gives 0.6.
            targetFillAmount = max > 0 ? Mathf.Clamp01(current / max) : 0f;
        }
        
        /// <summary>
        /// Sets the current health immediately without transition.
        /// </summary>
        /// <param name="current">Current health value.</param>
        /// <param name="max">Maximum health value.</param>
        public void SetHealthImmediate(float current, float max)
        {
            targetFillAmount = max > 0 ? Mathf.Clamp01(current / max) : 0f;
            // Snapping current to target also stops the Update easing.
            currentFillAmount = targetFillAmount;
            UpdateSlider();
        }
        
        private void UpdateSlider()
        {
            if (slider != null)
            {
                slider.value = currentFillAmount;
            }
        }
    }
}
