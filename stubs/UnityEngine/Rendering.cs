// Stand-in for the Unity engine's rendering types. Nothing is drawn: materials keep their named
// properties, renderers their sprites and colours, particle systems their play state and count.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Material(string name) { this.name = name; }

        public Material(Material source)
        {
            name = source.name + " (Instance)";
            properties = new Dictionary<string, object>(source.properties);
        }

        T Get<T>(string property) => properties.TryGetValue(property, out var v) ? (T)v : default;
        public void SetFloat(string property, float value) => properties[property] = value;
        public void SetFloat(int id, float value) => SetFloat(Shader.NameOf(id), value);
        public float GetFloat(string property) => Get<float>(property);
        public float GetFloat(int id) => GetFloat(Shader.NameOf(id));
        public void SetColor(string property, Color value) => properties[property] = value;
        public void SetColor(int id, Color value) => SetColor(Shader.NameOf(id), value);
        public Color GetColor(string property) => Get<Color>(property);
        public Color GetColor(int id) => GetColor(Shader.NameOf(id));
        public void SetVector(int id, Vector3 value) => properties[Shader.NameOf(id)] = value;
        public void SetTexture(string property, Texture value) => properties[property] = value;
    }

    public static class Shader
    {
        static readonly List<string> ids = new List<string>();
        static readonly Dictionary<string, float> globals = new Dictionary<string, float>();

        public static int PropertyToID(string name)
        {
            if (!ids.Contains(name)) ids.Add(name);
            return ids.IndexOf(name);
        }

        internal static string NameOf(int id) => ids[id];
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        /// <summary>
        /// Only the texture's name is kept and the rect, pivot and texture are dropped, while
        /// Unity's sprite keeps all three.
        /// </summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { name = texture.name };
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;

        /// <summary>A copy of the shared material for this renderer alone, made on first use.</summary>
        public Material material
        {
            get
            {
                if (instance == null) sharedMaterial = instance = new Material(sharedMaterial ?? new Material("Default"));
                return instance;
            }
        }

        [NonSerialized] Material instance;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class ParticleSystemRenderer : Renderer { }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public int particleCount { get; private set; }

        public struct EmitParams
        {
            public Vector3 position;
            public Color startColor;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        public void Play(bool withChildren = true)
        {
            foreach (var system in Systems(withChildren)) system.isPlaying = true;
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (var system in Systems(withChildren))
            {
                system.isPlaying = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear) system.particleCount = 0;
            }
        }

        /// <summary>
        /// The count only grows by the number asked for, and position and colour are ignored; in
        /// Unity emitted particles die when their lifetime ends and the count is capped by the
        /// system's maximum.
        /// </summary>
        public void Emit(EmitParams emitParams, int count) => particleCount += count;
    }

    /// <summary>Editor drawing: nothing happens here.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
    }
}
