// Stand-in for Unity's coroutine types: WaitForSeconds and Coroutine.
using System;
using System.Collections;

namespace UnityEngine
{
    /// <summary>Suspends a coroutine for the given seconds of scaled time.</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>A running coroutine: resumed each frame after Update, until it ends or its object goes.</summary>
    internal sealed class Coroutine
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
