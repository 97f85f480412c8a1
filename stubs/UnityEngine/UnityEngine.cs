// A plain stand-in for the Unity engine, Unity UI and TextMesh Pro, which no registry serves: only the
// members that the scripts in src/ and the example call. It is not a game engine: no renderer, no physics
// solver, no audio. The example plays the engine's part on it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
    public class Object
    {
        private bool m_destroyed;

        /// <summary>
        /// Unity's == null also turns true after Destroy, but here only this bool conversion
        /// notices it, and obj == null stays false.
        /// </summary>
        public static implicit operator bool(Object obj) => obj != null && !obj.m_destroyed;

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            T copy = Instantiate(original, parent);
            Owner(copy).transform.position = position;
            return copy;
        }

        // Copies the original's GameObject with every component; fields that point at its own parts point at the copy's.
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = Owner(original);
            GameObject copy = new GameObject();
            copy.Components.Clear();
            Dictionary<object, object> copies = new Dictionary<object, object> { { source, copy } };
            foreach (Component component in source.Components)
            {
                copies[component] = component.MemberwiseClone();
                copy.Components.Add((Component)copies[component]);
            }
            foreach (Component component in copy.Components)
            {
                for (Type type = component.GetType(); type != null; type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        object value = field.GetValue(component);
                        if (value is UnityEvent)
                        {
                            field.SetValue(component, new UnityEvent());
                        }
                        else if (value != null && copies.TryGetValue(value, out object own))
                        {
                            field.SetValue(component, own);
                        }
                    }
                }
            }
            copy.tag = source.tag;
            copy.transform.parent = parent;
            return (T)copies[original];
        }

        public static void Destroy(Object obj)
        {
            // Destruction takes effect at once and leaves child objects in Scene, unlike Unity,
            // which defers destruction to the end of the frame and destroys the children too.
            obj.m_destroyed = true;
            if (obj is GameObject gameObject)
            {
                GameObject.Scene.Remove(gameObject);
                gameObject.Components.ForEach(component => component.m_destroyed = true);
            }
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Results come in creation order, which Unity does not promise.
            return GameObject.Scene.Where(g => g.activeSelf).SelectMany(g => g.Components.Prepend<Object>(g)).OfType<T>().ToArray();
        }

        private static GameObject Owner(Object obj) => obj as GameObject ?? ((Component)obj).gameObject;
    }

    public class GameObject : Object
    {
        // Every GameObject not destroyed, prefabs (inactive) included, oldest first.
        public static readonly List<GameObject> Scene = new List<GameObject>();
        public readonly List<Component> Components = new List<Component>();
        public string tag = "Untagged";
        public bool activeSelf { get; private set; } = true;

        public GameObject()
        {
            Scene.Add(this);
            AddComponent<Transform>();
        }

        public Transform transform => GetComponent<Transform>();

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T { gameObject = this };
            Components.Add(component);
            return component;
        }

        public T GetComponent<T>() => Components.OfType<T>().FirstOrDefault();

        public T GetComponentInChildren<T>()
        {
            T own = GetComponent<T>();
            return own != null ? own : Scene.Where(g => g.transform.parent == transform)
                .Select(g => g.GetComponentInChildren<T>()).FirstOrDefault(found => found != null);
        }

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value) => activeSelf = value;

        public void SendMessage(string methodName, object value = null)
        {
            foreach (Component component in Components.ToArray())
            {
                MethodInfo method = component.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                // A message that no component handles is silently dropped, whereas Unity's default
                // SendMessage logs an error.
                method?.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = new Vector3(1, 1, 1);
        public Transform parent;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour { }

    public class ScriptableObject : Object { }

    public class Camera : Behaviour
    {
        public Color backgroundColor;

        // No renderer: a screen point is taken as the world point.
        public Vector3 ScreenToWorldPoint(Vector3 position) => position;
    }

    public class Material : Object
    {
        private readonly Dictionary<int, object> m_values = new Dictionary<int, object>();

        public Material() { }
        public Material(Material source) => m_values = new Dictionary<int, object>(source.m_values);
        public float GetFloat(int id) => (float)m_values[id];
        public void SetFloat(int id, float value) => m_values[id] = value;
        public void SetFloat(string name, float value) => SetFloat(Shader.PropertyToID(name), value);
        public Color GetColor(string name) => (Color)m_values[Shader.PropertyToID(name)];
        public void SetColor(string name, Color value) => m_values[Shader.PropertyToID(name)] = value;
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();

        public static int PropertyToID(string name)
        {
            if (!s_ids.TryGetValue(name, out int id))
            {
                s_ids[name] = id = s_ids.Count;
            }
            return id;
        }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        private Material m_material;
        public Material material => m_material ??= new Material(sharedMaterial);
    }

    public class TrailRenderer : Renderer
    {
        // No renderer: there is no trail to clear.
        public void Clear() { }
    }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity;
    }

    public class AudioSource : Behaviour
    {
        public float pitch = 1f;
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying;
        public void Play() => isPlaying = true;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Collision2D
    {
        public readonly GameObject gameObject;
        public Collision2D(GameObject other) => gameObject = other;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    // No physics solver: only which circles hold a point.
    public static class Physics2D
    {
        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            return Object.FindObjectsOfType<CircleCollider2D>().Where(c =>
            {
                float dx = point.x - c.transform.position.x, dy = point.y - c.transform.position.y;
                float r = c.radius * c.transform.localScale.x;
                return c.enabled && dx * dx + dy * dy <= r * r;
            }).ToArray<Collider2D>();
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            return new RaycastHit2D { collider = OverlapPointAll(origin).FirstOrDefault() };
        }
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero => new Vector2(0, 0);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1f) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color Lerp(Color from, Color to, float t)
        {
            t = Math.Clamp(t, 0f, 1f);
            return new Color(from.r + (to.r - from.r) * t, from.g + (to.g - from.g) * t, from.b + (to.b - from.b) * t, from.a + (to.a - from.a) * t);
        }
    }

    public static class Mathf
    {
        public static float Abs(float value) => Math.Abs(value);
    }

    public static class Random
    {
        private static readonly System.Random s_random = new System.Random();
        /// <summary>
        /// NextDouble never returns 1, but Unity's Random.value can, because its range is
        /// inclusive.
        /// </summary>
        public static float value => (float)s_random.NextDouble();
    }

    // The example sets these for each frame.
    public static class Time
    {
        public static float deltaTime;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static KeyCode KeyDown;
        public static bool MouseDown;
        public static bool GetKeyDown(KeyCode key) => key != KeyCode.None && key == KeyDown;
        /// <summary>
        /// Only button 0 can ever report a press, whereas Unity reports any mouse button.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && MouseDown;
    }

    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    public class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }

    public abstract class PropertyAttribute : Attribute { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private UnityAction m_calls;
        public void AddListener(UnityAction call) => m_calls += call;
        public void Invoke() => m_calls?.Invoke();
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.MonoBehaviour
    {
        public string text;
        public void SetText(string value) => text = value;
    }
}
