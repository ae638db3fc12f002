/*
 * Binds the installer's serialized settings, the player's components found in the hierarchy, the
 * main camera with a MouseWorldPosition built on the ground mask, a pool of 10 player projectiles
 * and the signals, then adds the game systems in a fixed order. Update forwards each frame's delta
 * time to the injected GameManager.
 */
using UnityEngine;
using Zenject;
using Game.Enemies;
using Game.Player;
using Game.Signals;
using Game.Utils;
using Game.Weapons;

namespace Game.Systems
{
    /// <summary>
    /// Binds the scene's settings, player, camera, pools, signals and game systems, and runs the
    /// game clock.
    /// </summary>
    public class GameInstaller : MonoInstaller
    {
        [Header("Settings")]
        [SerializeField] private PlayerSettings playerSettings;
        [SerializeField] private WaveSettings waveSettings;
        [SerializeField] private RangedEnemySettings rangedEnemySettings;
        [SerializeField] private MobileBossSettings mobileBossSettings;

        [Header("Prefabs")]
        [SerializeField] private Projectile projectilePrefab;
        [SerializeField] private EnemyProjectile enemyProjectilePrefab;
        [SerializeField] private GameObject fallbackEnemyPrefab;

        [Header("Aiming")]
        [SerializeField] private LayerMask groundLayers;

        /// <summary>
        /// Filled by injection, so it is only usable once the bindings have resolved.
        /// </summary>
        [Inject] private readonly GameManager gameManager;

        public override void InstallBindings()
        {
            // The signal bus and every signal are declared before any system that fires them is
            // bound.
            SignalBusInstaller.Install(Container);
            Container.DeclareSignal<EnemyDeathSignal>();
            Container.DeclareSignal<PlayerDeathSignal>();
            Container.DeclareSignal<PlayerShotSignal>();
            Container.DeclareSignal<VictorySignal>();
            Container.DeclareSignal<WaveStartSignal>();
            Container.DeclareSignal<WaveEndSignal>();
            Container.DeclareSignal<GameOverSignal>();

            Container.BindInstance(playerSettings);
            Container.BindInstance(waveSettings);
            Container.BindInstance(rangedEnemySettings);
            Container.BindInstance(mobileBossSettings);

            // Each of these binds the single component of that type found in the scene's
            // hierarchy.
            Container.Bind<PlayerController>().FromComponentInHierarchy().AsSingle();
            Container.Bind<PlayerMovement>().FromComponentInHierarchy().AsSingle();
            Container.Bind<PlayerHealth>().FromComponentInHierarchy().AsSingle();
            Container.Bind<PlayerShooting>().FromComponentInHierarchy().AsSingle();
            Container.Bind<MouseAiming>().FromComponentInHierarchy().AsSingle();

            Camera mainCamera = Camera.main;
            Container.BindInstance(mainCamera);
            Container.BindInstance(new MouseWorldPosition(mainCamera, groundLayers));

            // Ten projectiles are made up front from the prefab and grouped under a "Projectiles"
            // object.
            Container.BindMemoryPool<Projectile, Projectile.Pool>()
                .WithInitialSize(10)
                .FromComponentInNewPrefab(projectilePrefab)
                .UnderTransformGroup("Projectiles");

            // The spawner goes between the two managers, so it hears wave 1 that WaveManager
            // starts in its own Initialize.
            Container.BindInterfacesAndSelfTo<GameManager>().AsSingle();
            // WithArguments supplies the two prefabs the spawner's constructor needs beyond the
            // other bindings.
            Container.BindInterfacesAndSelfTo<EnemySpawner>().AsSingle()
                .WithArguments(fallbackEnemyPrefab, enemyProjectilePrefab);
            Container.BindInterfacesAndSelfTo<WaveManager>().AsSingle();
        }

        /// <summary>
        /// Runs once per frame and passes the frame's delta time to the game clock.
        /// </summary>
        private void Update()
        {
            gameManager.UpdateGameTime(Time.deltaTime);
        }
    }
}
