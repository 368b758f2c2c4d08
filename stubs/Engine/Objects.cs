// Stand-in for Unity's object model (UnityEngine): objects, game objects, components, transforms,
// behaviours and coroutines, and the components whose state the scripts set. The scene itself
// is kept by Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        string objectName;
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;

        public static Object Instantiate(Object original) => Engine.Copy(original, null);

        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) =>
            Engine.Copy(original, t => { t.position = position; t.rotation = rotation; });

        /// <summary>
        /// Takes the object out at once, where Unity delays destruction until after the current
        /// Update loop.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is GameObject go)
                Engine.Remove(go);
            else if (obj is Component c)
                c.gameObject.components.Remove(c);
            obj.destroyed = true;
        }

        // No other scene is ever loaded here, so there is nothing to keep an object through.
        public static void DontDestroyOnLoad(Object target) { }

        public static Object[] FindObjectsOfType(Type type)
        {
            Object[] found = Engine.Active().SelectMany(g => g.components.Prepend<Object>(g)).Where(type.IsInstanceOfType).ToArray();
            Array typed = Array.CreateInstance(type, found.Length);
            Array.Copy(found, typed, found.Length);
            return (Object[])typed;
        }

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeSelf = true;
        public string tag = "Untagged";

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Attach(new Transform());
            Engine.Scene.Add(this);
            foreach (Type type in components)
                AddComponent(type);
        }

        public Transform transform => (Transform)components[0];

        internal bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        internal Component Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
            return c;
        }

        public Component AddComponent(Type type) => Attach((Component)Activator.CreateInstance(type));

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public void SetActive(bool value) => activeSelf = value;

        /// <summary>
        /// Matches the whole name only, where Unity's GameObject.Find also reads a name holding a
        /// slash as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.Active().FirstOrDefault(g => g.name == name);

        /// <summary>
        /// A tag on no active object, defined or not, gives null here, where Unity throws for a tag
        /// that is not defined.
        /// </summary>
        public static GameObject FindWithTag(string tag) => Engine.Active().FirstOrDefault(g => g.tag == tag);
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponents<T>() => gameObject.GetComponents<T>();

        // A field-by-field copy for Instantiate.
        internal virtual Component Copy() => (Component)MemberwiseClone();

        // What the screen text shows of the component beside its type.
        internal virtual string State() => "";
    }

    public class Transform : Component
    {
        Transform parentTransform;
        internal List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        // Keeps the world position and rotation, as Unity does.
        public Transform parent
        {
            get => parentTransform;
            // Keeps the world position and rotation but not the world scale, which Unity's parent
            // setter keeps as well.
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

        Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 position
        {
            get => parentTransform == null ? localPosition
                : parentTransform.position + parentTransform.rotation * Vector3.Scale(parentTransform.lossyScale, localPosition);
            set
            {
                if (parentTransform == null) { localPosition = value; return; }
                Vector3 l = Quaternion.Inverse(parentTransform.rotation) * (value - parentTransform.position), s = parentTransform.lossyScale;
                localPosition = new Vector3(l.x / s.x, l.y / s.y, l.z / s.z);
            }
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        /// <summary>
        /// Looks only at direct children by exact name, where Unity's Transform.Find also follows a
        /// path with slashes.
        /// </summary>
        public Transform Find(string name) => children.FirstOrDefault(c => c.name == name);

        public Transform FindChild(string name) => Find(name);

        public void Rotate(Vector3 eulers) => localRotation = localRotation * Quaternion.Euler(eulers);

        public void Rotate(float x, float y, float z) => Rotate(new Vector3(x, y, z));

        // As in Unity, a null or destroyed target leaves the rotation as it is.
        public void LookAt(Transform target)
        {
            if (target)
                rotation = Quaternion.LookRotation(target.position - position);
        }

        internal override Component Copy()
        {
            Transform t = (Transform)base.Copy();
            t.parentTransform = null;
            t.children = new List<Transform>();
            return t;
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Run(this, routine);

        public Coroutine StartCoroutine(string methodName) => StartCoroutine((IEnumerator)Engine.Call(this, methodName));

        internal override Component Copy()
        {
            MonoBehaviour b = (MonoBehaviour)base.Copy();
            b.started = false;
            return b;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        internal int steppedInFrame;
    }

    public class Camera : Component
    {
        const float FieldOfView = 60;

        public static Camera main => GameObject.FindWithTag("MainCamera")?.GetComponent<Camera>();

        // A perspective camera with Unity's default 60 degree vertical field of view.
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = MathF.Tan(FieldOfView * Mathf.Deg2Rad / 2) * p.z, aspect = (float)Screen.width / Screen.height;
            return new Vector3(0.5f + p.x / (h * aspect) / 2, 0.5f + p.y / h / 2, p.z);
        }
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        internal override string State() => isPlaying ? "playing" : "stopped";
    }

    public class Animator : Component
    {
        Dictionary<string, bool> bools = new Dictionary<string, bool>();

        public void SetBool(string name, bool value) => bools[name] = value;

        public bool GetBool(string name) => bools.GetValueOrDefault(name);

        internal override string State() => string.Join(" ", bools.Select(b => b.Key + "=" + b.Value));

        internal override Component Copy()
        {
            Animator a = (Animator)base.Copy();
            a.bools = new Dictionary<string, bool>(bools);
            return a;
        }
    }

    public class GUIText : Component
    {
        public string text;

        internal override string State() => "\"" + text?.Replace("\n", "\\n") + "\"";
    }

    public class GUITexture : Component
    {
        public Texture2D texture;

        internal override string State() => texture?.name ?? "none";
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;

        internal override string State() => "\"" + text + "\" " + color;
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
        public Sprite sprite;

        internal override string State() => color + " " + (sprite?.texture.name ?? "no sprite");
    }

    public class LineRenderer : Component
    {
        Vector3[] positions = new Vector3[0];
        public bool useWorldSpace = true;

        public void SetVertexCount(int count) => Array.Resize(ref positions, count);

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];

        internal override string State() => positions.Length + " points " + string.Join(" ", positions);

        internal override Component Copy()
        {
            LineRenderer l = (LineRenderer)base.Copy();
            l.positions = (Vector3[])positions.Clone();
            return l;
        }
    }

    public class Texture2D : Object
    {
        public int width { get; }
        public int height { get; }

        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Nothing is drawn here, so the pixels are not kept.
        public void SetPixels(Color[] colors) { }

        public void Apply() { }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        /// <summary>
        /// The rectangle, pivot and pixels per unit are ignored, where Unity builds the sprite from
        /// them.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, name = texture.name };
    }

    public class Material : Object { }

    public class Font : Object { }

    public static class RenderSettings
    {
        public static Material skybox;
    }
}
