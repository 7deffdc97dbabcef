// stand-in for Unity (UnityEngine, UNet): plain objects and values, no engine
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        public static implicit operator bool(Object obj) => obj != null && !obj.destroyed;

        /// <summary>
        /// Acts at once, not at the end of the frame as Unity does; a GameObject is only flagged,
        /// so its components stay and get no OnDestroy.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj is Component component && component.gameObject.components.Remove(component)) component.Call("OnDestroy");
            obj.destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)original.Copy();

        internal virtual Object Copy() => (Object)MemberwiseClone();
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() => new T();
    }

    public class GameObject : Object
    {
        public Transform transform;
        internal List<Component> components = new List<Component>();

        public GameObject() => transform = AddComponent<Transform>();

        public GameObject(string name) : this() => this.name = name;

        // Awake and Start run at once
        public Component AddComponent(Type componentType)
        {
            var component = (Component)Activator.CreateInstance(componentType);
            component.gameObject = this;
            components.Add(component);
            component.Call("Awake");
            component.Call("Start");
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        // the host runs a message such as FixedUpdate on each component this way
        public void SendMessage(string methodName) => components.ToList().ForEach(component => component.Call(methodName));

        // a copy with copies of the components and children
        internal override Object Copy()
        {
            var copy = new GameObject(name);
            foreach (var component in components.Where(c => c != transform))
            {
                // Components are shallow copies, so a ParticleSystem clone shares its main and
                // colorOverLifetime modules with the original, whereas Unity's Instantiate gives
                // the clone its own.
                var clone = (Component)component.Copy();
                clone.gameObject = copy;
                copy.components.Add(clone);
            }
            transform.children.ForEach(child => ((GameObject)child.gameObject.Copy()).transform.SetParent(copy.transform));
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        internal void Call(string methodName) => GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(this, null);
    }

    public class MonoBehaviour : Component { }

    public class Transform : Component
    {
        public Vector3 position;
        internal List<Transform> children = new List<Transform>();

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// Only adds to the new parent's list: an old parent keeps the child and the child records
        /// no parent, unlike Unity's reparenting.
        /// </summary>
        public void SetParent(Transform parent) => parent.children.Add(this);
    }

    public class Rigidbody : Component { public float mass = 1f; public Vector3 velocity; }

    public class Light : Component { public Color color; }

    public class Shader : Object { }

    public class Sprite : Object { }

    public class Texture2D : Object { }

    public class Material : Object
    {
        public Shader shader;
        internal Dictionary<string, Texture2D> textures = new Dictionary<string, Texture2D>();

        public void SetTexture(string name, Texture2D value) => textures[name] = value;
    }

    public class ParticleSystemRenderer : Component { public Material material; }

    public enum ParticleSystemSimulationSpace { Local, World }

    public enum ParticleSystemCurveMode { Constant }

    public class ParticleSystem : Component
    {
        public MainModule main = new MainModule();
        public ColorOverLifetimeModule colorOverLifetime = new ColorOverLifetimeModule();

        public class MainModule
        {
            public MinMaxCurve startLifetime, startSpeed, startDelay, startSize;
            public MinMaxGradient startColor;
            public ParticleSystemSimulationSpace simulationSpace;
        }

        public class ColorOverLifetimeModule { public MinMaxGradient color; }

        public struct MinMaxCurve { public ParticleSystemCurveMode mode; public float constant, constantMin, constantMax; }

        public struct MinMaxGradient
        {
            public Color color;
            public Gradient gradient;

            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient { gradient = gradient };
        }
    }

    public class Gradient
    {
        public GradientColorKey[] colorKeys;
        public GradientAlphaKey[] alphaKeys;

        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) => (this.colorKeys, this.alphaKeys) = (colorKeys, alphaKeys);
    }

    public struct GradientColorKey
    {
        public Color color;
        public float time;

        public GradientColorKey(Color col, float time) => (color, this.time) = (col, time);
    }

    public struct GradientAlphaKey
    {
        public float alpha, time;

        public GradientAlphaKey(float alpha, float time) => (this.alpha, this.time) = (alpha, time);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static Color black => new Color(0f, 0f, 0f, 1f);
    }

    public struct Color32
    {
        public byte r, g, b, a;

        public Color32(byte r, byte g, byte b, byte a) => (this.r, this.g, this.b, this.a) = (r, g, b, a);

        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) => (this.x, this.y, this.z) = (x, y, z);

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 down => new Vector3(0f, -1f, 0f);

        public static float Distance(Vector3 a, Vector3 b) => (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
    }

    public static class Random
    {
        static System.Random generator = new System.Random();

        public static void InitState(int seed) => generator = new System.Random(seed);

        public static float value => (float)generator.NextDouble();

        /// <summary>
        /// NextDouble never reaches 1, so maxInclusive is never returned, though Unity's float
        /// Range can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }

    public static class Mathf
    {
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
    }

    public static class Time
    {
        public static float fixedDeltaTime = 0.02f;
    }

    // the bundle file lists an asset path a line; a material's line gives its shader's name after a space
    public class AssetBundle : Object
    {
        static readonly Dictionary<Type, string> extensions = new Dictionary<Type, string> { [typeof(GameObject)] = ".prefab", [typeof(Material)] = ".mat", [typeof(Sprite)] = ".png", [typeof(Texture2D)] = ".png" };
        readonly Dictionary<string, string> listed = new Dictionary<string, string>();
        readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) return null;
            var bundle = new AssetBundle();
            foreach (var parts in File.ReadAllLines(path).Where(l => l.Trim() != "").Select(l => l.Trim().Split(' ', 2)))
            {
                bundle.listed[parts[0]] = parts.Length > 1 ? parts[1] : "";
            }
            return bundle;
        }

        // blank art, loaded once
        public T LoadAsset<T>(string name) where T : Object, new()
        {
            // Only an exact listed path whose extension fits T loads; Unity also finds an asset by
            // its bare name and ignores case.
            if (!listed.ContainsKey(name) || !name.EndsWith(extensions[typeof(T)])) return null;
            var key = typeof(T).Name + ":" + name;
            if (!loaded.ContainsKey(key))
            {
                var asset = loaded[key] = new T { name = Path.GetFileNameWithoutExtension(name) };
                if (asset is Material material) material.shader = new Shader { name = listed[name] };
            }
            return (T)loaded[key];
        }

        public T[] LoadAllAssets<T>() where T : Object, new() => listed.Keys.Select(LoadAsset<T>).Where(asset => asset != null).ToArray();
    }
}

namespace UnityEngine.Networking
{
    public class NetworkBehaviour : MonoBehaviour { }

    public static class NetworkServer
    {
        /// <summary>
        /// Always true, as if this process were the server; in UNet it is false on a client and
        /// when no server runs.
        /// </summary>
        public static bool active = true;
    }
}
