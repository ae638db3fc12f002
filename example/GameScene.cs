// The example's host part: builds scene 0 in code, as Unity's loader would from the scene file.
using System.Collections.Generic;
using Game.Enemies;
using Game.Player;
using Game.Systems;
using Game.Systems.StatusEffects;
using Game.UI;
using Game.Utilities;
using Game.Utils;
using Game.Weapons;
using Systems;
using TMPro;
using Unity.AI.Navigation;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Utils;
using Zenject;

namespace Game.Example
{
    /// <summary>The scene's builder and the references of the scene it built last.</summary>
    public sealed class GameScene
    {
        /// <summary>
        /// These numbers are used as bit positions. The ground mask passed to GameInstaller is 1
        /// &lt;&lt; 8 = 256, and obstacle plus player is 1 &lt;&lt; 9 | 1 &lt;&lt; 10 = 1536. Seed
        /// restarts UnityEngine.Random at every build, and EnemySpawner's spawn offsets draw from
        /// that same generator.
        /// </summary>
        public const int GroundLayer = 8, ObstacleLayer = 9, PlayerLayer = 10, EnemyLayer = 11, Seed = 7;
        /// <summary>
        /// Index i names the i-th projectile type everywhere. The effects and trails arrays in
        /// MakeAssets, the ring points in BuildPlayer and the typed PlayerShooting fields all
        /// follow this order, so reordering one of them mislabels a type.
        /// </summary>
        public static readonly string[] TypeNames = { "fire", "lightning", "poison", "ice", "water" };

        /// <summary>
        /// This is static, so the first build creates the assets and every later build, including a
        /// reload, reuses the same objects.
        /// </summary>
        private static Assets assets;

        /// <summary>
        /// Assigned only at the end of Build. It is null before the first build, and during a
        /// rebuild it still refers to the previous scene.
        /// </summary>
        public static GameScene Current { get; private set; }

        public SceneContext Context;
        public Camera Camera;
        public PlayerController Player;
        public RandomPrefabSpawner Spawner;
        public Crosshair Crosshair;
        public Image CrosshairImage;
        public Image[] Hearts;
        public Transform Bar;
        public GameObject Comic;
        public Image ComicPage;
        public GameObject GameOverPanel;
        public GameObject VictoryImage;

        /// <summary>Registers the builder as build index 0.</summary>
        public static void Register() => Host.RegisterScene(0, Build);

        /// <summary>The data assets and prefabs, made once and kept across scene loads.</summary>
        private sealed class Assets
        {
            public PlayerSettings Player;
            public WaveSettings Waves;
            public RangedEnemySettings Ranged;
            public MobileBossSettings Boss;
            /// <summary>
            /// One slot per TypeNames entry, filled in MakeAssets.
            /// </summary>
            public ProjectileTypeData[] Types = new ProjectileTypeData[5];
            public Projectile Projectile;
            public EnemyProjectile EnemyProjectile;
            /// <summary>
            /// RangedEnemy is the prefab for waves 1 and 2 and is also handed to GameInstaller as
            /// the fallback enemy prefab.
            /// </summary>
            public GameObject RangedEnemy, Obstacle;
            /// <summary>
            /// These sprites carry only a name. ComicPanel shows them as pages, and
            /// ScriptRunner.Show reports the current page by that name.
            /// </summary>
            public Sprite[] Comic = { Blank("comic page 1"), Blank("comic page 2") };
            /// <summary>
            /// A single material that every enemy's HitEffectController receives as its hit
            /// material.
            /// </summary>
            public Material Flash = new Material { name = "hit flash" };
        }

        /// <summary>
        /// The level, player and UI are built before the SceneContext because the installer binds
        /// player components found in the hierarchy and reads Camera.main.
        /// </summary>
        private static void Build()
        {
            // Reseeding before anything random runs makes each build, and each reload, draw the
            // same sequence.
            Random.InitState(Seed);
            assets ??= MakeAssets();
            var scene = new GameScene();
            scene.BuildLevel(assets);
            scene.BuildPlayer(assets);
            scene.BuildUi(assets);
            GameObject context = new GameObject("SceneContext");
            scene.Context = context.AddComponent<SceneContext>();
            // Each tuple's string must match one of GameInstaller's serialized field names. Adding
            // the installer to the context's Installers list is what lets the context run it.
            scene.Context.Installers.Add(Add<GameInstaller>(context, ("playerSettings", assets.Player), ("waveSettings", assets.Waves),
                ("rangedEnemySettings", assets.Ranged), ("mobileBossSettings", assets.Boss), ("projectilePrefab", assets.Projectile),
                ("enemyProjectilePrefab", assets.EnemyProjectile), ("fallbackEnemyPrefab", assets.RangedEnemy),
                ("groundLayers", (LayerMask)(1 << GroundLayer))));
            // Published only after the context exists, so readers of Current never see a
            // half-built scene.
            Current = scene;
        }

