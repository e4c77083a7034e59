// Stand-in for the Unity engine (not Unity itself): objects, components, transforms, and
// Instantiate/Destroy with Unity's rules. The frame loop that calls the scripts is in Host.cs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        /// <summary>
        /// Unlike Unity, which copies only serialized fields when instantiating, the copying below
        /// takes every instance field, private and non-serialized ones included.
        /// </summary>
        string objectName;
        public virtual string name { get => objectName; set => objectName = value; }
        internal bool destroyed;
        internal virtual bool Alive => !destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || !a.Alive, bNull = b is null || !b.Alive;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);

        // A game object goes at the end of the frame, children included; an asset such as a mesh
        // goes at once.
        public static void Destroy(Object obj)
        {
            // A component passed here stays alive, since Component.Alive looks only at its game
            // object, unlike Unity, which removes the component from its object.
            if (obj is GameObject go) Host.pendingDestroy.Add(go);
            else obj.destroyed = true;
        }

        // The components of type T on the active objects of the scene.
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            var found = new List<T>();
            foreach (GameObject go in Host.sceneObjects)
            {
                if (go.destroyed || !go.activeInHierarchy) continue;
                foreach (Component c in go.components) if (c is T t) found.Add(t);
            }
            return found.ToArray();
        }


        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            (T)Clone(original, t => { t.position = position; t.rotation = rotation; });

        static Object Clone(Object original, Action<Transform> place)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Copy(source, null, map);
            copy.name = source.name + "(Clone)";
            place?.Invoke(copy.transform);
            Host.Wake(copy);
            return map[original];
        }

        // Copies the hierarchy into the scene, then the components' field values, with references
        // into the original's hierarchy pointed at their counterparts in the copy.
        static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType());
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.active = source.active;
            map[source] = copy;
            Transform from = source.transform, to = copy.transform;
            map[from] = to;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            if (from is RectTransform rect) ((RectTransform)to).sizeDelta = rect.sizeDelta;
            if (parent != null) { to.parentTransform = parent; parent.children.Add(to); }
            foreach (Component component in source.components)
            {
                if (component is Transform) continue;
                var c = (Component)Activator.CreateInstance(component.GetType());
                c.gameObject = copy;
                copy.components.Add(c);
                map[component] = c;
            }
            foreach (Transform child in from.children) Copy(child.gameObject, to, map);
            if (parent == null)
            {
                foreach (var pair in map)
                {
                    if (pair.Key is Component original && !(original is Transform)) CopyFields(original, (Component)pair.Value, map);
                }
            }
            return copy;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(from);
                    if (value is Object o && map.TryGetValue(o, out Object counterpart)) value = counterpart;
                    else if (value is Object[] array)
                    {
                        var remapped = (Object[])Array.CreateInstance(value.GetType().GetElementType(), array.Length);
                        for (int i = 0; i < array.Length; i++)
                            remapped[i] = array[i] is not null && map.TryGetValue(array[i], out Object c) ? c : array[i];
                        value = remapped;
                    }
                    f.SetValue(to, value);
                }
            }
            to.OnCopied();
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, inScene;
        public Transform transform { get; private set; }
        public string tag = "Untagged";
        public int layer;

        // A RectTransform among the types makes a UI object.
        public GameObject(string name, params Type[] components) : this(name, true, components) { }

        internal GameObject(string name, bool inScene, params Type[] components)
        {
            this.name = name;
            this.inScene = inScene;
            transform = Array.IndexOf(components, typeof(RectTransform)) >= 0 ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            if (inScene) Host.sceneObjects.Add(this);
            foreach (Type type in components) if (!typeof(Transform).IsAssignableFrom(type)) AddComponent(type);
        }

        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool value)
        {
            active = value;
            if (value) Host.Wake(this);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components) if (c is T t) return t;
            return default;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type);
            c.gameObject = this;
            components.Add(c);
            Host.Wake(this);
            return c;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        internal override bool Alive => !gameObject.destroyed;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        // The object's own components first, then its active children's, depth first.
        public T[] GetComponentsInChildren<T>()
        {
            var found = new List<T>();
            Collect(transform, found);
            return found.ToArray();
        }

        static void Collect<T>(Transform t, List<T> found)
        {
            if (!t.gameObject.activeInHierarchy) return;
            foreach (Component c in t.gameObject.components) if (c is T item) found.Add(item);
            foreach (Transform child in t.children) Collect(child, found);
        }

        internal virtual void OnCopied() { }
    }

    public class MonoBehaviour : Component
    {
        internal bool awoken, started;
        internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();

        // Runs to the first yield now; the host resumes it once a frame.
        public void StartCoroutine(IEnumerator routine)
        {
            if (routine.MoveNext()) coroutines.Add(routine);
        }
    }

    public class Transform : Component
    {
        /// <summary>
        /// There is no scale in this stub, so localToWorldMatrix and TransformPoint ignore it,
        /// unlike Unity, where the transform's scale enters both.
        /// </summary>
        internal Vector3 localPosition;
        internal Quaternion localRotation = Quaternion.identity;
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        // Setting the parent keeps the world pose.
        public Transform parent
        {
            get => parentTransform;
            set
            {
                Vector3 p = position;
                Quaternion r = rotation;
                parentTransform?.children.Remove(this);
                parentTransform = value;
                value?.children.Add(this);
                position = p;
                rotation = r;
            }
        }

        public Vector3 forward => rotation * Vector3.forward;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public Matrix4x4 localToWorldMatrix => Matrix4x4.TR(position, rotation);

        public Vector3 TransformPoint(Vector3 point) => position + rotation * point;
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 point) => Quaternion.Inverse(rotation) * (point - position);

        public void LookAt(Vector3 worldPosition, Vector3 worldUp) => rotation = Quaternion.LookRotation(worldPosition - position, worldUp);

        // In local space, in degrees.
        public void Rotate(Vector3 eulers) => rotation = rotation * Quaternion.Euler(eulers);
        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }
}
