// Stand-in for the Unity engine (UnityEngine): materials, renderers, lights, cameras, sprites and canvas groups; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        private static readonly List<string> _names = new List<string>();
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

        public static int PropertyToID(string name)
        {
            if (!_ids.TryGetValue(name, out int id))
            {
                id = _names.Count;
                _ids[name] = id;
                _names.Add(name);
            }
            return id;
        }

        internal static string IDToProperty(int id) => _names[id];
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

        public Color color
        {
            get => GetColor("_Color");
            set => SetColor("_Color", value);
        }

        // A property exists once it has been set (there is no shader to declare it).
        public bool HasProperty(string name) => _floats.ContainsKey(name) || _colors.ContainsKey(name);
        public bool HasProperty(int nameID) => HasProperty(Shader.IDToProperty(nameID));
        public bool HasColor(string name) => _colors.ContainsKey(name);
        public bool HasColor(int nameID) => HasColor(Shader.IDToProperty(nameID));

        public void SetFloat(string name, float value) => _floats[name] = value;
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IDToProperty(nameID), value);
        public float GetFloat(string name) => _floats.TryGetValue(name, out float v) ? v : 0f;
        public float GetFloat(int nameID) => GetFloat(Shader.IDToProperty(nameID));
        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);
        public void SetColor(string name, Color value) => _colors[name] = value;
        public void SetColor(int nameID, Color value) => SetColor(Shader.IDToProperty(nameID), value);
        public Color GetColor(string name) => _colors.TryGetValue(name, out Color v) ? v : default;
        public Color GetColor(int nameID) => GetColor(Shader.IDToProperty(nameID));
    }

    public sealed class Sprite : Object
    {
    }

    public class Renderer : Component
    {
        private Material[] _materials = Array.Empty<Material>();
        private readonly HashSet<Material> _instances = new HashSet<Material>(ReferenceEqualityComparer.Instance);

        public bool enabled { get; set; } = true;
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; } = Rendering.ShadowCastingMode.On;

        // No mesh: the bounds of a unit cube under the transform.
        public Bounds bounds
        {
            get
            {
                Bounds b = new Bounds(transform.position, Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    b.Encapsulate(transform.TransformPoint(new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
                }
                return b;
            }
        }

        public Material sharedMaterial
        {
            get => _materials.Length > 0 ? _materials[0] : null;
            set
            {
                if (_materials.Length == 0)
                {
                    _materials = new Material[1];
                }
                _materials[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])_materials.Clone();
            set => _materials = value is null ? Array.Empty<Material>() : (Material[])value.Clone();
        }

        public Material material
        {
            get => _materials.Length > 0 ? Instance(0) : null;
            set => sharedMaterial = value;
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

    public enum LightType
    {
        Spot,
        Directional,
        Point,
        Area
    }

    public sealed class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;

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

        public Ray ViewportPointToRay(Vector3 position)
        {
            float h = MathF.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float aspect = (float)Screen.width / Screen.height;
            Vector3 local = new Vector3((position.x * 2f - 1f) * h * aspect, (position.y * 2f - 1f) * h, 1f);
            return new Ray(transform.position, transform.rotation * local);
        }

        public Ray ScreenPointToRay(Vector3 position) =>
            ViewportPointToRay(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float _alpha = 1f;
        [SerializeField] private bool _interactable = true;
        [SerializeField] private bool _blocksRaycasts = true;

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

        public bool blocksRaycasts
        {
            get => _blocksRaycasts;
            set => _blocksRaycasts = value;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off,
        On,
        TwoSided,
        ShadowsOnly
    }
}
