using System.Collections;
using UnityEngine;

namespace Utils
{
    /// <summary>
    /// Loops forever, freezing the animator for 0.1 to 0.5 seconds and then letting it run for 1
    /// second before the next freeze.
    /// </summary>
    public class RandomPauseAnimator : MonoBehaviour
    {
        [SerializeField] private Animator _animator;

        /// <summary>
        /// Long freezes of PauseRandomly still running; nothing resumes the animator during one.
        /// </summary>
        private int _longPauses;

        private void Start()
        {
            if (_animator == null)
            {
                // Falls back to an Animator on this object; if there is none, the routine throws
                // on its first speed write.
                _animator = GetComponent<Animator>();
            }

            StartCoroutine(RandomPauseRoutine());
        }

        private IEnumerator RandomPauseRoutine()
        {
            while (true)
            {
                float pauseDuration = Random.Range(0.1f, 0.5f);
                
                // Pause
                _animator.speed = 0;
                yield return new WaitForSeconds(pauseDuration);
                
                // Resume
                _animator.speed = _longPauses > 0 ? 0 : 1;
                
                // Wait a bit before next pause
                yield return new WaitForSeconds(1.0f);
            }
        }

        /// <summary>
        /// Runs alongside the endless loop, which leaves the speed at 0 until the last long freeze
        /// ends.
        /// </summary>
        public void PauseRandomly()
        {
            StartCoroutine(PauseAndResume());
        }

        private IEnumerator PauseAndResume()
        {
            // Longer freeze than the loop's, from 1 to 5 seconds.
            float pauseDuration = Random.Range(1f, 5f);
            
            // Pause
            _longPauses++;
            _animator.speed = 0;
            yield return new WaitForSeconds(pauseDuration);
            
            // Resume
            _longPauses--;
            _animator.speed = _longPauses > 0 ? 0 : 1;
        }
    }
}
