// Stand-in for Unity's Application: the game is always playing.
namespace UnityEngine
{
    /// <summary>Runtime state of the player.</summary>
    public static class Application
    {
        public static bool isPlaying => true;
    }
}