        // The camera, and the ground under a NavMeshSurface that scatters obstacles away from the centre.
        private void BuildLevel(Assets a)
        {
            // The MainCamera tag is what makes Camera.main return this camera, both for
            // GameInstaller and for ScriptRunner.ScreenPoint.
            GameObject cam = new GameObject("Main Camera") { tag = "MainCamera" };
            // Placed 16 up and 10 back, then turned toward (0, 1, 0), the player's starting point,
            // so the camera looks down at it at an angle.
            cam.transform.position = new Vector3(0f, 16f, -10f);
            cam.transform.LookAt(new Vector3(0f, 1f, 0f));
            Camera = cam.AddComponent<Camera>();
            cam.AddComponent<CameraFollow>();

            GameObject level = new GameObject("Level");
            var surface = level.AddComponent<NavMeshSurface>();
            // A box 1 unit thick centred at y -0.5 has its top face at y 0, where the player
            // stands.
            GameObject ground = Child(level, "Ground", new Vector3(0f, -0.5f, 0f));
            ground.layer = GroundLayer;
            // The ground spans x and z from -40 to 40.
            ground.AddComponent<BoxCollider>().size = new Vector3(80f, 1f, 80f);
            var scatter = new List<PrefabSpawnData> { new PrefabSpawnData { prefab = a.Obstacle, count = 3 } };
            // The mask makes the spawner check obstacles and the player layer. The NavMeshSurface
            // on the level root is handed to it as well.
            Spawner = Add<RandomPrefabSpawner>(Child(level, "Obstacles", new Vector3(-20f, 0f, 20f)),
                ("prefabsToSpawn", scatter), ("areaSize", new Vector2(12f, 12f)), ("minDistanceBetweenObjects", 3f),
                ("collisionCheckLayers", (LayerMask)(1 << ObstacleLayer | 1 << PlayerLayer)), ("navMeshSurface", surface));
        }

        private void BuildPlayer(Assets a)
        {
            // Layer 10 is in the obstacle spawner's check mask and in RangedEnemyMovement's mask.
            GameObject player = new GameObject("Player") { tag = "Player", layer = PlayerLayer };
            player.transform.position = new Vector3(0f, 1f, 0f);
            player.AddComponent<CharacterController>();
            var animator = player.AddComponent<Animator>();
            // ScriptRunner.PlayerLine finds this child by the name "Sprite" and reads its x scale.
            GameObject sprite = Child(player, "Sprite");
            var look = sprite.AddComponent<SpriteRenderer>();
            look.sprite = Blank("player");
            sprite.AddComponent<BillboardSprite>();
            var hands = new ProjectilePlayerSettings[5];
            // Point i sits at angle i * 72 degrees. For lightning (i = 1) that gives about (1.14,
            // 0, 0.37); for fire (i = 0) it is (0, 0, 1.2).
            for (int i = 0; i < 5; i++)
            {
                // A ring round the player, 1.2 from its centre (outside the capsule, at its height), fire in front.
                GameObject point = Child(player, TypeNames[i] + " point", Quaternion.Euler(0f, i * 72f, 0f) * new Vector3(0f, 0f, 1.2f));
                // Each entry pairs one type's data with the Animator and transform of that type's
                // own ring point.
                hands[i] = new ProjectilePlayerSettings
                {
                    projectileTypeData = a.Types[i], projectileAnimator = point.AddComponent<Animator>(), firePoint = point.transform
                };
            }
            Player = player.AddComponent<PlayerController>();
            player.AddComponent<PlayerMovement>();
            player.AddComponent<PlayerHealth>();
            // Aiming starts from the player's own transform. The five typed fields receive Types
            // in TypeNames order.
            Add<PlayerShooting>(player, ("aimPoint", player.transform), ("fireProjectileData", a.Types[0]),
                ("lightningProjectileData", a.Types[1]), ("poisonProjectileData", a.Types[2]), ("iceProjectileData", a.Types[3]),
                ("waterProjectileData", a.Types[4]), ("projectilePlayerSettings", hands));
            Add<MouseAiming>(player, ("aimTransform", player.transform));
            // The Animator is on the root and the renderer is on the Sprite child. PlayerLine
            // reads its Speed and Direction floats from this same Animator.
            Add<PlayerAnimationController>(player, ("animator", animator), ("spriteRenderer", look));
        }

