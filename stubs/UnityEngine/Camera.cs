// Stand-in for Unity's Camera and Screen: a perspective camera (fieldOfView 60) on a 1920 x 1080 screen.
using System;

namespace UnityEngine
{
    /// <summary>A perspective camera; main is the first enabled one tagged MainCamera.</summary>
    public class Camera : Behaviour
    {
        private const float Near = 0.3f;

        public float fieldOfView { get; } = 60f;

        public static Camera main
        {
            get
            {
                foreach (Camera c in SceneObjects<Camera>())
                {
                    if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }

        // A ray from the near plane through the screen point (pixels, origin bottom left).
        public Ray ScreenPointToRay(Vector3 pos)
        {
            float h = (float)Math.Tan(fieldOfView * Math.PI / 360.0);
            var d = new Vector3((2f * pos.x / Screen.width - 1f) * h * Screen.width / Screen.height, (2f * pos.y / Screen.height - 1f) * h, 1f);
            Quaternion r = transform.rotation;
            return new Ray(transform.position + r * (d * Near), r * d);
        }
    }

    /// <summary>The screen's size in pixels.</summary>
    public static class Screen
    {
        public static int width => 1920;

        public static int height => 1080;
    }
}
