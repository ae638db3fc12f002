/*
 * Checks the timed animations of the hit flash, the heart display and the mobile boss by counting
 * 1/60 s frames from a fresh empty scene. Each helper builds one component and sets its serialized
 * fields through Host.SetField. The tests then read materials, visibility, colors, positions and
 * the boss collider just before and after each animation ends, and check that all return to their
 * resting values.
 */
using Game.Enemies;
using Game.Systems;
using Game.UI;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Game.Tests
{
    /// <summary>Rules of the tweened behaviour: hit effect, heart display and the mobile boss's moves.</summary>
    public class TweenRuleTests
    {
        public TweenRuleTests()
        {
            Host.RegisterScene(99, () => { });
            Host.LoadScene(99);
            Time.timeScale = 1f;
        }

        private static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Host.Step(1f / 60f);
            }
        }

        /// <summary>
        /// Two renderers, the child's with two material slots, so the flash must swap every slot on
        /// every renderer in the hierarchy; a 0.25 s flash is 15 frames.
        /// </summary>
        private static HitEffectController MakeEnemy(out Renderer top, out Renderer child, out Material hit)
        {
            var enemy = new GameObject("Enemy");
            var body = new GameObject("Body");
            body.transform.SetParent(enemy.transform);
            top = enemy.AddComponent<SpriteRenderer>();
            child = body.AddComponent<SpriteRenderer>();
            top.materials = new[] { new Material() };
            child.materials = new[] { new Material(), new Material() };
            enemy.transform.localPosition = new Vector3(1f, 2f, 3f);
            enemy.transform.localScale = new Vector3(2f, 2f, 2f);
            var effect = enemy.AddComponent<HitEffectController>();
            Host.SetField(effect, "hitMaterial", hit = new Material());
            Host.SetField(effect, "flashDuration", 0.25f);
            return effect;
        }

        private static void AssertAtRest(Transform t)
        {
            // Vector3 == allows a tiny tolerance, so these check the rest pose to within it.
            Assert.True(t.localPosition == new Vector3(1f, 2f, 3f), "position " + t.localPosition);
            Assert.True(t.localScale == new Vector3(2f, 2f, 2f), "scale " + t.localScale);
        }

        [Fact]
        public void HitFlashesForFlashDurationAndLeavesPositionAndScaleAsTheyWere()
        {
            var effect = MakeEnemy(out Renderer top, out Renderer child, out Material hit);
            Material[] own = top.materials, ownChild = child.materials;

            effect.PlayHitEffect();
            // At 14 frames every slot shows the hit material; by 16 the renderers' own materials
            // are back, either side of the 15-frame flash.
            Frames(14);
            Assert.Equal(new[] { hit }, top.materials);
            Assert.Equal(new[] { hit, hit }, child.materials);
            Frames(2);
            Assert.Equal(own, top.materials);
            Assert.Equal(ownChild, child.materials);
            // After 36 frames in all, any movement or scaling has settled back to the starting
            // pose.
            Frames(20);
            AssertAtRest(effect.transform);
        }

        [Fact]
        public void SecondHitDuringTheEffectFlashesForFlashDurationAndLeavesScaleAsItWas()
        {
            var effect = MakeEnemy(out Renderer top, out _, out Material hit);
            effect.PlayHitEffect();
            Frames(3);
            // The second hit at frame 3 restarts the flash, so at frame 17, past the first hit's
            // 15, it still shows. 30 more frames bring back the rest pose with no compounding of
            // the two animations.
            effect.PlayHitEffect();
            Frames(14);
            Assert.Equal(new[] { hit }, top.materials);
            Frames(30);
            AssertAtRest(effect.transform);
        }

        private static HeartHealthDisplay MakeDisplay(out Image[] hearts)
        {
            var go = new GameObject("Hearts");
            // Inactive while the component is added, so its Awake waits for SetActive(true), after
            // the heart array is set.
            go.SetActive(false);
            var display = go.AddComponent<HeartHealthDisplay>();
            hearts = new Image[5];
            for (int i = 0; i < hearts.Length; i++)
            {
                hearts[i] = new GameObject("Heart" + i).AddComponent<Image>();
                hearts[i].transform.SetParent(go.transform);
            }
            Host.SetField(display, "heartImagesArray", hearts);
            go.SetActive(true);
            return display;
        }

        private static void AssertShown(Image[] hearts, params bool[] shown)
        {
            for (int i = 0; i < shown.Length; i++)
            {
                Assert.True(shown[i] == hearts[i].gameObject.activeSelf, "heart " + i);
            }
        }

        [Fact]
        public void LostHeartHidesWhenItsAnimationEndsAndShowsAgainWhenRegained()
        {
            var display = MakeDisplay(out Image[] hearts);
            Vector2 anchor = hearts[4].rectTransform.anchoredPosition;

            display.SetHealth(4, 5);
            // The lost heart stays shown while its animation plays and is hidden between frames 16
            // and 19.
            Frames(16);
            AssertShown(hearts, true, true, true, true, true);
            Frames(3);
            AssertShown(hearts, true, true, true, true, false);

            // Regaining shows it at once, white and back at its starting anchor.
            display.SetHealth(5, 5);
            AssertShown(hearts, true, true, true, true, true);
            Assert.True(hearts[4].color == Color.white);
            Assert.True(hearts[4].rectTransform.anchoredPosition == anchor);

            // Regained while its loss is still shaking and fading: shown, white and in place for good.
            display.SetHealth(4, 5);
            Frames(9);
            display.SetHealth(5, 5);
            Assert.True(hearts[4].color == Color.white);
            Assert.True(hearts[4].rectTransform.anchoredPosition == anchor);
            Frames(30);
            AssertShown(hearts, true, true, true, true, true);
            Assert.True(hearts[4].color == Color.white);
            Assert.True(hearts[4].rectTransform.anchoredPosition == anchor);
        }

        [Fact]
        public void SetMaxHeartsResetsTheDisplayToFull()
        {
            var display = MakeDisplay(out Image[] hearts);
            display.SetHealth(2, 5);
            Frames(30);
            AssertShown(hearts, true, true, false, false, false);

            // Four hearts are shown again at once, whatever the earlier health.
            display.SetMaxHearts(4);
            AssertShown(hearts, true, true, true, true);
            // Full again: losing one from four animates heart 3.
            display.SetHealth(3, 4);
            // Heart 3 stays shown right after the loss while it animates; heart 4, beyond the
            // four, stays hidden.
            AssertShown(hearts, true, true, true, true, false);
            Frames(30);
            AssertShown(hearts, true, true, true, false, false);
        }

        private static MobileBossMovement MakeBoss(out Collider collider, out Transform target)
        {
            var settings = ScriptableObject.CreateInstance<MobileBossSettings>();
            // Alternate, with both cooldowns at 0.5 s (30 frames); the boss starts at the origin
            // and the target at (10, 1, 5).
            Host.SetField(settings, "movementChoice", MovementChoice.Alternate);
            Host.SetField(settings, "dashCooldown", 0.5f);
            Host.SetField(settings, "teleportCooldown", 0.5f);
            var prefab = new GameObject("Boss");
            Host.MarkPrefab(prefab);
            prefab.AddComponent<SphereCollider>();
            prefab.AddComponent<MobileBossMovement>();
            var container = new DiContainer();
            container.BindInstance(settings);
            var boss = container.InstantiatePrefab(prefab).GetComponent<MobileBossMovement>();
            target = new GameObject("Player").transform;
            target.position = new Vector3(10f, 1f, 5f);
            boss.SetTarget(target);
            collider = boss.GetComponent<Collider>();
            return boss;
        }

        private static void AssertRange(float distance, float min, float max)
        {
            Assert.InRange(distance, min - 1e-3f, max + 1e-3f);
        }

        [Fact]
        public void AlternateDashesWithoutColliderThenTeleportsEachWithinItsDistances()
        {
            var boss = MakeBoss(out Collider collider, out Transform target);
            for (int i = 0; i < 8; i++)
            {
                Vector3 start = boss.transform.position;
                // The dash call leaves the boss where it was and turns the collider off. The
                // collider is still off at frame 20 and back on by 26, with the boss 5.6 to 8 from
                // the target.
                boss.PerformMovement();
                Assert.False(collider.enabled);
                Assert.True(boss.transform.position == start);
                Frames(20);
                Assert.False(collider.enabled);
                Frames(6);
                Assert.True(collider.enabled);
                AssertRange(Vector3.Distance(boss.transform.position, target.position), 5.6f, 8f);
                Frames(6);

                // The next move is a teleport: immediate, collider untouched, landing 5 to 10 from
                // the target. Each move comes 32 frames (about 0.53 s) after the one before, past
                // the 0.5 s cooldowns.
                boss.PerformMovement();
                Assert.True(collider.enabled);
                AssertRange(Vector3.Distance(boss.transform.position, target.position), 5f, 10f);
                Frames(32);
            }
        }

        [Fact]
        public void StopInMidDashTurnsTheColliderBackOnAndHaltsTheDash()
        {
            var boss = MakeBoss(out Collider collider, out _);
            boss.PerformMovement();
            Frames(6);
            // Stopping 6 frames into the dash turns the collider on at once, and the boss stays
            // where it stopped for the next 30 frames.
            boss.Stop();
            Assert.True(collider.enabled);
            Vector3 stopped = boss.transform.position;
            Frames(30);
            Assert.True(collider.enabled);
            Assert.True(boss.transform.position == stopped);
        }
    }
}
