// Stand-in for Unity's coroutine types: YieldInstruction, WaitForSeconds and Coroutine.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>Base of what a coroutine can yield.</summary>
    public class YieldInstruction
    {
    }

    /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A running coroutine: resumed each frame after Update, until it ends or its object goes.</summary>
    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal float wait;
        internal int frame;
        internal bool done;

        // Runs to the next yield; false once finished.
        internal bool Run()
        {
            try
            {
                if (!routine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }
            wait = routine.Current is WaitForSeconds w ? Time.time + w.seconds : 0f;
            frame = Time.frame;
            return true;
        }
    }
}
