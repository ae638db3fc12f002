/*
 * Shows a sequence of comic sprites one at a time with time paused, moving on with each press of
 * the next button and closing itself after the last image. Start opens it, or closes it at once
 * when no sprites are assigned. Closing sets Time.timeScale back to 1, removes the button listener
 * and deactivates the object.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    public class ComicPanel : MonoBehaviour
    {
        [Header("Comic Settings")]
        [SerializeField] private Sprite[] comicImages;

        [Header("UI References")]
        [SerializeField] private Image displayImage;
        [SerializeField] private Button nextButton;

        private int _currentImageIndex;
        private bool _comicActive;

        private void Start()
        {
            if (comicImages == null || comicImages.Length == 0)
            {
                Debug.LogWarning("[ComicPanel] No comic images assigned. Skipping comic.");
                CloseComic();
                return;
            }

            ShowComic();
        }

        private void ShowComic()
        {
            _comicActive = true;
            _currentImageIndex = 0;
            
            // Freezes scaled time, so gameplay waits until CloseComic sets it back to 1.
            Time.timeScale = 0f;
            gameObject.SetActive(true);

            if (nextButton != null)
            {
                // Removed again in CloseComic and in OnDestroy, so the handler is not left
                // attached to the button.
                nextButton.onClick.AddListener(OnNextButtonClicked);
            }

            ShowCurrentImage();
        }

        private void ShowCurrentImage()
        {
            if (_currentImageIndex < comicImages.Length && displayImage != null)
            {
                displayImage.sprite = comicImages[_currentImageIndex];
            }
        }

        private void OnNextButtonClicked()
        {
            ShowNextImage();
        }

        private void ShowNextImage()
        {
            // With three sprites, the clicks move the index 0→1→2, and the third click makes it 3,
            // which closes the comic.
            _currentImageIndex++;

            if (_currentImageIndex >= comicImages.Length)
            {
                CloseComic();
            }
            else
            {
                ShowCurrentImage();
            }
        }

        public void CloseComic()
        {
            _comicActive = false;
            
            Time.timeScale = 1f;
            
            if (nextButton != null)
            {
                nextButton.onClick.RemoveListener(OnNextButtonClicked);
            }

            gameObject.SetActive(false);
        }

        private void OnDestroy()
        {
            if (nextButton != null)
            {
                nextButton.onClick.RemoveListener(OnNextButtonClicked);
            }
        }
    }
}
