// Stand-in for Unity's LayerMask: a bit mask of layers, convertible to and from int.
namespace UnityEngine
{
    /// <summary>Layer bit mask (bit n set means layer n is included).</summary>
    public struct LayerMask
    {
        public int value { get; set; }

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
    }
}
