/*
 * Shows the victory image and the final score when VictorySignal arrives, and reloads the active
 * scene when the restart button is clicked. The signal and button subscriptions are made in Start
 * and removed in OnDestroy, so the panel reacts only from Start until it is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using TMPro;
using Game.Signals;

namespace Game.UI
{
    /// <summary>
    /// Панель победы - показывается при завершении последней волны
    /// Отображает изображение победы и финальный счет с кнопкой рестарта
    /// </summary>
    public class VictoryPanel : MonoBehaviour
    {
        [Header("UI References")]
        [SerializeField] private Image victoryImage;
        [SerializeField] private TextMeshProUGUI finalScoreText;
        [SerializeField] private Button restartButton;

        [Inject] private readonly SignalBus signalBus;

        private void Start()
        {
            // victoryImage must be assigned, since it is used here and in ShowVictoryPanel without
            // a null check.
            victoryImage.gameObject.SetActive(false);

            // Подписываемся на сигнал победы
            signalBus.Subscribe<VictorySignal>(OnVictory);

            // Кнопка рестарта
            if (restartButton != null)
            {
                restartButton.onClick.AddListener(OnRestartClicked);
            }
        }

        private void OnDestroy()
        {
            signalBus.TryUnsubscribe<VictorySignal>(OnVictory);

            if (restartButton != null)
            {
                restartButton.onClick.RemoveListener(OnRestartClicked);
            }
        }

        private void OnVictory(VictorySignal signal)
        {
            ShowVictoryPanel(signal.FinalScore);
        }

        private void ShowVictoryPanel(int finalScore)
        {
            victoryImage.gameObject.SetActive(true);

            if (finalScoreText != null)
            {
                // Only the score is taken from the signal; no other value it carries is shown.
                finalScoreText.text = $"Victory!\n\nFinal Score: {finalScore}";
            }
        }

        private void OnRestartClicked()
        {
            // Перезагружаем сцену
            Time.timeScale = 1f;
            // Time.timeScale is reset first because it persists across scene loads. Reloading by
            // build index rebuilds all of the scene's objects.
            UnityEngine.SceneManagement.SceneManager.LoadScene(
                UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex
            );
        }
    }
}