        private void BuildUi(Assets a)
        {
            GameObject canvas = new GameObject("Canvas");
            GameObject hud = Child(canvas, "HUD");
            GameObject heartRow = Child(hud, "Hearts");
            // Five hearts spaced 40 apart on x, so Heart 1 sits at 0 and Heart 5 at 160.
            Hearts = new Image[5];
            for (int i = 0; i < 5; i++)
            {
                Hearts[i] = Child(heartRow, "Heart " + (i + 1), new Vector3(40f * i, 0f, 0f)).AddComponent<Image>();
                Hearts[i].sprite = Blank("heart");
            }
            // The display receives the same array that Show counts and checks for fading.
            var hearts = Add<HeartHealthDisplay>(heartRow, ("heartImagesArray", Hearts));
            GameOverPanel = Child(hud, "GameOverPanel");
            GameOverPanel.AddComponent<Image>();
            // Starts hidden. Show reports "game over" only while this panel is active in the
            // hierarchy.
            GameOverPanel.SetActive(false);
            // Text gives every label a named child, and Show lists texts by those names.
            Add<GameHUD>(hud, ("heartHealthDisplay", hearts), ("scoreText", Text(hud, "Score")), ("waveText", Text(hud, "Wave")),
                ("enemiesText", Text(hud, "Enemies")), ("gameOverPanel", GameOverPanel),
                ("finalScoreText", Text(GameOverPanel, "FinalScore")));

            // Bar is kept so Show can list the icons under it and leave their texts out of the
            // text lines.
            GameObject bar = Child(canvas, "ProjectileBar");
            Bar = bar.transform;
            Add<ProjectileSelectionUI>(bar, ("iconContainer", bar.transform));

            GameObject crosshair = Child(canvas, "Crosshair");
            CrosshairImage = crosshair.AddComponent<Image>();
            // The crosshair's Image is also stored so Show can report its colour.
            Crosshair = Add<Crosshair>(crosshair, ("crosshairRect", CrosshairImage.rectTransform), ("crosshairImage", CrosshairImage));

            // Show reports "victory" while VictoryImage is active. The "Restart" button is found
            // by that name through ScriptRunner's click command.
            GameObject victory = Child(canvas, "VictoryPanel");
            VictoryImage = Child(victory, "VictoryImage");
            Add<VictoryPanel>(victory, ("victoryImage", VictoryImage.AddComponent<Image>()),
                ("finalScoreText", Text(VictoryImage, "VictoryText")), ("restartButton", Child(VictoryImage, "Restart").AddComponent<Button>()));

            // The page Image is stored so Show can report its sprite name. The "Next" button is
            // reached with the click command.
            Comic = Child(canvas, "ComicPanel");
            ComicPage = Child(Comic, "Page").AddComponent<Image>();
            Add<ComicPanel>(Comic, ("comicImages", a.Comic), ("displayImage", ComicPage),
                ("nextButton", Child(Comic, "Next").AddComponent<Button>()));
        }

