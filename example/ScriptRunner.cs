// The example's host part: runs input scripts on the scene as Unity's player, input devices and the scene's events would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Game.Enemies;
using Game.Player;
using Game.Systems;
using Game.Systems.StatusEffects;
using Game.UI;
using Game.Weapons;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;

namespace Game.Example
{
    /// <summary>Loads scene 0, steps frames at 60 a second and executes the commands of an input script.</summary>
    public sealed class ScriptRunner
    {
        /// <summary>
        /// A wait of 0.5 s becomes Round(0.5 * 60) = 30 frames, each stepped by 1/60 s.
        /// </summary>
        public const int FramesPerSecond = 60;

        /// <summary>
        /// Receives Show's text and error lines. Console lines reach it through TimedWriter.
        /// </summary>
        private readonly TextWriter output;

        /// <summary>Loads scene 0 and plays its first frame; the screen and the game's log lines go to output.</summary>
        public ScriptRunner(TextWriter output)
        {
            this.output = output;
            // With invariant culture, script numbers parse and positions print with '.' as the
            // decimal mark on any machine.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            Console.SetOut(new TimedWriter(output));
            GameScene.Register();
            // One frame is played after loading so the scene's first frame has run before any
            // command.
            Host.LoadScene(0);
            Frames(1);
        }

        /// <summary>The references of the scene loaded now (a reload replaces them).</summary>
        public GameScene Scene => GameScene.Current;

        /// <summary>
        /// Read through Scene, so after a restart it resolves from the new scene's context.
        /// </summary>
        public DiContainer Container => Scene.Context.Container;

        /// <summary>Executes every line of a script.</summary>
        public void Run(string script)
        {
            // A trailing '\r' on each line is dropped in Execute, which also splits on it.
            foreach (string line in script.Split('\n'))
            {
                Execute(line);
            }
        }

        /// <summary>Executes one command line; `#` starts a comment.</summary>
        public void Execute(string line)
        {
            // Anything after '#' is cut first. For example, "move 1 0 # right" becomes ["move",
            // "1", "0"].
            string[] w = line.Split('#')[0].Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0)
            {
                return;
            }
            // Taken from the scene loaded now, so commands after a reload act on the new player.
            var player = Scene.Player;
            switch (w[0])
            {
                // "wait 0.01" gives Round(0.6) = 1 frame. A negative time gives no frames.
                case "wait" when w.Length == 2 && float.TryParse(w[1], out float seconds):
                    Frames((int)Math.Round(seconds * FramesPerSecond));
                    break;
                // A zero vector is sent as canceled and not performed, which acts as a release;
                // any other vector is performed.
                case "move" when Point(w, out Vector2 move):
                    player.Movement.OnMove(Host.MakeContext(move, move != Vector2.zero, move == Vector2.zero));
                    break;
                // The cursor is in screen pixels. The same context goes to the aiming and to the
                // crosshair.
                case "aim" when Point(w, out Vector2 cursor):
                    var mouse = Host.MakeContext(cursor, true, false);
                    player.Aiming.OnMousePosition(mouse);
                    Scene.Crosshair.OnMousePosition(mouse);
                    break;
                case "fire":
                    // The fire action's events: the shot, the crosshair's flash and the attack trigger; released a frame later.
                    player.Shooting.OnFire(Host.MakeContext(1f, true, false));
                    Scene.Crosshair.TriggerFireAnimation();
                    player.AnimationController.TriggerAttack();
                    Frames(1);
                    player.Shooting.OnFire(Host.MakeContext(0f, false, true));
                    break;
                // Only digits 1 to 5 are accepted, and one frame follows so the key press is read.
                case "key" when w.Length == 2 && int.TryParse(w[1], out int digit) && digit >= 1 && digit <= 5:
                    Host.PressKey(digit);
                    Frames(1);
                    break;
                // The first button with that name among components on active objects.
                case "click" when w.Length == 2:
                    Button button = All<Button>().FirstOrDefault(b => b.name == w[1]);
                    if (button == null)
                    {
                        output.WriteLine($"? no button {w[1]} on the screen");
                        return;
                    }
                    button.onClick.Invoke();
                    break;
                case "pause":
                    Container.Resolve<GameManager>().PauseGame();
                    break;
                case "resume":
                    Container.Resolve<GameManager>().ResumeGame();
                    break;
                case "restart":
                    Container.Resolve<GameManager>().RestartGame();
                    break;
                case "show":
                    output.Write(Show());
                    break;
                // Known words with the wrong arguments, such as "wait" with no number, also end up
                // here.
                default:
                    output.WriteLine($"? not a command: {line.Trim()}");
                    break;
            }
        }

