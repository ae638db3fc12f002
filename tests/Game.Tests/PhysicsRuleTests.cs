/*
 * Builds small scenes of colliders in code and checks the game's physics rules. These cover mouse
 * picking against a layer and a fallback plane, the ranged enemy's sight, range and agent setup,
 * the random spawner's placement and clearing, and both projectile kinds' hits, lifetimes and
 * landing. Components are wired through Host.SetField and Zenject containers, and time moves only
 * through Host.Step, so each assertion reads the state after an exact number of steps.
 */
using System.Collections.Generic;
using Game.Enemies;
using Game.Systems;
using Game.Utils;
using Game.Weapons;
using Systems;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>Rules of src's classes that rest on raycasts, overlaps, bodies and triggers.</summary>
    public class PhysicsRuleTests
    {
        /// <summary>
        /// Damage adds up as a running sum, so a test can tell one hit of 7 from two hits and from
        /// none.
        /// </summary>
        private sealed class Target : MonoBehaviour, IDamageable
        {
            public float Taken;

            public void TakeDamage(float damage) => Taken += damage;
        }

        /// <summary>
        /// Every test starts from a freshly loaded empty scene, so no object from an earlier test
        /// is left to collide with; time scale 1 keeps the stepped durations as written.
        /// </summary>
        public PhysicsRuleTests()
        {
            Host.RegisterScene(99, () => { });
            Host.LoadScene(99);
            Time.timeScale = 1f;
        }

        private static GameObject Box(Vector3 position, Vector3 size, int layer = 0, string tag = "Untagged")
        {
            var go = new GameObject("Box") { layer = layer, tag = tag };
            go.transform.position = position;
            go.AddComponent<BoxCollider>().size = size;
            return go;
        }

        /// <summary>
        /// Seconds become 60 Hz steps by rounding: 0.5 s is 30 steps and 1.3 s is 78.
        /// </summary>
        private static void Run(float seconds)
        {
            for (int i = 0; i < Mathf.RoundToInt(seconds * 60f); i++)
            {
                Host.Step(1f / 60f);
            }
        }

        [Fact]
        public void MouseWorldPositionHitsGroundLayersThenThePlaneAndFailsAboveTheHorizon()
        {
            var cam = new GameObject("Camera") { tag = "MainCamera" };
            cam.AddComponent<Camera>();
            cam.transform.position = new Vector3(0f, 10f, -10f);
            cam.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
            // Mask 1 << 8 matches only layer 8, which the ground box takes below; the assertions
            // show 1 as the height of the plane used when no masked collider is hit.
            var mouse = new MouseWorldPosition(Camera.main, 1 << 8, 1f);
            var center = new Vector2(960f, 540f);
            GameObject ground = Box(new Vector3(0f, 1f, 0f), new Vector3(10f, 4f, 10f), 8);

            // The center ray leaves (0,10,-10) pitched 45° down and drops one unit per unit
            // forward, so it meets the box top (y = 1 + 4/2 = 3) seven units on, at z = -3.
            Assert.True(mouse.GetWorldPosition(center, out Vector3 hit));
            Assert.True(Vector3.Distance(new Vector3(0f, 3f, -3f), hit) < 1e-3f);

            // Off the mask, the box is ignored and the same ray runs on to the plane y = 1, nine
            // units down, at z = -1.
            ground.layer = 0;
            Assert.True(mouse.GetWorldPosition(center, out Vector3 onPlane));
            Assert.True(Vector3.Distance(new Vector3(0f, 1f, -1f), onPlane) < 1e-3f);

            // From (0,2,-4) to the plane point (0,1,-1) is (0,-1,3); dropping y and normalizing
            // gives (0,0,1).
            Vector3 direction = mouse.GetDirectionFromPosition(new Vector3(0f, 2f, -4f), center);
            Assert.Equal(0f, direction.y);
            Assert.True(Vector3.Distance(new Vector3(0f, 0f, 1f), direction) < 1e-3f);

            // Pitched 45° up, the ray never descends, so it meets neither a collider nor the plane
            // and the out value is zero.
            cam.transform.rotation = Quaternion.Euler(-45f, 0f, 0f);
            Assert.False(mouse.GetWorldPosition(center, out Vector3 none));
            Assert.Equal(Vector3.zero, none);
        }

        /// <summary>
        /// The container injects the settings; the enemy stands at the origin and its target 8
        /// along x, on layer 9, the layer the enemy's mask checks.
        /// </summary>
        private static (RangedEnemyMovement, GameObject) RangedEnemy(float shootingDistance)
        {
            var prefab = new GameObject("Ranged");
            Host.MarkPrefab(prefab);
            prefab.AddComponent<NavMeshAgent>();
            Host.SetField(prefab.AddComponent<RangedEnemyMovement>(), "_layerMask", (LayerMask)(1 << 9));
            var settings = ScriptableObject.CreateInstance<RangedEnemySettings>();
            Host.SetField(settings, "shootingDistance", shootingDistance);
            var container = new DiContainer();
            container.BindInstance(settings);
            var movement = container.InstantiatePrefab(prefab).GetComponent<RangedEnemyMovement>();
            GameObject target = Box(new Vector3(8f, 0f, 0f), Vector3.one, 9);
            movement.SetTarget(target.transform);
            return (movement, target);
        }

        [Fact]
        public void RangedEnemySeesTheTargetOnlyWithNoObstacleOfItsMaskBetween()
        {
            (RangedEnemyMovement enemy, _) = RangedEnemy(5f);
            // The wall spans x 3.5 to 4.5, across the line to the target; the target sits on the
            // masked layer itself, yet sight is granted once the wall leaves it, so the target's
            // own collider never blocks.
            GameObject wall = Box(new Vector3(4f, 0f, 0f), new Vector3(1f, 3f, 3f), 9);

            Assert.False(enemy.HasLineOfSight());
            wall.layer = 0;
            Assert.True(enemy.HasLineOfSight());
        }

        // The container may inject before Awake (as for a prefab copied while inactive): the agent still takes the settings.
        [Fact]
        public void RangedEnemyAgentTakesTheSettingsWhenInjectedBeforeAwake()
        {
            // While the object is inactive, adding the movement defers its Awake, so the injection
            // below comes first and Awake only runs on SetActive(true).
            var enemy = new GameObject("Ranged");
            enemy.SetActive(false);
            var agent = enemy.AddComponent<NavMeshAgent>();
            var container = new DiContainer();
            container.BindInstance(ScriptableObject.CreateInstance<RangedEnemySettings>());
            container.Inject(enemy.AddComponent<RangedEnemyMovement>());
            enemy.SetActive(true);

            Assert.Equal((5f, 5f, false, false), (agent.speed, agent.stoppingDistance, agent.updateRotation, agent.updateUpAxis));
        }

        [Fact]
        public void RangedEnemyIsInShootingRangeUpToTheSettingsDistance()
        {
            (RangedEnemyMovement enemy, GameObject target) = RangedEnemy(8f);

            // The target is exactly 8 away, equal to the shooting distance, so the bound is
            // inclusive; 8.5 is out.
            Assert.True(enemy.IsInShootingRange());
            target.transform.position = new Vector3(8.5f, 0f, 0f);
            Assert.False(enemy.IsInShootingRange());
        }

        [Theory]
        [InlineData(SpawnAreaType.Rectangle)]
        [InlineData(SpawnAreaType.Circle)]
        public void SpawnerPlacesCopiesInsideItsAreaApartAndOffCheckedColliders(SpawnAreaType area)
        {
            Random.InitState(7);
            var center = new Vector3(100f, 0f, 50f);
            // The checked box is 12 by 6 on layer 10, so its footprint reaches 6 either side of
            // the center in x and 3 in z.
            Box(center, new Vector3(12f, 2f, 6f), 10);
            var prefab = new GameObject("Rock");
            Host.MarkPrefab(prefab);
            var spawner = new GameObject("Spawner").AddComponent<RandomPrefabSpawner>();
            spawner.transform.position = center;
            var data = new List<PrefabSpawnData> { new PrefabSpawnData { prefab = prefab, count = 12 } };
            Host.SetField(spawner, "prefabsToSpawn", data);
            Host.SetField(spawner, "areaType", area);
            Host.SetField(spawner, "areaSize", new Vector2(20f, 12f));
            Host.SetField(spawner, "circleRadius", 9f);
            Host.SetField(spawner, "collisionCheckLayers", (LayerMask)(1 << 10));
            Host.SetField(spawner, "rebakeNavMeshAfterSpawn", false);
            Host.Step(1f / 60f);

            Transform root = spawner.transform;
            Assert.Equal(12, root.childCount);
            for (int i = 0; i < root.childCount; i++)
            {
                Vector3 p = root.GetChild(i).position, d = p - center;
                Assert.Equal(0f, d.y);
                // The rectangle allows half of 20 by 12 each way; the circle allows radius 9.
                Assert.True(area == SpawnAreaType.Rectangle
                    ? Mathf.Abs(d.x) <= 10f && Mathf.Abs(d.z) <= 6f
                    : d.magnitude <= 9f);
                // gx and gz measure how far the copy lies outside the box footprint on each axis,
                // so their squared sum is its squared distance to the footprint. For example, d =
                // (7.5, 0, 3.5) gives 1.5² + 0.5² = 2.5 > 1, while d = (7, 0, 0) gives exactly 1
                // and fails.
                float gx = Mathf.Max(Mathf.Abs(d.x) - 6f, 0f), gz = Mathf.Max(Mathf.Abs(d.z) - 3f, 0f);
                Assert.True(gx * gx + gz * gz > 1f, $"copy at {p} within 1 of the checked box");
                for (int j = 0; j < i; j++)
                {
                    Assert.True(Vector3.Distance(p, root.GetChild(j).position) >= 2f);
                }
            }

            Transform first = root.GetChild(0);
            spawner.ClearSpawnedObjects();
            // Destroyed copies only compare equal to null after the step that follows the clear.
            Host.Step(1f / 60f);
            Assert.Equal(0, root.childCount);
            Assert.True(first == null);
        }

        [Fact]
        public void EnemyProjectileDamagesWhatItEntersSkipsEnemiesAndReturnsAfterItsLifetime()
        {
            var prefab = new GameObject("EnemyShot");
            Host.MarkPrefab(prefab);
            prefab.AddComponent<Rigidbody>();
            prefab.AddComponent<SphereCollider>().radius = 0.2f;
            // The pool is static, so copies from earlier tests are cleared first.
            EnemyProjectile.Pool.Clear();
            EnemyProjectile.Pool.Initialize(prefab.AddComponent<EnemyProjectile>());
            // The box tagged Enemy spans x 1.5 to 2.5 on the shot's path, the box tagged
            // EnemyProjectile x 3 to 4, and the untagged target x 5.5 to 6.5.
            var enemy = Box(new Vector3(2f, 1f, 0f), Vector3.one, 0, "Enemy").AddComponent<Target>();
            Box(new Vector3(3.5f, 1f, 0f), Vector3.one, 0, "EnemyProjectile");
            var target = Box(new Vector3(6f, 1f, 0f), Vector3.one).AddComponent<Target>();

            EnemyProjectile shot = EnemyProjectile.Pool.Spawn(new Vector3(0f, 1f, 0f), Vector3.right, 7f, 10f);
            // After 30 steps the shot is still active and the Enemy-tagged box has taken nothing;
            // after 30 more the target has taken the 7 just once and the shot is inactive.
            Run(0.5f);
            Assert.True(shot.gameObject.activeSelf);
            Assert.Equal(0f, enemy.Taken);
            Run(0.5f);
            Assert.Equal(7f, target.Taken);
            Assert.False(shot.gameObject.activeSelf);

            // Fired along -z into empty space, this shot meets nothing, so only its lifetime ends
            // it: it is active after nine half-second steps (4.5 s) and inactive after the tenth
            // (5 s).
            EnemyProjectile stray = EnemyProjectile.Pool.Spawn(new Vector3(0f, 1f, -5f), new Vector3(0f, 0f, -1f), 7f, 10f);
            for (int i = 0; i < 9; i++)
            {
                Host.Step(0.5f);
            }
            Assert.True(stray.gameObject.activeSelf);
            Host.Step(0.5f);
            Assert.False(stray.gameObject.activeSelf);
            // Clearing destroys both copies, and they read as null after one more step.
            EnemyProjectile.Pool.Clear();
            Host.Step(1f / 60f);
            Assert.True(shot == null && stray == null);
        }

        [Fact]
        public void ProjectileHitsEachEnemyColliderOnceIgnoresThePlayerAndLandsAsAPickup()
        {
            var prefab = new GameObject("Shot");
            Host.MarkPrefab(prefab);
            prefab.AddComponent<Rigidbody>();
            // A larger trigger sphere (0.3) and a smaller solid one (0.2), which the projectile is
            // given as its physics collider.
            var trigger = prefab.AddComponent<SphereCollider>();
            trigger.isTrigger = true;
            trigger.radius = 0.3f;
            var solid = prefab.AddComponent<SphereCollider>();
            solid.radius = 0.2f;
            Host.SetField(prefab.AddComponent<Projectile>(), "physicsCollider", solid);
            var data = ScriptableObject.CreateInstance<ProjectileTypeData>();
            Host.SetField(data, "baseDamage", 2f);
            Host.SetField(data, "projectileSpeed", 10f);
            var container = new DiContainer();
            // Two copies are made up front under a group named Projectiles, and Spawn hands one
            // out.
            container.BindMemoryPool<Projectile, Projectile.Pool>().WithInitialSize(2)
                .FromComponentInNewPrefab(prefab).UnderTransformGroup("Projectiles");
            // The ground's top face lies at y = 0.
            Box(new Vector3(0f, -0.5f, 0f), new Vector3(200f, 1f, 200f));
            var player = Box(new Vector3(2f, 1f, 0f), Vector3.one, 0, "Player").AddComponent<Target>();
            var enemy = Box(new Vector3(5f, 1f, 0f), Vector3.one).AddComponent<Target>();
            // The enemy's box and sphere each count as a separate hit: 2 base damage apiece makes
            // the asserted 4.
            enemy.gameObject.AddComponent<SphereCollider>();

            Projectile shot = container.Resolve<Projectile.Pool>().Spawn();
            shot.transform.position = new Vector3(0f, 1f, 0f);
            shot.Initialize(data, Vector3.right);
            Run(1f);
            Assert.Equal(0f, player.Taken);
            Assert.Equal(4f, enemy.Taken);
            // Set 2 ahead of the shot again, the enemy takes nothing more, because each collider
            // is hit once for the shot's whole flight.
            enemy.transform.position = shot.transform.position + new Vector3(2f, 0f, 0f);
            Run(0.5f);
            Assert.Equal(4f, enemy.Taken);

            // At 2.8 s after launch the shot still flies level at y = 1 and cannot be picked up.
            // By 4 s it rests at y = 0.2, its solid radius above the ground, with zero velocity
            // and the pickup enabled.
            Run(1.3f);
            var pickup = shot.GetComponent<PickupableProjectile>();
            Assert.False(pickup.enabled);
            Assert.Equal(1f, shot.transform.position.y, 3);
            Run(1.2f);
            Assert.True(pickup.enabled);
            Assert.Equal(0.2f, shot.transform.position.y, 3);
            Assert.Equal(Vector3.zero, shot.GetComponent<Rigidbody>().linearVelocity);
        }
    }
}
