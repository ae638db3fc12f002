// Stand-in for Unity's rendering types: Renderer, SpriteRenderer, TrailRenderer, ParticleSystem, Material, Sprite, Gizmos.
// Nothing is drawn: each keeps the state the game writes, for the host or a test to read.
namespace UnityEngine
{
    /// <summary>Draws its object with materials.</summary>
    public class Renderer : Component
    {
        private Material[] _materials = new Material[0];

        // Get returns a copy of the array, as Unity's does.
        public Material[] materials
        {
            get => (Material[])_materials.Clone();
            set => _materials = (Material[])value.Clone();
        }
    }

    /// <summary>Draws a sprite tinted by a color.</summary>
    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }

        public Color color { get; set; } = Color.white;
    }

    /// <summary>Draws a trail behind a moving object.</summary>
    public class TrailRenderer : Renderer
    {
        public bool emitting { get; set; } = true;

        public Color startColor { get; set; } = Color.white;

        public Color endColor { get; set; } = Color.white;

        public void Clear()
        {
            // No trail points are kept, as nothing renders; there is nothing to remove.
        }
    }

    /// <summary>A particle effect; Play marks it playing.</summary>
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }

    /// <summary>A material asset.</summary>
    public class Material : Object
    {
    }

    /// <summary>A sprite asset.</summary>
    public class Sprite : Object
    {
    }

    /// <summary>Editor gizmos: never drawn (OnDrawGizmos is never called).</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }

        public static void DrawLine(Vector3 from, Vector3 to)
        {
        }

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }

        public static void DrawWireSphere(Vector3 center, float radius)
        {
        }
    }
}
