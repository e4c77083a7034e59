// Stand-in for the Unity engine (not Unity API): the host's side, which Unity's editor and player
// do for a real game. It starts a fresh scene, makes prefabs (asset objects that get no life-cycle
// calls and that physics does not see), registers them for Resources.Load, sets the touches and
// the screen size, and runs frames with a fixed step. Nothing is drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> sceneObjects = new List<GameObject>();
        internal static readonly List<GameObject> pendingDestroy = new List<GameObject>();
        static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>The URLs that Application.OpenURL was given, in order (the phone would open them).</summary>
        public static readonly List<string> OpenedURLs = new List<string>();

        public static void NewScene()
        {
            sceneObjects.Clear();
            pendingDestroy.Clear();
            resources.Clear();
            OpenedURLs.Clear();
            Input.touches = new Vector2[0];
        }

        public static GameObject Prefab(string name, params Type[] components) => new GameObject(name, false, components);
        public static void Register(string path, Object asset) => resources[path] = asset;
        internal static Object Load(string path) => resources.TryGetValue(path, out Object asset) ? asset : null;

        public static void SetTouches(params Vector2[] positions) => Input.touches = positions;
        public static void SetScreen(int width, int height) { Screen.width = width; Screen.height = height; }

        /// <summary>Each frame: Start for new components, FixedUpdate, Update, coroutines, then the destroys.</summary>
        public static void RunFrames(int frames, float step = 0.02f)
        {
            Time.deltaTime = Time.fixedDeltaTime = step;
            for (int frame = 0; frame < frames; frame++)
            {
                var behaviours = new List<MonoBehaviour>();
                foreach (GameObject go in sceneObjects)
                {
                    if (!go.activeInHierarchy) continue;
                    foreach (Component c in go.components) if (c is MonoBehaviour b && b.awoken) behaviours.Add(b);
                }
                foreach (MonoBehaviour b in behaviours) if (!b.started && Live(b)) { b.started = true; Call(b, "Start"); }
                foreach (MonoBehaviour b in behaviours) if (Live(b)) Call(b, "FixedUpdate");
                foreach (MonoBehaviour b in behaviours) if (Live(b)) Call(b, "Update");
                foreach (MonoBehaviour b in behaviours)
                {
                    if (!Live(b)) continue;
                    foreach (IEnumerator routine in b.coroutines.ToArray()) if (!routine.MoveNext()) b.coroutines.Remove(routine);
                }
                foreach (GameObject go in pendingDestroy.ToArray()) DestroyNow(go);
                pendingDestroy.Clear();
                sceneObjects.RemoveAll(go => go.destroyed);
            }
        }

        static bool Live(MonoBehaviour b) => !b.gameObject.destroyed && b.gameObject.activeInHierarchy;

        static void DestroyNow(GameObject go)
        {
            go.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
            go.transform.parentTransform?.children.Remove(go.transform);
        }

        // Awake, once, for the components of an active scene object and of its children.
        internal static void Wake(GameObject go)
        {
            if (!go.inScene || go.destroyed || !go.activeInHierarchy) return;
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour b && !b.awoken) { b.awoken = true; Call(b, "Awake"); }
            }
            foreach (Transform child in go.transform.children.ToArray()) Wake(child.gameObject);
        }

        static void Call(MonoBehaviour b, string name)
        {
            var key = (b.GetType(), name);
            if (!methods.TryGetValue(key, out MethodInfo method))
            {
                method = b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
                methods[key] = method;
            }
            method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, null, null);
        }
    }
}
