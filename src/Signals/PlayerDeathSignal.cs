using UnityEngine;

namespace Game.Signals
{
    /// <summary>
    /// Signal fired when the player dies
    /// </summary>
    public class PlayerDeathSignal
    {
    }
}