        /// <summary>Every component of type T on active objects of the loaded scene.</summary>
        public static List<T> All<T>()
        {
            // GetComponentsInChildren skips inactive objects by default, and only the active scene
            // is searched.
            return SceneManager.GetActiveScene().GetRootGameObjects().SelectMany(root => root.GetComponentsInChildren<T>()).ToList();
        }

        /// <summary>The screen pixel where the main camera shows a world point (ScreenPointToRay inverted).</summary>
        public static Vector2 ScreenPoint(Vector3 world)
        {
            Camera camera = Camera.main;
            Vector3 v = Quaternion.Inverse(camera.transform.rotation) * (world - camera.transform.position);
            // fieldOfView * PI / 360 is half the vertical angle in radians, so h is the view's
            // half-height at depth 1.
            float h = MathF.Tan(camera.fieldOfView * MathF.PI / 360f), aspect = (float)Screen.width / Screen.height;
            // A point straight ahead (v.x = v.y = 0) maps to the screen centre. A point with v.x =
            // v.z * h * aspect maps to the right edge.
            return new Vector2((v.x / (v.z * h * aspect) + 1f) * Screen.width / 2f, (v.y / (v.z * h) + 1f) * Screen.height / 2f);
        }

        /// <summary>What the screen shows, read from the components' own state.</summary>
        public string Show()
        {
            GameScene g = Scene;
            var s = new StringBuilder($"--- screen at {Time.time:0.00} s ---\n");
            var panels = new List<string>();
            if (g.Comic.activeInHierarchy)
            {
                panels.Add($"comic ({g.ComicPage.sprite?.name})");
            }
            if (g.GameOverPanel.activeInHierarchy)
            {
                panels.Add("game over");
            }
            if (g.VictoryImage.activeInHierarchy)
            {
                panels.Add("victory");
            }
            string buttons = string.Join(", ", All<Button>().Select(b => b.name));
            s.Append($"panels: {(panels.Count == 0 ? "none" : string.Join(", ", panels))}; buttons: {buttons}\n");
            // Texts whose grandparent is the bar belong to the selection icons and are reported by
            // Icon instead.
            foreach (TextMeshProUGUI text in All<TextMeshProUGUI>().Where(t => t.transform.parent.parent != g.Bar))
            {
                s.Append($"text {text.name}: \"{text.text?.Replace("\n", " / ")}\"\n");
            }
            // Hearts count as shown while active themselves. An alpha below 1 is reported as
            // fading.
            var shown = g.Hearts.Where(h => h.gameObject.activeSelf).ToList();
            string fading = string.Concat(shown.Where(h => h.color.a < 1f).Select(h => $", {h.name} fading (alpha {h.color.a:0.00})"));
            s.Append($"hearts shown: {shown.Count} of {g.Hearts.Length}{fading}\n");
            s.Append($"selection: {string.Join(", ", g.Bar.GetComponentsInChildren<ProjectileIconUI>().Select(Icon))}\n");
            s.Append($"crosshair: at {(Vector2)g.Crosshair.transform.position}, {Name(g.CrosshairImage.color)}\n");
            s.Append(PlayerLine(g.Player));
            foreach (BaseEnemy enemy in All<BaseEnemy>())
            {
                var life = enemy.GetComponent<HealthComponent>();
                var effects = enemy.GetComponent<StatusEffectManager>();
                // Every StatusEffectType value is tested with HasEffect, None included.
                string on = effects == null ? "" : string.Concat(Enum.GetValues<StatusEffectType>().Where(effects.HasEffect).Select(e => ", " + e));
                s.Append($"enemy {enemy.EnemyType} at {At(enemy.transform)}, health {life.CurrentHealth:0.#}/{life.MaxHealth:0.#}{on}\n");
            }
            foreach (Projectile shot in All<Projectile>())
            {
                // An enabled PickupableProjectile is read as meaning the shot lies on the ground.
                string state = shot.GetComponent<PickupableProjectile>().enabled ? "on the ground" : "flying";
                s.Append($"projectile {shot.GetComponentsInChildren<SpriteRenderer>()[0].sprite?.name} {state} at {shot.transform.position}\n");
            }
            var enemyShots = All<EnemyProjectile>();
            if (enemyShots.Count > 0)
            {
                s.Append($"enemy shots flying: {string.Join(" ", enemyShots.Select(e => e.transform.position))}\n");
            }
            return s.ToString();
        }

