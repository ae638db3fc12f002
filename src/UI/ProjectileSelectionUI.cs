/*
 * Builds one icon per projectile type that PlayerShooting reports and labels each with its
 * selection digit. It recolours every icon whenever PlayerShooting reports a selection or
 * availability change. Start resolves the PlayerShooting reference, builds the icons and then
 * subscribes; OnDestroy unsubscribes. Each refresh reads the selected projectile and availability
 * straight from PlayerShooting, so the icons always show its current state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Game.Weapons;
using Game.Player;

namespace Game.UI
{
    /// <summary>
    /// UI компонент для отображения доступных типов снарядов и их состояния
    /// </summary>
    public class ProjectileSelectionUI : MonoBehaviour
    {
        [Header("UI Elements")]
        [SerializeField] private Transform iconContainer;
        [SerializeField] private GameObject iconPrefab;

        [Header("Visual Settings")]
        [SerializeField] private Color selectedColor = Color.white;
        [SerializeField] private Color availableColor = Color.gray;
        [SerializeField] private Color usedColor = new Color(0.3f, 0.3f, 0.3f, 0.5f);
        [SerializeField] private Vector2 iconSize = new Vector2(60f, 60f);
        [SerializeField] private float iconSpacing = 10f;

        /// <summary>
        /// Keyed by projectile data; UpdateAllIcons walks this map, so only types that received an
        /// icon are recoloured.
        /// </summary>
        private Dictionary<ProjectileTypeData, ProjectileIconUI> _iconElements = new Dictionary<ProjectileTypeData, ProjectileIconUI>();
        private List<ProjectileTypeData> _projectileTypes = new List<ProjectileTypeData>();

        [Inject]
        private PlayerShooting playerShooting;

        private void Start()
        {
            // Для MonoBehaviour, созданных в сцене, ищем PlayerShooting
            if (playerShooting == null)
            {
                // Used when injection left the field empty. If no PlayerShooting exists either, no
                // icons are built and no events are subscribed.
                playerShooting = FindObjectOfType<PlayerShooting>();
            }
            
            InitializeUI();
            // Runs after InitializeUI, so the first events find every icon already in the map.
            SubscribeToEvents();
        }

        private void OnDestroy()
        {
            UnsubscribeFromEvents();
        }

        private void InitializeUI()
        {
            _projectileTypes = GetProjectileTypesFromShooting();

            foreach (var projectile in _projectileTypes)
            {
                // Null entries get no icon but still hold a position in the list.
                if (projectile == null) continue;

                // Создаем иконку для каждого типа снаряда
                GameObject iconObject = iconPrefab != null 
                    ? Instantiate(iconPrefab, iconContainer)
                    : CreateDefaultIcon();

                var iconUI = iconObject.GetComponent<ProjectileIconUI>();
                if (iconUI == null)
                {
                    // Icons from a prefab that lacks the component, and the default icon, get one
                    // added here.
                    iconUI = iconObject.AddComponent<ProjectileIconUI>();
                }

                // The label comes from the item's position in the full list, with null entries
                // counted. For types [A, null, C], the icon for C reads "3".
                iconUI.Initialize(projectile, iconSize);
                // Labelled with the digit that selects it, in PlayerShooting's key order.
                iconUI.SetKeyLabel((_projectileTypes.IndexOf(projectile) + 1).ToString());
                _iconElements[projectile] = iconUI;
            }

            UpdateAllIcons();
        }

        private GameObject CreateDefaultIcon()
        {
            var iconObj = new GameObject("ProjectileIcon");
            iconObj.transform.SetParent(iconContainer);

            var image = iconObj.AddComponent<Image>();
            image.color = Color.white;

            // Adding the Image gives the object a RectTransform, which this lookup then sizes.
            var rectTransform = iconObj.GetComponent<RectTransform>();
            rectTransform.sizeDelta = iconSize;

            return iconObj;
        }

        private List<ProjectileTypeData> GetProjectileTypesFromShooting()
        {
            // Получаем доступные типы снарядов из PlayerShooting
            if (playerShooting == null)
            {
                return new List<ProjectileTypeData>();
            }

            return playerShooting.GetAllProjectileTypes();
        }

        private void SubscribeToEvents()
        {
            if (playerShooting != null)
            {
                playerShooting.OnProjectileSelected += OnProjectileSelected;
                playerShooting.OnProjectileAvailabilityChanged += OnProjectileAvailabilityChanged;
            }
        }

        private void UnsubscribeFromEvents()
        {
            if (playerShooting != null)
            {
                playerShooting.OnProjectileSelected -= OnProjectileSelected;
                playerShooting.OnProjectileAvailabilityChanged -= OnProjectileAvailabilityChanged;
            }
        }

        private void OnProjectileSelected(ProjectileTypeData projectileData)
        {
            // Both handlers ignore their arguments and recolour every icon, since a new selection
            // changes two icons at once.
            UpdateAllIcons();
        }

        private void OnProjectileAvailabilityChanged(ProjectileTypeData projectileData, bool isAvailable)
        {
            UpdateAllIcons();
        }

        private void UpdateAllIcons()
        {
            var selectedProjectile = playerShooting != null 
                ? playerShooting.GetSelectedProjectile() 
                : null;

            foreach (var kvp in _iconElements)
            {
                var projectile = kvp.Key;
                var iconUI = kvp.Value;

                bool isSelected = projectile == selectedProjectile;
                // Selection takes priority over availability: a selected but unavailable type
                // still gets selectedColor. Otherwise, available types get availableColor and the
                // rest get usedColor.
                bool isAvailable = playerShooting != null && playerShooting.IsProjectileAvailable(projectile);

                // Определяем цвет в зависимости от состояния
                Color color = isSelected ? selectedColor : (isAvailable ? availableColor : usedColor);

                iconUI.UpdateVisual(color, isSelected);
            }
        }
    }
}
