using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Game.Weapons;

namespace Game.UI
{
    /// <summary>
    /// UI элемент для отображения типа снаряда
    /// Компонент для иконки в нижней панели UI
    /// </summary>
    public class ProjectileIconUI : MonoBehaviour
    {
        /// <summary>
        /// Filled by SetupComponents from children named "Icon" and "KeyText" or from new ones.
        /// They stay null if a found child lacks the component, and every setter then skips that
        /// part.
        /// </summary>
        private Image _iconImage;
        private Image _backgroundImage;
        private TextMeshProUGUI _keyText;
        private ProjectileTypeData _data;

        /// <summary>
        /// Инициализировать иконку с данными о снаряде и размером
        /// </summary>
        public void Initialize(ProjectileTypeData data, Vector2 size)
        {
            // data must not be null: UIIcon is read below after the size is already applied.
            _data = data;

            // Установить размер иконки
            RectTransform rectTransform = GetComponent<RectTransform>();
            if (rectTransform != null)
            {
                rectTransform.sizeDelta = size;
            }

            // Создать компоненты для отображения, если их нет
            SetupComponents();

            // Установить иконку
            if (_iconImage != null && data.UIIcon != null)
            {
                _iconImage.sprite = data.UIIcon;
            }
        }

        /// <summary>
        /// Children are looked up by name, so calling Initialize again reuses them instead of
        /// adding duplicates. The background Image sits on this object itself.
        /// </summary>
        private void SetupComponents()
        {
            // Создать фоновое изображение если его нет
            _backgroundImage = GetComponent<Image>();
            if (_backgroundImage == null)
            {
                _backgroundImage = gameObject.AddComponent<Image>();
            }

            // Создать дочернюю иконку если её нет
            Transform iconChild = transform.Find("Icon");
            if (iconChild == null)
            {
                GameObject icon = new GameObject("Icon");
                icon.transform.SetParent(transform, false);
                _iconImage = icon.AddComponent<Image>();

                // Установить анкеры для центрирования
                RectTransform iconRect = icon.GetComponent<RectTransform>();
                // Anchors at 10% and 90% with zero offsets make the icon fill the middle 80% of
                // the slot, e.g. a 100x100 slot gives an 80x80 icon.
                iconRect.anchorMin = new Vector2(0.1f, 0.1f);
                iconRect.anchorMax = new Vector2(0.9f, 0.9f);
                iconRect.offsetMin = Vector2.zero;
                iconRect.offsetMax = Vector2.zero;
            }
            else
            {
                _iconImage = iconChild.GetComponent<Image>();
            }

            // Создать текст для клавиши если его нет
            Transform keyChild = transform.Find("KeyText");
            if (keyChild == null)
            {
                GameObject keyTextObj = new GameObject("KeyText");
                keyTextObj.transform.SetParent(transform, false);
                _keyText = keyTextObj.AddComponent<TextMeshProUGUI>();

                // Позиционер в левом нижнем углу
                RectTransform keyRect = keyTextObj.GetComponent<RectTransform>();
                // With zero offsets the label covers the bottom-left 30% of the slot on each axis.
                keyRect.anchorMin = new Vector2(0f, 0f);
                keyRect.anchorMax = new Vector2(0.3f, 0.3f);
                keyRect.offsetMin = Vector2.zero;
                keyRect.offsetMax = Vector2.zero;

                _keyText.fontSize = 14;
                _keyText.alignment = TextAlignmentOptions.Center;
            }
            else
            {
                _keyText = keyChild.GetComponent<TextMeshProUGUI>();
            }
        }

        /// <summary>
        /// Обновить визуальное состояние (цвет, выделение)
        /// </summary>
        public void UpdateVisual(Color color, bool isSelected)
        {
            // Scale is assigned, not multiplied, so repeated calls never compound: 1.1 when
            // selected, 1 otherwise. Unselected icons draw at 70% alpha.
            if (_backgroundImage != null)
            {
                _backgroundImage.color = color;
            }

            if (_iconImage != null)
            {
                _iconImage.color = isSelected ? Color.white : new Color(1, 1, 1, 0.7f);
            }

            // Добавить подсветку при выделении
            transform.localScale = isSelected ? Vector3.one * 1.1f : Vector3.one;
        }

        /// <summary>
        /// Установить текст метки (клавиша 1-5)
        /// </summary>
        public void SetKeyLabel(string key)
        {
            // Before Initialize the label field is null and the text is dropped.
            if (_keyText != null)
            {
                _keyText.text = key;
            }
        }
    }
}
