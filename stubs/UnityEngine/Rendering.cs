// Stand-in for the Unity engine (UnityEngine): materials, renderers, lights, cameras, sprites and canvas groups; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        // Any shader name is found: there are no shader assets to miss.
        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out Shader shader))
            {
                shader = new Shader { name = name };
                _shaders[name] = shader;
            }
            return shader;
        }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> _floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? "";
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _floats = new Dictionary<string, float>(source._floats);
            _colors = new Dictionary<string, Color>(source._colors);
        }

        public Shader shader { get; set; }

        // A property exists once it has been set (there is no shader to declare it).
        public bool HasColor(string name) => _colors.ContainsKey(name);

        public void SetFloat(string name, float value) => _floats[name] = value;
        public void SetColor(string name, Color value) => _colors[name] = value;
        public Color GetColor(string name) => _colors.GetValueOrDefault(name);
    }

    public sealed class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        private Material[] _materials = Array.Empty<Material>();
        private readonly HashSet<Material> _instances = new HashSet<Material>(ReferenceEqualityComparer.Instance);

        public bool enabled { get; set; } = true;

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = value is null ? Array.Empty<Material>() : (Material[])value.Clone();
        }

        // Reading gives this renderer its own copies of the materials (once), like Unity's material instances.
        public Material[] materials
        {
            get
            {
                for (int i = 0; i < _materials.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])_materials.Clone();
            }
            set => sharedMaterials = value;
        }

        private Material Instance(int index)
        {
            Material m = _materials[index];
            if (m is not null && !_instances.Contains(m))
            {
                m = new Material(m) { name = m.name + " (Instance)" };
                _instances.Add(m);
                _materials[index] = m;
            }
            return m;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public sealed class Light : Behaviour
    {
    }

    public sealed class Camera : Behaviour
    {
        // The first enabled camera tagged MainCamera on an active GameObject.
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.LiveObjects(false))
                {
                    if (o is Camera c && c.enabled && c.CompareTag("MainCamera"))
                    {
                        return c;
                    }
                }
                return null;
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;

        /// <summary>Clamped to 0..1, as in Unity.</summary>
        public float alpha
        {
            get => _alpha;
            set => _alpha = Mathf.Clamp01(value);
        }

        public bool interactable
        {
            get => _interactable;
            set => _interactable = value;
        }
    }
}
