using UnityEngine;
using Zenject;
using DG.Tweening;

namespace Systems
{
    /// <summary>
    /// Shape of the spawn area around the player.
    /// </summary>
    public enum SpawnAreaType
    {
        /// <summary>
        /// Member order sets the values saved in serialized settings.
        /// </summary>
        Rectangle,  // Rectangular area with width and depth
        Circle      // Circular area with radius
    }
}