        private static Assets MakeAssets()
        {
            var a = new Assets();
            a.Player = Asset<PlayerSettings>("PlayerSettings", ("heartRegenerationInterval", 6f));
            // Lightning has no status effect; every other type has its own.
            StatusEffectType[] effects =
            {
                StatusEffectType.Burn, StatusEffectType.None, StatusEffectType.Poison, StatusEffectType.Freeze, StatusEffectType.Wet
            };
            Color[] trails = { new Color(1f, 0.5f, 0f), Color.yellow, Color.green, new Color(0.6f, 0.9f, 1f), new Color(0f, 0.4f, 1f) };
            // For example, i = 1 gives the lightning asset baseDamage 3, a yellow trail and effect
            // None, while i = 0 gives fire damage 1 with Burn.
            for (int i = 0; i < 5; i++)
            {
                // Lightning hits hardest; the others lean on their element. Slow enough to land on the ground.
                a.Types[i] = Asset<ProjectileTypeData>(TypeNames[i], ("projectileSprite", Blank(TypeNames[i])),
                    ("uiIcon", Blank(TypeNames[i])), ("trailColor", trails[i]), ("baseDamage", i == 1 ? 3f : 1f),
                    ("effectType", effects[i]), ("projectileSpeed", 6f));
            }
            a.Ranged = Asset<RangedEnemySettings>("RangedEnemySettings", ("health", 3f), ("moveSpeed", 3f), ("fireRate", 0.3f),
                ("projectileSpeed", 5f), ("spawnRadius", 9f), ("projectileSprite", Blank("enemy shot")));
            // The spiral's 8 shots, 45 degrees apart, cover a full 360-degree turn. The burst
            // fires 3 shots within a 20-degree spread.
            var patterns = new BossAttackPattern[]
            {
                Asset<SpiralPattern>("SpiralPattern", ("projectileCount", 8), ("delayBetweenProjectiles", 0.05f), ("angleIncrement", 45f)),
                Asset<TargetedBurstPattern>("TargetedBurstPattern", ("projectileCount", 3), ("spreadAngle", 20f))
            };
            a.Boss = Asset<MobileBossSettings>("MobileBossSettings", ("health", 6f), ("attackCooldown", 3f), ("projectileSpeed", 5f),
                ("movementChoice", MovementChoice.Alternate), ("teleportCooldown", 3f), ("dashCooldown", 3f), ("dashDistance", 7f),
                ("teleportMaxDistance", 8f), ("attackPatterns", patterns), ("randomizePatterns", false), ("spawnRadius", 7f));

            // Layer 0 and Untagged, so the player's shot is on none of the named layers.
            GameObject shot = Prefab("Projectile", "Untagged", 0);
            shot.AddComponent<Rigidbody>().useGravity = false;
            // There are two colliders: the larger one (radius 0.4) is a trigger, and the smaller
            // solid one (radius 0.15) is the one handed to Projectile as its physics collider.
            var trigger = shot.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 0.4f;
            var solid = shot.AddComponent<SphereCollider>();
            solid.radius = 0.15f;
            a.Projectile = Add<Projectile>(shot, ("spriteRenderer", Child(shot, "Sprite").AddComponent<SpriteRenderer>()),
                ("trailRenderer", shot.AddComponent<TrailRenderer>()), ("visualEffectParent", Child(shot, "Effect").transform),
                ("physicsCollider", solid));

            // Tagged "EnemyProjectile", with a single solid collider of radius 0.25.
            GameObject enemyShot = Prefab("EnemyProjectile", "EnemyProjectile", 0);
            enemyShot.AddComponent<Rigidbody>();
            enemyShot.AddComponent<SphereCollider>().radius = 0.25f;
            a.EnemyProjectile = Add<EnemyProjectile>(enemyShot,
                ("spriteRenderer", Child(enemyShot, "Sprite").AddComponent<SpriteRenderer>()), ("trailRenderer", enemyShot.AddComponent<TrailRenderer>()));

            // The same prefab object is stored as the fallback and used by waves 1 and 2.
            GameObject ranged = a.RangedEnemy = Enemy("RangedEnemy", 0.5f, a.Flash);
            ranged.AddComponent<NavMeshAgent>();
            Add<RangedEnemyMovement>(ranged, ("_layerMask", (LayerMask)(1 << ObstacleLayer | 1 << PlayerLayer)));
            ranged.AddComponent<RangedEnemy>();

            // The boss is not stored in Assets; it is reachable only through wave 3.
            GameObject boss = Enemy("MobileBoss", 0.8f, a.Flash);
            Add<MobileBossMovement>(boss, ("trailRenderer", boss.AddComponent<TrailRenderer>()),
                ("teleportEffect", Child(boss, "TeleportEffect").AddComponent<ParticleSystem>()));
            boss.AddComponent<MobileBoss>();

            // Waves run 2 ranged, then 3 ranged, then 1 boss, with 2 s between waves.
            a.Waves = Asset<WaveSettings>("WaveSettings", ("timeBetweenWaves", 2f), ("waves", new List<WaveData>
            {
                Wave(1, ranged, EnemyType.Ranged, 2), Wave(2, ranged, EnemyType.Ranged, 3), Wave(3, boss, EnemyType.Boss, 1)
            }));

            // Put on the obstacle layer so the spawner's collision mask detects obstacles already
            // placed.
            a.Obstacle = Prefab("Obstacle", "Untagged", ObstacleLayer);
            // A box centred 1 up and 2 tall covers y 0 to 2 above the prefab's origin.
            var box = a.Obstacle.AddComponent<BoxCollider>();
            box.center = new Vector3(0f, 1f, 0f);
            box.size = new Vector3(1.5f, 2f, 1.5f);
            var variants = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                variants[i] = Child(a.Obstacle, "Variant " + (i + 1), new Vector3(0f, 1f, 0f));
                variants[i].AddComponent<SpriteRenderer>().sprite = Blank("rock " + (i + 1));
            }
            // The spinner sits at y 2.5, above the box's top at y 2.
            GameObject spinner = Child(a.Obstacle, "Spinner", new Vector3(0f, 2.5f, 0f));
            spinner.AddComponent<SpriteRenderer>().sprite = Blank("crystal");
            spinner.AddComponent<RotateZ>();
            // The three rock variants go to RandomObjectActivator.
            a.Obstacle.AddComponent<RandomObjectActivator>().objectsToRandomize = variants;
            Add<RandomPauseAnimator>(a.Obstacle, ("_animator", a.Obstacle.AddComponent<Animator>()));
            return a;
        }

