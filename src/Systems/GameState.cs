/*
 * Lists the phases a game run can be in, from active play to its endings.
 */
using UnityEngine;
using Zenject;
using Game.Signals;
using Game.Player;

namespace Game.Systems
{
    public enum GameState
    {
        Playing,
        Paused,
        GameOver,
        Victory
    }
}
