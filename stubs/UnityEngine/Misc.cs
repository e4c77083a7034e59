// Stand-in for the Unity engine (not Unity itself): camera, screen, touch input, time, resources,
// the phone's URL opening, and the attributes and types that the scripts name. Nothing is drawn.
using System;

namespace UnityEngine
{
    public class Camera : Component
    {
        public float fieldOfView = 60f;

        // The camera on the object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>()) if (camera.gameObject.tag == "MainCamera") return camera;
                return null;
            }
        }

        // A perspective ray from the camera's position through the screen point.
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = MathF.Tan(fieldOfView * MathF.PI / 360f);
            float aspect = (float)Screen.width / Screen.height;
            var local = new Vector3((2f * position.x / Screen.width - 1f) * tan * aspect, (2f * position.y / Screen.height - 1f) * tan, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
    }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Input
    {
        internal static Vector2[] touches = new Vector2[0];
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => new Touch { position = touches[index] };
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float fixedDeltaTime { get; internal set; }
    }

    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Host.Load(path) as T;
    }

    public static class Application
    {
        public static void OpenURL(string url) => Host.OpenedURLs.Add(url);
    }

    public class HideInInspector : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public struct LocationInfo { }
}