        // An enemy prefab: tagged, on the enemy layer, solid, with health, a sprite and the hit effect.
        private static GameObject Enemy(string name, float radius, Material flash)
        {
            GameObject enemy = Prefab(name, "Enemy", EnemyLayer);
            enemy.AddComponent<SphereCollider>().radius = radius;
            var look = Child(enemy, "Sprite").AddComponent<SpriteRenderer>();
            look.sprite = Blank(name);
            // Every enemy prefab gets a fresh sprite material of its own instead of the shared hit
            // material.
            look.materials = new[] { new Material { name = "sprite" } };
            enemy.AddComponent<EnemyHealth>();
            Add<HitEffectController>(enemy, ("hitMaterial", flash));
            return enemy;
        }

        private static WaveData Wave(int number, GameObject prefab, EnemyType type, int count)
        {
            // EnemySpawner reads timeBetweenSpawns as the gap between this wave's queued spawns.
            var wave = Asset<WaveData>("Wave " + number, ("timeBetweenSpawns", 1f));
            wave.waveNumber = number;
            // Each wave holds a single spawn entry of one enemy type and count.
            wave.enemies.Add(new EnemySpawnInfo { enemyType = type, enemyPrefab = prefab, count = count });
            return wave;
        }

        /// <summary>
        /// The name is the only content, and it is the name that Show prints for sprites.
        /// </summary>
        private static Sprite Blank(string name) => new Sprite { name = name };

        private static GameObject Prefab(string name, string tag, int layer)
        {
            var prefab = new GameObject(name) { tag = tag, layer = layer };
            Host.MarkPrefab(prefab);
            return prefab;
        }

        private static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
        {
            // A child takes its parent's layer, so obstacle variants end up on the obstacle layer
            // and enemy sprites on the enemy layer.
            var child = new GameObject(name) { layer = parent.layer };
            // Parenting without keeping world position means the local position set next is
            // measured from the parent.
            child.transform.SetParent(parent.transform, false);
            child.transform.localPosition = localPosition;
            return child;
        }

        /// <summary>
        /// Gives the label its own named child under the parent.
        /// </summary>
        private static TextMeshProUGUI Text(GameObject parent, string name) => Child(parent, name).AddComponent<TextMeshProUGUI>();

        /// <summary>
        /// Creates the asset, names it, then applies the field values.
        /// </summary>
        private static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return Set(asset, fields);
        }

        private static T Add<T>(GameObject go, params (string field, object value)[] fields) where T : Component
        {
            return Set(go.AddComponent<T>(), fields);
        }

        // Serialized private fields, set as Unity's loader sets them from the scene or asset file.
        private static T Set<T>(T target, (string field, object value)[] fields)
        {
            // Fields are applied in the order given. The target is returned so that Asset and Add
            // can return it directly.
            foreach ((string field, object value) in fields)
            {
                Host.SetField(target, field, value);
            }
            return target;
        }
    }
}
