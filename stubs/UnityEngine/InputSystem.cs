// Stand-in for Unity's Input System: action callback contexts (made by the host) and the keyboard's digit keys.
namespace UnityEngine.InputSystem
{
    /// <summary>An input action; only its callback context is used.</summary>
    public class InputAction
    {
        /// <summary>What an action callback receives: its value and phase.</summary>
        public struct CallbackContext
        {
            internal object value;

            public bool performed { get; internal set; }

            public bool canceled { get; internal set; }

            public TValue ReadValue<TValue>() where TValue : struct => value is TValue v ? v : default;
        }
    }

    /// <summary>A key; wasPressedThisFrame is true for the frame the host presses it.</summary>
    public class KeyControl
    {
        internal bool next;

        public bool wasPressedThisFrame { get; private set; }

        internal void Frame(bool start)
        {
            wasPressedThisFrame = start && next;
            next &= !start;
        }
    }

    /// <summary>The keyboard: digit keys 1 to 5.</summary>
    public class Keyboard
    {
        internal readonly KeyControl[] digits = { new KeyControl(), new KeyControl(), new KeyControl(), new KeyControl(), new KeyControl() };

        public static Keyboard current { get; } = new Keyboard();

        public KeyControl digit1Key => digits[0];

        public KeyControl digit2Key => digits[1];

        public KeyControl digit3Key => digits[2];

        public KeyControl digit4Key => digits[3];

        public KeyControl digit5Key => digits[4];

        internal void Frame(bool start)
        {
            foreach (KeyControl k in digits)
            {
                k.Frame(start);
            }
        }
    }
}