        // A world position and the screen pixel of the ground under it, where `aim` points at it.
        private static string At(Transform t) => $"{t.position}, screen {ScreenPoint(new Vector3(t.position.x, 0f, t.position.z))}";

        /// <summary>
        /// Direction is read from the Animator's DirectionX and DirectionY floats. A negative x
        /// scale on the Sprite child means the sprite is mirrored.
        /// </summary>
        private static string PlayerLine(PlayerController player)
        {
            var health = player.Health;
            var animator = player.GetComponent<Animator>();
            string state = (health.IsInvulnerable ? ", invulnerable" : "") + (health.IsDead ? ", dead" : "");
            string mirrored = player.transform.Find("Sprite").localScale.x < 0f ? ", sprite mirrored" : "";
            return $"player: at {At(player.transform)}, hearts {health.CurrentHearts}/{health.MaxHearts}{state}, animation speed "
                + $"{animator.GetFloat("Speed"):0.0} direction ({animator.GetFloat("DirectionX"):0.#}, {animator.GetFloat("DirectionY"):0.#}){mirrored}\n";
        }

        private static string Icon(ProjectileIconUI icon)
        {
            Color c = icon.GetComponent<Image>().color;
            // White means selected and gray means available; any other colour is reported as used.
            string state = c == Color.white ? "selected" : c == Color.gray ? "available" : "used";
            string key = icon.transform.Find("KeyText").GetComponent<TextMeshProUGUI>().text;
            return $"[{key}] {icon.transform.Find("Icon").GetComponent<Image>().sprite?.name} {state}";
        }

        private static string Name(Color c) => c == Color.white ? "white" : c == Color.red ? "red" : c.ToString();

        /// <summary>
        /// Needs exactly three words, as in "aim 400 300". Either number failing to parse rejects
        /// the line.
        /// </summary>
        private static bool Point(string[] w, out Vector2 point)
        {
            point = default;
            return w.Length == 3 && float.TryParse(w[1], out point.x) && float.TryParse(w[2], out point.y);
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Host.Step(1f / FramesPerSecond);
            }
        }

        /// <summary>Standard output for the game's Debug lines, each line prefixed with the game time.</summary>
        private sealed class TimedWriter : TextWriter
        {
            private readonly TextWriter inner;

            public TimedWriter(TextWriter inner)
            {
                this.inner = inner;
            }

            public override Encoding Encoding => inner.Encoding;

            /// <summary>
            /// Characters pass through unchanged. Only WriteLine(string) adds the time prefix.
            /// </summary>
            public override void Write(char value) => inner.Write(value);

            public override void WriteLine(string value) => inner.WriteLine($"[{Time.time:0.00} s] {value}");
        }
    }
}
