// A plain stand-in for the Unity engine, which can't run here: the members the scripts and scene use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }

        public static Vector2 zero => new(0, 0);
        public static Vector2 up => new(0, 1);
        public static Vector2 left => new(-1, 0);
        public static Vector2 right => new(1, 0);

        public void Normalize() { Vector3 v = this; v.Normalize(); this = v; }

        public static float Distance(Vector2 a, Vector2 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y));

        public static Vector2 operator *(Vector2 a, float d) => new(a.x * d, a.y * d);
        public static implicit operator Vector2(Vector3 v) => new(v.x, v.y);
        public static implicit operator Vector3(Vector2 v) => new(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z = 0) { this.x = x; this.y = y; this.z = z; }

        public void Normalize()
        {
            float length = (float)Math.Sqrt(x * x + y * y + z * z);
            this = length > 1e-5f ? this * (1 / length) : new(0, 0);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => a + -b;
        public static Vector3 operator -(Vector3 a) => a * -1;
        public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    }

    public struct Quaternion
    {
        public static Quaternion identity => new();
    }

    public enum KeyCode { None, LeftArrow, RightArrow, Space, F }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new(), last = new();

        public static void Hold(params KeyCode[] keys)
        {
            last = held;
            held = new HashSet<KeyCode>(keys);
        }

        /// <summary>
        /// The axis name is ignored, and the result is right arrow minus left arrow. Unity reads
        /// the named axis from its input settings.
        /// </summary>
        public static float GetAxisRaw(string axis) => (held.Contains(KeyCode.RightArrow) ? 1 : 0) - (held.Contains(KeyCode.LeftArrow) ? 1 : 0);
        public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !last.Contains(key);
        public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && last.Contains(key);
    }

    public static class Time
    {
        internal static int frames;

        /// <summary>
        /// This is a fixed 0.02 s, also during Update, where Unity gives the real frame time.
        /// </summary>
        public static float deltaTime => 0.02f;
        public static float time => frames * 0.02f;
    }

    public class Object
    {
        /// <summary>
        /// The rotation argument is ignored, and the transform's scale, angles and children are not
        /// copied. Unity copies the whole hierarchy and applies the rotation.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = new GameObject(original.name) { tag = original.tag };
            copy.transform.position = position;
            foreach (Component component in original.components)
            {
                Component clone = (Component)component.MemberwiseClone();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            return copy;
        }

        public static void Destroy(GameObject obj, float t = 0) => obj.destroyTime = Time.time + t;
    }

    public class GameObject : Object
    {
        public string name;
        public string tag = "Untagged";
        public Transform transform;
        internal List<Component> components = new();
        internal bool isNew = true;
        internal float destroyTime = float.MaxValue;

        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            Engine.scene.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            components.Add(component);
            return component;
        }

        /// <summary>
        /// The Transform is kept outside the component list, so GetComponent&lt;Transform&gt;()
        /// returns null here. Unity returns the transform.
        /// </summary>
        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public bool CompareTag(string tag) => this.tag == tag;
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Transform parent;
        public Vector3 localPosition;
        public Vector3 localEulerAngles;
        public Vector3 localScale = new(1, 1, 1);

        public Vector3 position
        {
            // Parent rotation and scale are ignored here; Unity applies both.
            get => parent == null ? localPosition : parent.position + localPosition;
            set => localPosition = parent == null ? value : value - parent.position;
        }

        public Vector3 right
        {
            get
            {
                double angle = localEulerAngles.z * Math.PI / 180;
                return new Vector3((float)Math.Cos(angle), (float)Math.Sin(angle));
            }
            set => localEulerAngles.z = (float)(Math.Atan2(value.y, value.x) * 180 / Math.PI);
        }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1;
    }

    public class SpriteRenderer : Component
    {
        public bool flipX;
    }

    public class Animator : Component
    {
        Dictionary<string, bool> flags = new();

        public void SetBool(string name, bool value) => flags[name] = value;
        public bool GetBool(string name) => flags.TryGetValue(name, out bool value) && value;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public static class Engine
    {
        internal static List<GameObject> scene = new();
        static HashSet<(BoxCollider2D, BoxCollider2D)> contacts = new();

        public static void Prefab(GameObject obj) => scene.Remove(obj);
        public static int Count(string name) => scene.Count(o => o.name == name);

        public static void Clear()
        {
            scene.Clear();
            contacts.Clear();
            Time.frames = 0;
            Input.held.Clear();
            Input.last.Clear();
        }

        public static void Step()
        {
            List<GameObject> fresh = scene.Where(o => o.isNew).ToList();
            fresh.ForEach(o => o.isNew = false);
            fresh.ForEach(o => Send(o, "Awake"));
            fresh.ForEach(o => Send(o, "Start"));
            SendAll("FixedUpdate");
            Physics();
            SendAll("Update");
            SendAll("LateUpdate");
            Time.frames++;
            scene.RemoveAll(o => o.destroyTime <= Time.time + 1e-4f);
        }

        static void SendAll(string method) => scene.Where(o => !o.isNew).ToList().ForEach(o => Send(o, method));

        static void Send(GameObject obj, string method, object argument = null)
        {
            foreach (MonoBehaviour script in obj.components.OfType<MonoBehaviour>().ToList())
            {
                script.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    ?.Invoke(script, argument == null ? null : new[] { argument });
            }
        }

        static void Physics()
        {
            List<BoxCollider2D> boxes = scene.SelectMany(o => o.components.OfType<BoxCollider2D>()).ToList();
            foreach (Rigidbody2D body in scene.Select(o => o.GetComponent<Rigidbody2D>()).Where(b => b != null))
            {
                body.velocity.y -= 9.81f * body.gravityScale * Time.deltaTime;
                bool standing = boxes.Any(a => a.gameObject == body.gameObject && !a.isTrigger
                    && boxes.Any(b => !b.isTrigger && !HasBody(b) && Touch(a, b)));
                if (standing && body.velocity.y < 0)
                    body.velocity.y = 0;
                // Solid bodies that overlap are never pushed apart, and a body only stops falling
                // on a bodiless solid box. Unity resolves all overlaps.
                body.transform.position += (Vector3)body.velocity * Time.deltaTime;
            }

            HashSet<(BoxCollider2D, BoxCollider2D)> touching = new();
            for (int i = 0; i < boxes.Count; i++)
                for (int j = i + 1; j < boxes.Count; j++)
                    if (boxes[i].gameObject != boxes[j].gameObject && Touch(boxes[i], boxes[j])
                        && (HasBody(boxes[i]) || HasBody(boxes[j])))
                        touching.Add((boxes[i], boxes[j]));

            foreach ((BoxCollider2D a, BoxCollider2D b) in touching.Union(contacts).ToList())
            {
                bool was = contacts.Contains((a, b)), now = touching.Contains((a, b));
                if (a.isTrigger || b.isTrigger)
                {
                    string method = !was ? "OnTriggerEnter2D" : now ? "OnTriggerStay2D" : "OnTriggerExit2D";
                    Send(a.gameObject, method, b);
                    Send(b.gameObject, method, a);
                }
                else if (!was)
                {
                    // Only the enter message is sent for solid contacts, while Unity also sends
                    // OnCollisionStay2D and OnCollisionExit2D.
                    Send(a.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
                    Send(b.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
                }
            }
            contacts = touching;
        }

        static bool HasBody(BoxCollider2D box) => box.GetComponent<Rigidbody2D>() != null;

        static bool Touch(BoxCollider2D a, BoxCollider2D b)
        {
            Vector3 d = a.transform.position - b.transform.position;
            return Math.Abs(d.x) <= (a.size.x + b.size.x) / 2 + 1e-4f && Math.Abs(d.y) <= (a.size.y + b.size.y) / 2 + 1e-4f;
        }
    }
}
