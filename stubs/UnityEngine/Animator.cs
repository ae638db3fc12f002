// Stand-in for Unity's Animator: parameters set by name or hash are stored and readable; no state machine runs.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>Animation parameters (floats, bools, triggers) and playback speed.</summary>
    public class Animator : Behaviour
    {
        private readonly Dictionary<int, float> _values = new Dictionary<int, float>();

        public float speed { get; set; } = 1f;

        // Stable across runs, so a name and its hash reach the same parameter.
        public static int StringToHash(string name)
        {
            int h = 17;
            foreach (char c in name)
            {
                h = h * 31 + c;
            }
            return h;
        }

        public void SetFloat(int id, float value) => _values[id] = value;

        public void SetBool(int id, bool value) => _values[id] = value ? 1f : 0f;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);

        // A trigger stays set (there is no state machine to consume it).
        public void SetTrigger(int id) => SetBool(id, true);

        public void SetTrigger(string name) => SetTrigger(StringToHash(name));

        public float GetFloat(int id) => _values.GetValueOrDefault(id);

        public float GetFloat(string name) => GetFloat(StringToHash(name));
    }
}
