// Tests: each job of ../shared/JOBS.md (J1 to J18) played through the example's scene and input commands,
// then the rules that need the whole wiring.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Game.Enemies;
using Game.Example;
using Game.Player;
using Game.Systems;
using Game.Systems.StatusEffects;
using Game.UI;
using Game.Weapons;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's jobs and whole-wiring rules, run from the example's start.</summary>
    public class JobTests
    {
        /// <summary>
        /// Collects what the game writes through the runner, so that tests can search it for
        /// expected messages such as the NavMesh rebake, the activated variant or a missing pool.
        /// </summary>
        private readonly StringWriter log = new StringWriter();
        private readonly ScriptRunner game;
        /// <summary>
        /// Holds the game time at which Fight last shot at each enemy. Fight passes over an enemy
        /// for 1.2 seconds after shooting at it.
        /// </summary>
        private readonly Dictionary<BaseEnemy, float> aimedAt = new Dictionary<BaseEnemy, float>();

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own runner and log.
        /// The runner starts on the comic's first page, as J1 checks.
        /// </summary>
        public JobTests()
        {
            game = new ScriptRunner(log);
        }

        private PlayerController Player => game.Scene.Player;

        private PlayerShooting Shooting => Player.Shooting;

        private int Hearts => Player.Health.CurrentHearts;

        private GameManager Manager => game.Container.Resolve<GameManager>();

        /// <summary>
        /// Calls the runner's All on every access, so each read gives the enemies live at that
        /// moment, and the count changes as waves spawn and kills despawn.
        /// </summary>
        private static List<BaseEnemy> Enemies => ScriptRunner.All<BaseEnemy>();

        private static List<Projectile> Shots => ScriptRunner.All<Projectile>();

        /// <summary>
        /// Keys are 1-based like the digit keys: key 1 is entry 0 of GetAllProjectileTypes and key
        /// 5 is entry 4.
        /// </summary>
        private ProjectileTypeData Type(int key) => Shooting.GetAllProjectileTypes()[key - 1];

        private void Run(string script) => game.Run(script);

        // Past the comic's two pages.
        private void Start() => Run("click Next\nclick Next");

        /// <summary>
        /// Returns the first line of the runner's text dump that starts with the prefix. First
        /// throws when no line matches, which fails the test.
        /// </summary>
        private string Line(string start) => game.Show().Split('\n').First(l => l.StartsWith(start));

        /// <summary>
        /// Drops y from both points, so a player at height 1 and a grounded shot at height 0.15 are
        /// compared by x and z only.
        /// </summary>
        private static float Flat(Vector3 a, Vector3 b) => Vector3.Distance(new Vector3(a.x, 0f, a.z), new Vector3(b.x, 0f, b.z));

        // The cursor on the ground under a point, then a frame for MouseAiming to read it.
        private void Aim(Vector3 at)
        {
            // The point is projected at y 0, so the cursor lands on the ground under it rather
            // than at the player's height.
            Vector2 pixel = ScriptRunner.ScreenPoint(new Vector3(at.x, 0f, at.z));
            Run($"aim {pixel.x} {pixel.y}\nwait 0.05");
        }

        // Whether type key's fire point faces the point, so its shot does not cross the player.
        private bool Faces(int key, Vector3 at)
        {
            // Only x and z enter the dot product. A positive value means the fire point sits on
            // the target's side of the player: a hand offset of (0.5, 0, 0) against a direction of
            // (3, 0, 4) gives 1.5, which is greater than 0.
            Vector3 hand = Shooting.GetFirePoint(Type(key)).position - Player.Position, to = at - Player.Position;
            return hand.x * to.x + hand.z * to.z > 0f;
        }

        // Selects type key and fires it at the point: aims along the line from its fire point, as shots fly parallel to the aim.
        private void Shoot(int key, Vector3 at)
        {
            Run($"key {key}");
            // Shifts the aim by the fire point's offset from the player. With the player at (0, 1,
            // 0), the fire point at (0.5, 1, 0) and the target at (3, 0, 4), it aims at (2.5, 0,
            // 4), so a shot leaving the hand parallel to the aim passes over the target.
            Aim(Player.Position + at - Shooting.GetFirePoint(Type(key)).position);
            Run("fire");
        }

        private bool Until(Func<bool> done, float seconds)
        {
            // Checks done before each 0.05-second step, so a condition already true costs no time.
            // A two-second call runs at most 40 steps, and the method returns done's final value,
            // which is false on a timeout.
            for (float t = 0f; t < seconds && !done(); t += 0.05f)
            {
                Run("wait 0.05");
            }
            return done();
        }

        // Walks toward a moving spot until done.
        private void Walk(Func<Vector3> spot, Func<bool> done)
        {
            // Stops after at most 200 steps of 0.05 seconds, about 10 seconds of play. It reads
            // spot again on every step, so a moving target is followed.
            for (int i = 0; i < 200 && !done(); i++)
            {
                Vector3 to = spot() - Player.Position;
                // The direction is flattened before it is normalized, so move receives a unit
                // ground direction. At the spot itself, normalized gives zero and the player
                // stands.
                to = new Vector3(to.x, 0f, to.z).normalized;
                Run($"move {to.x} {to.z}\nwait 0.05");
            }
            // Leaves the player at rest, so the commands that follow do not inherit the last
            // step's movement.
            Run("move 0 0");
        }

        // Walks onto the grounded shot of type key until it is picked up; gives the shot and the hearts just before.
        private (Projectile, int) Collect(int key)
        {
            // Finds the shot whose first sprite is named after the type in GameScene.TypeNames.
            // First throws when no such shot exists.
            Projectile shot = Shots.First(s => s.GetComponentsInChildren<SpriteRenderer>()[0].sprite.name == GameScene.TypeNames[key - 1]);
            int hearts = Hearts;
            // The assignment runs only while the type is unavailable. Once the pickup makes it
            // available, || stops before the assignment, so hearts keeps the count read on the
            // previous check, just before the pickup added one.
            Walk(() => shot.transform.position, () => Shooting.IsProjectileAvailable(Type(key)) || (hearts = Hearts) < 0);
            return (shot, hearts);
        }

        // Walks to where type key's fire point faces the enemy, then fires it there once the enemy stands; true when hit.
        private bool Hit(int key, BaseEnemy enemy, Action aimed = null)
        {
            // Places the spot 5 units from the enemy, opposite the hand's direction, so the enemy
            // lies 5 units out on the fire point's side. The spot is recomputed on each step
            // because the enemy moves.
            Func<Vector3> spot = () => enemy.transform.position - (Shooting.GetFirePoint(Type(key)).position - Player.Position).normalized * 5f;
            // Arrival means within 0.5 units on the ground. If the enemy keeps moving away, Walk
            // still gives up after its 200 steps.
            Walk(spot, () => Flat(spot(), Player.Position) < 0.5f);
            // The half-second pause lets the player come to rest before the optional check and the
            // shot. J6 uses that check to see that a frozen enemy has not moved.
            Run("wait 0.5");
            aimed?.Invoke();
            var health = enemy.GetComponent<HealthComponent>();
            float before = health.CurrentHealth;
            Shoot(key, enemy.transform.position);
            // A hit counts only if the enemy's health falls within 2 seconds of the shot, so a
            // miss returns false after those 2 seconds.
            return Until(() => health.CurrentHealth < before, 2);
        }

        // Plays until done: shoots the nearest enemy not yet doomed with a type facing it, else picks a shot up.
        private bool Fight(Func<bool> done, float seconds)
        {
            // Bounds the loop by game time, not by iterations. Every pass issues a wait, either
            // through Shoot's aim frame or a 0.2-second move, so the clock advances and the loop
            // ends.
            for (float t = Time.time + seconds; Time.time < t && !done();)
            {
                // The default of -9 makes an enemy that was never shot at eligible at once,
                // because Time.time is above -7.8. Enemies that Doomed marks are skipped, and the
                // nearest one on the ground is chosen.
                BaseEnemy enemy = Enemies.Where(e => Time.time > aimedAt.GetValueOrDefault(e, -9f) + 1.2f && !Doomed(e))
                    .OrderBy(e => Flat(e.transform.position, Player.Position)).FirstOrDefault();
                // && binds tighter than ||, so key 0 (no shot) results when there is no enemy, or
                // when hearts are below 3 and the player is not invulnerable. Otherwise the types
                // are tried in the order lightning, fire, poison, ice, water, taking the first
                // that is available and faces the enemy, or 0 when none does.
                int key = enemy == null || Hearts < 3 && !Player.Health.IsInvulnerable ? 0
                    : new[] { 2, 1, 3, 4, 5 }.FirstOrDefault(k => Shooting.IsProjectileAvailable(Type(k)) && Faces(k, enemy.transform.position));
                // A grounded shot is one whose PickupableProjectile is enabled, which J7 checks
                // once a shot has landed.
                Projectile down = Shots.Where(s => s.GetComponent<PickupableProjectile>().enabled)
                    .OrderBy(s => Flat(s.transform.position, Player.Position)).FirstOrDefault();
                if (key > 0)
                {
                    aimedAt[enemy] = Time.time;
                    Run("move 0 0");
                    Shoot(key, enemy.transform.position);
                }
                else if (down != null)
                {
                    // Unlike Walk, this direction is not flattened, so a height difference
                    // shortens the x and z that move receives.
                    Vector3 to = (down.transform.position - Player.Position).normalized;
                    Run($"move {to.x} {to.z}\nwait 0.2");
                }
                else
                {
                    Run("move 0 0\nwait 0.2");
                }
            }
            Run("move 0 0");
            return done();
        }

        /// <summary>
        /// Only a ranged enemy that is already burning or poisoned counts, so Fight leaves it to
        /// its effect. Melee enemies, bosses and enemies without a StatusEffectManager are never
        /// doomed.
        /// </summary>
        private static bool Doomed(BaseEnemy enemy)
        {
            var effects = enemy.GetComponent<StatusEffectManager>();
            return enemy.EnemyType == EnemyType.Ranged && effects != null
                && (effects.HasEffect(StatusEffectType.Burn) || effects.HasEffect(StatusEffectType.Poison));
        }

        [Fact]
        public void J1_TheComicShowsWithTimePausedThenWaveOneRuns()
        {
            // Skips Start, so it sees the first comic page with time stopped. The 1.5-second wait
            // after the second Next gives wave one time to put out both of its enemies.
            Assert.StartsWith("panels: comic (comic page 1)", Line("panels:"));
            Assert.Equal(0f, Time.timeScale);
            Run("click Next");
            Assert.StartsWith("panels: comic (comic page 2)", Line("panels:"));
            Run("click Next\nwait 1.5");
            Assert.StartsWith("panels: none", Line("panels:"));
            Assert.Equal(1f, Time.timeScale);
            Assert.Equal("text Wave: \"Wave: 1\"", Line("text Wave"));
            Assert.Equal(GameState.Playing, Manager.CurrentState);
            Assert.Equal(2, Enemies.Count);
        }

        [Fact]
        public void J2_MovingAcceleratesOnTheGroundWithCameraAndAnimation()
        {
            Start();
            Run("move 1 0\nwait 0.1");
            // After 0.1 seconds the x velocity is between 1 and 4.5. After the full second, the
            // speed parameter is above 4.5.
            Assert.InRange(Player.Movement.Velocity.x, 1f, 4.5f);
            Run("wait 1");
            var animator = Player.GetComponent<Animator>();
            // After 1.1 seconds of moving right, the player is 3.5 to 6 units along x, still at
            // height 1, with the camera up to 1.5 units behind.
            Assert.InRange(Player.Position.x, 3.5f, 6f);
            Assert.Equal(1f, Player.Position.y, 3);
            Assert.InRange(game.Scene.Camera.transform.position.x, Player.Position.x - 1.5f, Player.Position.x);
            Assert.True(animator.GetFloat("Speed") > 4.5f);
            Assert.Equal(1f, animator.GetFloat("DirectionX"));
            // Facing right shows as a sprite whose x scale is -1.
            Assert.Equal(-1f, Player.transform.Find("Sprite").localScale.x);
            Run("move 0 -1\nwait 0.5");
            Assert.Equal(-1f, animator.GetFloat("DirectionY"));
            Run("move 0 0\nwait 1");
            Assert.True(animator.GetFloat("Speed") < 0.1f);
        }

        [Fact]
        public void J3_TheCursorBecomesAGroundPointAFlatAimAndTheCrosshair()
        {
            Start();
            Vector2 pixel = ScriptRunner.ScreenPoint(new Vector3(3f, 0f, 4f));
            Run($"aim {pixel.x} {pixel.y}\nwait 0.05");
            Assert.True(Vector3.Distance(new Vector3(3f, 0f, 4f), Player.Aiming.AimPosition) < 0.01f);
            Vector3 aim = Player.Aiming.AimDirection;
            Assert.Equal(0f, aim.y);
            // The player starts over the origin, so the flat direction toward (3, 0, 4) has an x
            // to z ratio of 3/4 = 0.75 whatever its length.
            Assert.Equal(0.75f, aim.x / aim.z, 3);
            Assert.Equal($"crosshair: at {pixel}, white", Line("crosshair"));
        }

        [Fact]
        public void J4_DigitKeysSelectAndTheBarShowsEachTypeWithItsKey()
        {
            // With an icon prefab, under a canvas scaled as a canvas scaler would, each icon's image and key label keep their own scale.
            Host.LoadScene(0);
            var iconPrefab = new GameObject("IconPrefab");
            Host.MarkPrefab(iconPrefab);
            iconPrefab.AddComponent<Image>();
            Host.SetField(game.Scene.Bar.GetComponent<ProjectileSelectionUI>(), "iconPrefab", iconPrefab);
            // The prefab is set and the canvas halved before Start, and the 0.02-second wait
            // follows, so the bar builds its icons from this prefab under the halved scale. Each
            // Icon and KeyText must still end with a local scale of exactly one.
            game.Scene.Bar.parent.localScale = new Vector3(0.5f, 0.5f, 1f);
            Run("wait 0.02");
            Start();
            Assert.All(game.Scene.Bar.GetComponentsInChildren<ProjectileIconUI>().SelectMany(i => new[] { i.transform.Find("Icon"), i.transform.Find("KeyText") }),
                t => Assert.Equal(Vector3.one, t.localScale));
            Assert.Equal("selection: [1] fire selected, [2] lightning available, [3] poison available, [4] ice available, "
                + "[5] water available", Line("selection"));
            // Fire is selected at the start. Key 3 moves the selection to poison and returns fire
            // to available.
            Run("key 3");
            Assert.Equal(Type(3), Shooting.GetSelectedProjectile());
            Assert.Equal("selection: [1] fire available, [2] lightning available, [3] poison selected, [4] ice available, "
                + "[5] water available", Line("selection"));
        }

        [Fact]
        public void J5_FireSpendsAHeartLaunchesAlongTheAimAndSelectsTheNext()
        {
            Start();
            // Aims straight ahead along +z, so the shot should leave near (0, 1, 1.2) with almost
            // no x velocity.
            Aim(new Vector3(0f, 0f, 10f));
            Run("fire");
            Projectile shot = Assert.Single(Shots);
            Assert.Equal(4, Hearts);
            Assert.True(Vector3.Distance(shot.transform.position, new Vector3(0f, 1f, 1.2f)) < 0.2f);
            Vector3 velocity = shot.GetComponent<Rigidbody>().linearVelocity;
            // Flight is flat: y velocity exactly 0, z speed above 5.9 and x speed under 0.01.
            Assert.True(velocity.z > 5.9f && Mathf.Abs(velocity.x) < 0.01f && velocity.y == 0f);
            Assert.StartsWith("selection: [1] fire used, [2] lightning selected", Line("selection"));
            Assert.NotEqual(Color.white, game.Scene.CrosshairImage.color);
            Assert.Equal(1f, Player.GetComponent<Animator>().GetFloat("IsAttacking"));
            // A second fire at once adds no shot, but one 0.2 seconds later does, so the wait
            // between shots ends within 0.2 seconds.
            Run("fire");
            Assert.Single(Shots);
            Run("wait 0.2\nfire");
            Assert.Equal(2, Shots.Count);
        }

        [Fact]
        public void J6_HitsDealDamageAndApplyTheirElements()
        {
            Start();
            // Waits 2 seconds so both wave-one enemies are out before they are walked to.
            Run("wait 2");
            BaseEnemy poisoned = Enemies[0], burnt = Enemies[1];
            Assert.True(Hit(3, poisoned));
            Assert.True(poisoned.GetComponent<StatusEffectManager>().HasEffect(StatusEffectType.Poison));
            // Marks the moment the poison landed. The poisoned enemy is expected at 2 health about
            // 4 seconds later, and gone shortly after that.
            float struck = Time.time + 4f;
            Assert.True(Hit(1, burnt));
            // The fire hit leaves the enemy at 2 of its 3 health, and the burn removes it within
            // 1.1 seconds.
            Assert.Equal(2f, burnt.GetComponent<HealthComponent>().CurrentHealth);
            Assert.True(burnt.GetComponent<StatusEffectManager>().HasEffect(StatusEffectType.Burn));
            Assert.Equal("hit flash", burnt.GetComponentsInChildren<SpriteRenderer>()[0].materials[0].name);
            Assert.True(Until(() => !burnt.gameObject.activeSelf, 1.1f));
            Assert.True(Until(() => Time.time > struck - 0.1f, 4));
            Assert.Equal(2f, poisoned.GetComponent<HealthComponent>().CurrentHealth);
            Assert.True(Until(() => !poisoned.gameObject.activeSelf, 0.2f));
            // Waits for wave two, which holds 3 enemies (J10), and takes one of them as the frozen
            // target.
            Assert.True(Until(() => Enemies.Count == 3, 6));
            BaseEnemy frozen = Enemies[0];
            Assert.True(Hit(4, frozen));
            Assert.True(frozen.GetComponent<StatusEffectManager>().HasEffect(StatusEffectType.Freeze));
            Run("wait 0.2");
            Vector3 still = frozen.transform.position;
            // The check inside Hit runs just before the water shot. It confirms that the frozen
            // enemy stands exactly where it stood 0.2 seconds after the ice hit.
            Assert.True(Hit(5, frozen, () => Assert.Equal(still, frozen.transform.position)));
            Assert.True(frozen.GetComponent<NavMeshAgent>().isStopped);
            Assert.False(frozen.gameObject.activeSelf);
            // Three kills at 20 points each, the amount J11 shows for one enemy, give 60, and the
            // player is still alive.
            Assert.Equal((60, false), (Manager.Score, Player.Health.IsDead));
        }

        [Fact]
        public void J7_AGroundedShotIsPickedUpByWalkingOntoIt()
        {
            Start();
            Aim(new Vector3(0f, 0f, 10f));
            // Fires ahead and walks the same way for 3.5 seconds. By then the shot lies grounded
            // at height 0.15 and is pickupable.
            Run("fire\nmove 0 1\nwait 3.5");
            Projectile flown = Assert.Single(Shots);
            Assert.True(flown.GetComponent<PickupableProjectile>().enabled);
            Assert.Equal(0.15f, flown.transform.position.y, 2);
            (Projectile shot, int hearts) = Collect(1);
            // Firing spent a heart, so the count before the pickup is under 5, and the pickup adds
            // back exactly one.
            Assert.True(hearts < 5);
            Assert.Equal(hearts + 1, Hearts);
            Assert.True(Shooting.IsProjectileAvailable(Type(1)));
            Assert.Equal(1f, Shooting.GetFirePoint(Type(1)).GetComponent<Animator>().GetFloat("IsActive"));
            Vector3 hand = Shooting.GetFirePoint(Type(1)).position;
            float far = Vector3.Distance(shot.transform.position, hand);
            Run("wait 0.4");
            // After the pickup the shot moves toward the fire point: it is closer after 0.4
            // seconds and gone after 0.6 seconds.
            Assert.True(Vector3.Distance(shot.transform.position, hand) < far);
            Run("wait 0.2");
            Assert.False(shot.gameObject.activeSelf);
        }

        [Fact]
        public void J8_AnEnemyShotCostsAHeartThatShakesOffTheDisplayAndRegenerates()
        {
            Start();
            // Standing still lets an enemy shot land within 15 seconds. The hit leaves the player
            // invulnerable and fades the fifth heart before the display settles at 4 of 5.
            Assert.True(Until(() => Hearts < 5, 15));
            Assert.True(Player.Health.IsInvulnerable);
            Assert.Contains("Heart 5 fading", Line("hearts shown"));
            Run("wait 0.4");
            Assert.Equal("hearts shown: 4 of 5", Line("hearts shown"));
            Run("move 1 0\nwait 6.5");
            // Within 6.5 seconds of moving, the lost heart has come back.
            Assert.Equal(5, Hearts);
            Assert.Equal("hearts shown: 5 of 5", Line("hearts shown"));
        }

        [Fact]
        public void J8_WithoutAHeartDisplayTheHealthBarFollowsTheHearts()
        {
            Start();
            var bar = new GameObject("Health Bar");
            var slider = bar.AddComponent<Slider>();
            var hud = ScriptRunner.All<GameHUD>()[0];
            // With the heart display removed and a health bar set, the HUD drives the slider
            // instead. One point of damage out of 5 hearts leaves 4/5 = 0.8.
            Host.SetField(hud, "heartHealthDisplay", null);
            Host.SetField(hud, "healthBar", bar.AddComponent<HealthBar>());
            Player.Health.TakeDamage(1);
            Run("wait 2");
            Assert.Equal(0.8f, slider.value, 1);
        }

        [Fact]
        public void J9_AtZeroHeartsTheGameIsOverAndReloads()
        {
            Start();
            // With no shots fired, the enemies wear the hearts down within 40 seconds, so no kill
            // is scored and the final text reads 0 score and 0 waves.
            Assert.True(Until(() => Player.Health.IsDead, 40));
            Assert.Equal(GameState.GameOver, Manager.CurrentState);
            Assert.StartsWith("panels: game over", Line("panels"));
            Assert.Equal("text FinalScore: \"Final Score: 0 / Waves: 0\"", Line("text FinalScore"));
            PlayerController dead = Player;
            // 3.1 seconds after death the scene has reloaded: the player is a new
            // PlayerController, the comic shows again and hearts are back at 5.
            Run("wait 3.1");
            Assert.NotSame(dead, Player);
            Assert.StartsWith("panels: comic (comic page 1)", Line("panels"));
            Assert.Equal(5, Hearts);
        }

        [Fact]
        public void J10_EachWaveSpawnsRoundThePlayerAndTheNextFollowsItsKills()
        {
            Start();
            // Right after Start only one enemy is out, 9 units from the player on the ground,
            // although the counter already shows 2. The second enemy appears within 1.1 seconds.
            Assert.Equal(9f, Flat(Assert.Single(Enemies).transform.position, Player.Position), 2);
            Assert.Equal("text Enemies: \"Enemies: 2\"", Line("text Enemies"));
            Run("wait 1.1");
            Assert.Equal(2, Enemies.Count);
            Assert.True(Fight(() => Enemies.Count == 0, 20));
            // Two kills at 20 points each give 40.
            Assert.Equal("text Score: \"Score: 40\"", Line("text Score"));
            Assert.Equal("text Enemies: \"Enemies: 0\"", Line("text Enemies"));
            Run("wait 1.9");
            Assert.Equal("text Wave: \"Wave: 1\"", Line("text Wave"));
            Run("wait 0.2");
            // The next wave begins between 1.9 and 2.1 seconds after the last kill and raises the
            // counter to 3.
            Assert.Equal("text Wave: \"Wave: 2\"", Line("text Wave"));
            Assert.Equal("text Enemies: \"Enemies: 3\"", Line("text Enemies"));
        }

        [Fact]
        public void J11_ARangedEnemyStopsInRangeShootsAndGoesBackToThePool()
        {
            Start();
            BaseEnemy enemy = Enemies[0];
            Assert.True(Until(() => ScriptRunner.All<EnemyProjectile>().Any(), 10));
            // The ranged enemy stops 5 units away, within 0.1, before it shoots.
            Assert.InRange(Flat(enemy.transform.position, Player.Position), 4.9f, 5.1f);
            Transform shot = ScriptRunner.All<EnemyProjectile>()[0].transform;
            float far = Vector3.Distance(shot.position, Player.Position);
            Run("wait 0.1");
            // An enemy shot closes about 0.5 units in 0.1 seconds, a speed near 5.
            Assert.InRange(far - Vector3.Distance(shot.position, Player.Position), 0.45f, 0.55f);
            Assert.True(Hit(2, enemy));
            // A single lightning hit deactivates the enemy and scores 20.
            Assert.Equal((false, 20), (enemy.gameObject.activeSelf, Manager.Score));
            Assert.True(Fight(() => Manager.Score == 40, 20));
            Assert.True(Until(() => enemy.gameObject.activeSelf, 2.5f));
            // Once the other wave-one enemy is also killed (score 40), the same object comes back
            // active within 2.5 seconds with its full 3 health.
            Assert.Equal(3f, enemy.GetComponent<HealthComponent>().CurrentHealth);
        }

        [Fact]
        public void J12_TheBossDashesOrTeleportsFiresItsPatternsAndScores()
        {
            Start();
            // Fights through the waves, for at most 90 seconds of game time, until a boss appears.
            // The boss is then the only enemy, with 6 health.
            Assert.True(Fight(() => Enemies.Any(e => e.EnemyType == EnemyType.Boss), 90));
            BaseEnemy boss = Enemies.Single();
            Assert.Equal(6f, boss.GetComponent<HealthComponent>().CurrentHealth);
            var seen = new HashSet<Vector3>();
            int shots = 0;
            // Samples for 4 seconds. The HashSet compares positions with Equals, which is exact
            // per component in the stub, so any movement adds a position. It also keeps the
            // largest number of enemy shots alive at once.
            for (int i = 0; i < 40; i++)
            {
                Run("wait 0.1");
                seen.Add(boss.transform.position);
                shots = Math.Max(shots, ScriptRunner.All<EnemyProjectile>().Count);
            }
            Assert.True(seen.Count > 2 && shots >= 3);
            int score = Manager.Score;
            Assert.True(Fight(() => !boss.gameObject.activeSelf, 60));
            // Killing the boss adds exactly 100 to the score.
            Assert.Equal(score + 100, Manager.Score);
        }

        [Fact]
        public void J13_ClearingTheLastWaveShowsVictoryAndRestartReloads()
        {
            Start();
            // Allows up to 120 seconds of play to clear every wave.
            Assert.True(Fight(() => Manager.CurrentState == GameState.Victory, 120));
            Assert.StartsWith("panels: victory; buttons: Restart", Line("panels"));
            Assert.Equal($"text VictoryText: \"Victory! /  / Final Score: {Manager.Score}\"", Line("text VictoryText"));
            Run("click Restart\nwait 0.1");
            // Restart reloads to the first comic page with the score back at 0.
            Assert.StartsWith("panels: comic (comic page 1)", Line("panels"));
            Assert.Equal("text Score: \"Score: 0\"", Line("text Score"));
        }

        [Fact]
        public void J14_PauseResumeAndRestartAsTheButtonsCallThem()
        {
            Start();
            Run("wait 1\npause");
            Assert.Equal(GameState.Paused, Manager.CurrentState);
            Vector3 at = Enemies[0].transform.position;
            Run("wait 1");
            // xUnit compares with Equals, which is exact per component, so any drift while paused
            // would fail. The NotEqual below likewise needs only the smallest move after resuming.
            Assert.Equal(at, Enemies[0].transform.position);
            Run("resume\nwait 0.5");
            Assert.Equal(GameState.Playing, Manager.CurrentState);
            Assert.NotEqual(at, Enemies[0].transform.position);
            Assert.True(Fight(() => Manager.Score > 0, 10));
            PlayerController player = Player;
            // Restarting from pause resets the score, the state and the time scale but keeps the
            // same player object, unlike the reload after death.
            Run("pause\nrestart");
            Assert.Equal(0, Manager.Score);
            Assert.Equal((GameState.Playing, 1f), (Manager.CurrentState, Time.timeScale));
            Assert.Same(player, Player);
        }

        [Fact]
        public void J15_ObstaclesAreScatteredApartInTheirRectangleAndCleared()
        {
            // Runs without Start, because the obstacles are placed as the scene starts.
            Transform spawner = game.Scene.Spawner.transform;
            Assert.Equal(3, spawner.childCount);
            var spots = Enumerable.Range(0, 3).Select(i => spawner.GetChild(i).position).ToList();
            // Each of the 3 obstacles lies within 6 units of (-20, 20) in both x and z.
            Assert.All(spots, p => Assert.True(Mathf.Abs(p.x + 20f) <= 6f && Mathf.Abs(p.z - 20f) <= 6f));
            // Uses the approximate ==, so a point paired with itself is skipped, and any two
            // different obstacles must be at least 3 units apart.
            Assert.True(spots.All(p => spots.All(q => p == q || Vector3.Distance(p, q) >= 3f)));
            Assert.Contains("[RandomPrefabSpawner] NavMesh rebaked successfully.", log.ToString());
            game.Scene.Spawner.ClearSpawnedObjects();
            Run("wait 0.05");
            // Cleared obstacles are gone after one 0.05-second step.
            Assert.Equal(0, spawner.childCount);
        }

        [Fact]
        public void J16_DecorationsFaceTheCameraSpinShowOneVariantAndPause()
        {
            // The same two clicks as Start plus 0.1 seconds, so the facing scripts have run.
            Run("click Next\nclick Next\nwait 0.1");
            Transform sprite = Player.transform.Find("Sprite"), obstacle = game.Scene.Spawner.transform.GetChild(0);
            Vector3 toCamera = (game.Scene.Camera.transform.position - sprite.position).normalized;
            // A dot product above 0.99 puts the sprite's forward within about 8 degrees of the
            // direction to the camera.
            Assert.True(Vector3.Dot(sprite.forward, toCamera) > 0.99f);
            // Exactly one of the obstacle's first three children is active.
            Assert.Equal(1, Enumerable.Range(0, 3).Count(i => obstacle.GetChild(i).gameObject.activeSelf));
            Assert.Contains("Activated object: Variant", log.ToString());
            Quaternion spin = obstacle.Find("Spinner").rotation;
            var speeds = new HashSet<float>();
            for (int i = 0; i < 30; i++)
            {
                Run("wait 0.1");
                speeds.Add(obstacle.GetComponent<Animator>().speed);
            }
            Assert.NotEqual(spin, obstacle.Find("Spinner").rotation);
            // Over 3 seconds the animator's speed takes exactly the values 0 and 1, paused and
            // running, while the spinner turns.
            Assert.Equal(new HashSet<float> { 0f, 1f }, speeds);
        }

        [Fact]
        public void J17_ObjectPoolSystemSpawnsAndDespawnsThroughTheInstallersPool()
        {
            Start();
            // A fresh ObjectPoolSystem given the container's Projectile pool. A despawned item
            // comes back on the next spawn, and an unregistered type gives null with a log line.
            var pools = new ObjectPoolSystem();
            pools.RegisterPool<Projectile>(game.Container.Resolve<Projectile.Pool>());
            Assert.True(pools.HasPool<Projectile>());
            Projectile item = pools.Spawn<Projectile>();
            Assert.True(item.gameObject.activeSelf);
            pools.Despawn(item);
            Assert.False(item.gameObject.activeSelf);
            Assert.Same(item, pools.Spawn<Projectile>());
            Assert.Null(pools.Spawn<EnemyProjectile>());
            Assert.Contains("Pool for type Game.Weapons.EnemyProjectile not found!", log.ToString());
        }

#pragma warning disable CS0618 // J18 is the obsolete weapon's job.
        [Fact]
        public void J18_TheOldWeaponFiresFromTheProjectilePoolWithItsCooldown()
        {
            Start();
            // Builds the weapon on default settings from CreateInstance and the container's
            // Projectile pool.
            var weapon = new ProjectileWeapon(game.Container.Resolve<Projectile.Pool>(), ScriptableObject.CreateInstance<WeaponSettings>());
            weapon.Fire(new Vector3(0f, 1f, -4f), Vector3.right);
            Projectile shot = Assert.Single(Shots);
            Assert.Equal(new Vector3(0f, 1f, -4f), shot.transform.position);
            Assert.True(Vector3.Dot(shot.transform.forward, Vector3.right) > 0.999f);
            // Right after a shot the weapon refuses to fire, and the next fire is ignored. After
            // 0.25 seconds it fires again.
            Assert.False(weapon.CanFire());
            weapon.Fire(new Vector3(0f, 1f, -6f), Vector3.right);
            Assert.Single(Shots);
            Run("wait 0.25");
            weapon.Fire(new Vector3(0f, 1f, -6f), Vector3.right);
            Assert.Equal(2, Shots.Count);
        }
#pragma warning restore CS0618

        [Fact]
        public void Rules_ShootingWhenAllAreOutOrReturned()
        {
            Start();
            for (int key = 1; key <= 5; key++)
            {
                // Aims 5 units out along each type's own fire point offset, so each shot leaves
                // away from the player. After all five shots, no type is left to select.
                Shoot(key, Player.Position + Shooting.GetFirePoint(Type(key)).localPosition * 5f);
                Run("wait 0.2");
            }
            Assert.Null(Shooting.GetSelectedProjectile());
            Assert.DoesNotContain("selected", Line("selection"));
            int hearts = Hearts;
            // Firing with nothing selected launches nothing and spends no heart.
            Run("wait 0.5\nfire");
            Assert.Equal((5, hearts), (Shots.Count, Hearts));
            // After 2.5 seconds the shots lie grounded. Picking up lightning selects it because
            // nothing was selected, and a later fire pickup leaves lightning selected.
            Run("wait 2.5");
            Collect(2);
            Assert.Equal(Type(2), Shooting.GetSelectedProjectile());
            Collect(1);
            Assert.Equal(Type(2), Shooting.GetSelectedProjectile());
        }

        [Fact]
        public void Rules_AShotCrossingThePlayerInFlightIsNotPickedUp()
        {
            Start();
            Run("key 3");
            // Aims opposite poison's fire point, so the shot flies back across the player. A
            // second later it has spent its heart and is still not available again.
            Aim(Player.Position - Shooting.GetFirePoint(Type(3)).localPosition * 5f);
            Run("fire\nwait 1");
            Assert.Equal(4, Hearts);
            Assert.False(Shooting.IsProjectileAvailable(Type(3)));
        }

        [Fact]
        public void Rules_ATypeWithoutPlayerSettingsDoesNotFire()
        {
            Start();
            // Keeps the player settings of types 1 to 4 only, so water (key 5) has none. Firing it
            // then launches nothing, costs no heart and leaves water available.
            var four = Enumerable.Range(1, 4).Select(k => Shooting.GetProjectilePlayerSettings(Type(k))).ToArray();
            Host.SetField(Shooting, "projectilePlayerSettings", four);
            Run("key 5");
            Aim(new Vector3(-10f, 0f, 3f));
            Run("fire");
            Assert.Empty(Shots);
            Assert.Equal(5, Hearts);
            Assert.True(Shooting.IsProjectileAvailable(Type(5)));
        }

        [Fact]
        public void Rules_AShotWhileInvulnerableCostsNoHeart()
        {
            Start();
            Aim(new Vector3(0f, 0f, 10f));
            // Two shots 0.25 seconds apart cost one heart between them, 5 to 4. The second falls
            // while the player is still invulnerable after the first.
            Run("fire\nwait 0.25\nfire");
            Assert.Equal(2, Shots.Count);
            Assert.Equal(4, Hearts);
        }
    }
}
