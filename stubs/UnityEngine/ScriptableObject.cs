// Stand-in for Unity's ScriptableObject: data assets made with CreateInstance.
using System;

namespace UnityEngine
{
    /// <summary>A data asset outside any scene.</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
    }
}
